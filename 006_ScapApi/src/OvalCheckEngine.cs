/*
 * Adapts the OVAL definition evaluator to the XCCDF check-engine interface. Load keeps three
 * things from a datastream: the XML of every OVAL definitions component by component id, the
 * declared datatypes of their external variables, and any OVAL variables components. Import
 * supplies exported XCCDF values. On the first CheckContentRef for a component, the engine builds
 * one oval_variables document from those inputs and passes it with the component to the shared
 * DefinitionEvaluator. It evaluates every definition, caches the results per component, and maps
 * the named definition's OVAL result to an XCCDF result. Load must come before any check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;
using Scap.Bridge.Xccdf;
using Scap.Bridge.Xccdf.Model;


namespace Scap.Api
{
    public class OvalCheckEngine : ICheckEngine
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by every component: each evaluation reloads it with a new document and collector,
        /// so it only holds the last evaluated component.
        /// </summary>
        private readonly DefinitionEvaluator _defEvaluator;
        /// <summary>
        /// Results per component id, which is the content reference href; filled by Evaluate and
        /// reused so each component is collected and evaluated once until Initialize clears it.
        /// </summary>
        private readonly Dictionary<string, ResultDictionary> _ovalResults;
        /// <summary>
        /// Built lazily on the first evaluation and reused for all later components; stays null
        /// when there are no imported or optional variables, so the evaluator then gets no
        /// variables reader.
        /// </summary>
        private XElement _externalVariables;


        private Dictionary<string, OvalDocument> _ovalDocuments;
        private Dictionary<string, XElement> _definitionXmls;
        /// <summary>
        /// External variable id to datatype, taken from the definitions components; the first
        /// declaration of an id wins.
        /// </summary>
        private Dictionary<string, DatatypeEnumeration> _variableTypes;
        private List<ExportVariable> _importedVariables;
        private List<XElement> _optionalVariables;

        public OvalCheckEngine(DefinitionEvaluator definitionEvaluator)
        {
            _defEvaluator = definitionEvaluator;
            _ovalResults = new Dictionary<string, ResultDictionary>();
            // Empty lists let the Any checks in Evaluate run before Import has been called.
            _importedVariables = new List<ExportVariable>(0);
            _optionalVariables = new List<XElement>(0);
        }

        /// <summary>
        /// ID of the OVAL system.
        /// Default value: "http://oval.mitre.org/XMLSchema/oval-definitions-5"
        /// </summary>
        public string System { get; } = "http://oval.mitre.org/XMLSchema/oval-definitions-5";

        /// <summary>
        /// Indicates that the OVAL definitions need to be imported.
        /// Default value: "true".
        /// </summary>
        public bool ImportRequired { get; } = true;

        /// <summary>
        /// Clears cached results and the built variables document but keeps the loaded definitions
        /// and imported variables; Load calls it so a new datastream is evaluated from scratch.
        /// </summary>
        public void Initialize()
        {
            _ovalResults.Clear();
            _externalVariables = null;
        }

        /// <summary>
        /// Loads OVAL definitions from datastream.
        /// </summary>
        /// <param name="dsCollection">Datastream collection.</param>
        public void Load(DataStreamCollection dsCollection)
        {
            Initialize();
            // ToDictionary throws if two definitions components share an id.
            _definitionXmls = dsCollection.Components
                .Where(c => c.Type == DataStreamComponentType.OvalDefinitions)
                .ToDictionary(c => c.Id, c => c.Content);

            _variableTypes = GetExternalVariableTypes(dsCollection);
            _optionalVariables = dsCollection.OvalVariablesComponents.Select(c => c.Content).ToList();
        }

        /// <summary>
        /// Imports variables to OCE.
        /// </summary>
        /// <param name="exportVariables">Export variables.</param>
        public void Import(IEnumerable<ExportVariable> exportVariables)
        {
            // Replaces any earlier import. The variables document is built once per Load, so
            // variables imported after the first evaluation are not used until Load or Initialize
            // clears it.
            _importedVariables = exportVariables.ToList();
        }

        /// <summary>
        /// Builds the same oval_variables document an evaluation would, without loading the engine;
        /// each call parses every definitions component again to find the variable types.
        /// </summary>
        public static XElement GetExternalVariables(IEnumerable<ExportVariable> exportVariables, DataStreamCollection dsCollection)
        {
            var variablesTypes = GetExternalVariableTypes(dsCollection);
            return GetExternalVariables(exportVariables, variablesTypes, dsCollection.OvalVariablesComponents.Select(c => c.Content).ToList());
        }

        public bool IsContentAvailable(ContentRefType contentRef)
        {
            if (_definitionXmls == null)
            {
                throw new Exception("OVAL definitions aren't loaded. Call \"Load\" method before.");
            }

            return _definitionXmls.ContainsKey(contentRef.HRef);
        }

        /// <summary>
        /// Returns Error when the href names no loaded component or the definition is absent from
        /// its results; a nameless reference throws, but only after its component has been
        /// evaluated and cached.
        /// </summary>
        public CheckResultType CheckContentRef(ContentRefType contentRef)
        {
            if (_definitionXmls == null)
            {
                throw new Exception("OVAL definitions aren't loaded yet. Call \"Load\" method before.");
            }

            XElement defXml;
            if (!_definitionXmls.TryGetValue(contentRef.HRef, out defXml))
            {
                return CheckResultType.Single(XResultEnumeration.Error);
            }
            // Cached results keep a component referenced by several rules from being collected
            // again.
            var ovalResults = _ovalResults.TryGetValue(contentRef.HRef, out ResultDictionary cachedResults) ? cachedResults : Evaluate(contentRef.HRef, defXml);

            if (string.IsNullOrEmpty(contentRef.Name))
            {
                throw new NotSupportedException("Nameless content reference is currently not supported.");
            }

            ResultEnumeration result;
            // ResultCombinator maps the OVAL result to its XCCDF counterpart.
            var xResult = ovalResults.TryGetValue(contentRef.Name, out result) ? ResultCombinator.MatchOvalResToXccdf(result) : XResultEnumeration.Error;
            return CheckResultType.Single(xResult);
        }

        public CheckResultType CheckContent(XElement content)
        {
            throw new NotSupportedException();
        }

        public CheckResultType CheckImport(CheckImportType checkImport)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Exported XCCDF variables are written first and take precedence: an optional variable
        /// with a matching id, or with no id, is skipped with a warning. An exported name absent
        /// from every definitions component gets datatype string.
        /// </summary>
        private static XElement GetExternalVariables(IEnumerable<ExportVariable> exportVariables, IDictionary<string, DatatypeEnumeration> variableTypes, List<XElement> optionalVariableFiles)
        {
            //＜oval_variables＞elementдочерний элемент ＜variables＞.
            var externalVarsDocument = new XElement(Ns.OvalVar + "oval_variables");

            //＜variables＞element содержит переменные объекта OVAL ＜variable＞элементы.
            var variables = new XElement(Ns.OvalVar + "variables");
            var addedVariableNames = new HashSet<string>();

            //＜variable＞элемент содержит объект переменной, который предоставляет значения варианта OVAL.
            //Для генерации копии внешнего документа переменных OVAL, когда ＜xccdf-1.2:ExportedVariables＞элемент присутствует,
            //Инструмент IIB ДОЛЖЕН создать один ＜variable＞элемент для каждого ＜xccdf-1.2:ExportedVariable＞.
            foreach (var exportVariable in exportVariables)
            {
                var variableType = DatatypeEnumeration.String;
                if (variableTypes.TryGetValue(exportVariable.Name, out DatatypeEnumeration type))
                {
                    variableType = type;
                }
                else
                {
                    Logger.Warn($"Variable type of \"{exportVariable.Name}\" isn't found from external. Set \"{DatatypeEnumeration.String}\" default type.");
                }

                var xVariable = new XElement(Ns.OvalVar + "variable",
                    new XAttribute("id", exportVariable.Name), // : идентификатор ДОЛЖЕН совпадать с Name атрибутом ＜xccdf-1.2:ExportedVariable＞, сохраняя Exported должна соответствовать указанному здесь id.
                    new XAttribute("comment", $"Generated for \"{exportVariable.BenchmarkValueId}\" benchmark value"), // : значение Benchmark.Value / @id ＜xccdf-1.2:ExportedVariable＞.
                    new XAttribute("datatype", variableType.GetNameOrDescription()), // : то же, что и @type атрибут ＜xccdf-1.2:ExportedVariable＞.
                    new XAttribute("operation", exportVariable.Operator.GetNameOrDescription()), // : то же, что и @oper атрибут ＜xccdf-1.2:ExportedVariable＞.
                    new XElement(Ns.OvalVar + "value") { Value = exportVariable.Value } // : пустой ＜value＞ элемент, если @value атрибут ＜xccdf-1.2:ExportedVariable＞отсутствует или пуст. В противном случае один ＜value＞ элемент, содержащий @value атрибута ＜xccdf-1.2:ExportedVariable＞ как единое текстовое содержимое этого ＜value＞.
                    );
                variables.Add(xVariable);
                addedVariableNames.Add(exportVariable.Name);
            }

            foreach (var variableFile in optionalVariableFiles)
            {
                foreach (var variable in variableFile.Descendants(Ns.OvalVar + "variable"))
                {
                    var id = variable.Attribute("id") != null ? variable.Attribute("id")?.Value : string.Empty;
                    if (string.IsNullOrEmpty(id))
                    {
                        Logger.Warn($"Optional external variable adding failed. Reason: required id attribute \"{variable}\" not found.");
                    }
                    else if (addedVariableNames.Contains(id))
                    {
                        Logger.Warn($"Optional external variable adding failed. Reason: variable \"{id}\" is already exists.");
                    }
                    else
                    {
                        // Adding an element that already has a parent copies it in LINQ to XML, so
                        // the source variables component is left unchanged.
                        variables.Add(variable);
                    }
                }
            }

            externalVarsDocument.Add(variables);
            return externalVarsDocument;
        }

        /// <summary>
        /// Parses each definitions component into an OvalDocument and collects the datatype of each
        /// external variable by id. When two components declare the same id, the first datatype is
        /// kept and a differing later one only logs a warning.
        /// </summary>
        private static Dictionary<string, DatatypeEnumeration> GetExternalVariableTypes(DataStreamCollection dsCollection)
        {
            var variableTypes = new Dictionary<string, DatatypeEnumeration>();
            var variables = dsCollection.Components
                .Where(c => c.Type == DataStreamComponentType.OvalDefinitions)
                .Select(c => LoadFromXml(c.Content))
                .SelectMany(d => d.Variables.Values)
                .Where(v => v.Type == VariableTypeEnumeration.External);

            foreach (var variable in variables)
            {
                if (variableTypes.TryGetValue(variable.Id, out DatatypeEnumeration datatype))
                {
                    if (variable.Datatype != datatype)
                    {
                        Logger.Warn($"\"{variable.Id}\" is already parsed with type \"{datatype}\". Current \"{variable.Datatype}\" type is ignored.");
                    }
                }
                else
                {
                    variableTypes.Add(variable.Id, variable.Datatype);
                }
            }

            return variableTypes;
        }

        /// <summary>
        /// Loads without an external variables reader, since only the variable declarations are
        /// read here.
        /// </summary>
        private static OvalDocument LoadFromXml(XElement ovalDocXml)
        {
            using (var ovalReader = ovalDocXml.CreateReader())
            {
                var ovalDoc = OvalDocument.Load(ovalReader, null, "oval-directives.xml");
                return ovalDoc;
            }
        }

        /// <summary>
        /// Runs a full local load, collection and evaluation for one component. The null target
        /// makes the evaluator collect locally, and the results of every definition are stored
        /// under fileId before returning.
        /// </summary>
        private ResultDictionary Evaluate(string fileId, XElement defXml)
        {
            if (_externalVariables == null)
            {
                if (_importedVariables.Any() || _optionalVariables.Any())
                {
                    _externalVariables = GetExternalVariables(_importedVariables, _variableTypes, _optionalVariables);
                }
            }

            // Both readers are disposed once the evaluator has consumed them; a null variables
            // reader is allowed by using and passed on as null.
            using (var defReader = defXml.CreateReader())
            using (var varReader = _externalVariables?.CreateReader())
            {                
                _defEvaluator.Load(defReader, null, varReader);
                var defEvalResults = _defEvaluator.Evaluate();
                _ovalResults[fileId] = defEvalResults;
                return defEvalResults;
            }
        }
    }
}
