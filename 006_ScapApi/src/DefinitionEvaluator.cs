using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Directives;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;
using Scap.Logic;
using NLog;


namespace Scap.Api
{
    /// <summary>
    /// Evaluator. Interprets XML definition content.
    /// </summary>
    public sealed class DefinitionEvaluator : CancellableBase
    {
        /// <summary>
        /// Logs through NLog, named after this class.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Ns _nsInstance;

        /// <summary>
        /// Raised for each load, validation, evaluation and report stage, and handed on to every
        /// Collector built here, so subscribers also see collection progress.
        /// </summary>
        public event EventHandler<OvalStatusEventArgs> OvalStatusChanged;
        private void OnOvalStatusChanged(OvalStatusEventArgs e)
        {
            // The ?. reads the event once, so a handler removed on another thread between the null
            // check and the call cannot cause a null reference.
            OvalStatusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Uses a default Ns, which supplies the path of the XSD schemas for validation.
        /// </summary>
        public DefinitionEvaluator() : this(new Ns()) { }
        public DefinitionEvaluator(Ns nsInstance)
        {
            _nsInstance = nsInstance;
            Logger.Debug("Preparing Definition Evaluator.");
            Logger.Debug($"XSD schemas path: {_nsInstance.SchemasPath}.");
            // Warnings are not suppressed, so schema warnings reach the validation output as well
            // as errors.
            Validator = new Validator(_nsInstance) {SuppressWarnings = false};
            Logger.Debug("Validator created. 'Suppress Warnings' for the schema validation: {0}.", Validator.SuppressWarnings);
            // One session id per evaluator instance, passed to every Collect call from the
            // live-target Load overloads.
            SessionId = Guid.NewGuid();
        }

        /// <summary>
        /// OVAL Definition Validator.
        /// </summary>
        public Validator Validator { get; private set; }

        /// <summary>
        /// OVAL Document for evaluation.
        /// </summary>
        public OvalDocument Document { get; private set; }

        /// <summary>
        /// Collector. Requests and receives System Characteristics data.
        /// </summary>
        public Collector Collector { get; private set; }

        /// <summary>
        /// Engine information.
        /// </summary>
        public static About About => About.Instance;

        /// <summary>
        /// May be null; every Load then skips the RandomizedExternals step.
        /// </summary>
        public EngineOptions Options { get; set; }
        
        /// <summary>
        /// Unique identifier of evaluation session.
        /// </summary>
        public Guid SessionId { get; private set; }

        /// <summary>
        /// Inherited from CancellableBase.
        /// </summary>
        public override bool IsCancellationRequested
        {
            get { return base.IsCancellationRequested; }
            set 
            {
                // The flag is pushed down to the current Collector so that a cancel during
                // collection reaches it. A Collector created later copies the value when it is
                // built.
                if (Collector != null)
                    Collector.IsCancellationRequested = value;
                base.IsCancellationRequested = value;
            }
        }

        /// <summary>
        /// Gets list of Definition ids for current OVAL document in evaluator.
        /// </summary>
        /// <returns>Definition ids.</returns>
        public string[] GetDefinitionIds()
        {
            // Throws if no Load has run, because Document is still null.
            return Document.Definitions.Keys.ToArray();
        }

        /// <summary>
        /// Reports statistics for the whole process, not for this instance, because it reads a
        /// static provider.
        /// </summary>
        public static string GetProberStatistics() => ProberProvider.GetStatistics().ToString();
        
        /// <summary>
        /// Method for load/parse OVAL file
        /// </summary>
        /// <param name="ovalDocument"> object of OvalDocument class with loaded/parsed oval file</param>
        /// <param name="scapTarget">Remote Target. If null - engine run local continues.</param>
        public void Load(OvalDocument ovalDocument, ScapTarget scapTarget)
        {
            Logger.Debug("Definition Evaluator LOAD (Source: OvalDocument).");
            Logger.Debug($"Parameters.\nTarget: {scapTarget?.ToString() ?? "Local Only"}.");
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartLoad));
            // The caller's document is used as it is. ReplaceOperationsForExternalVariable below
            // changes that same object.
            Document = ovalDocument;
            // Runs before the Collector is built, so collection sees the document after the
            // change.
            if (Options != null && Options.Flags.HasFlag(EngineFlag.RandomizedExternals))
            {
                Document.ReplaceOperationsForExternalVariable();
            }
            // A target of null means local collection. Local runs are treated as Windows, and a
            // remote target only counts as Windows when its OS family says so.
            Collector = new Collector(Document, _nsInstance, OvalStatusChanged)
            {
                Options = Options,
                IsCancellationRequested = IsCancellationRequested,
                Evaluator = {IsWin = scapTarget == null || scapTarget.OperatingSystemFamily == OsFamily.Windows}
            };
            // Collection runs right away, inside Load, so Load can be slow and stops when
            // IsCancellationRequested is set.
            Collector.Collect(scapTarget, SessionId);
        }

        /// <summary>
        /// Method for load/parse OVAL file from XmlReader.
        /// Using external-variables.xml filepath "./external-variables.xml" if exists.
        /// </summary>
        /// <param name="reader">XmlReader with loaded oval file.</param>
        /// <param name="scapTarget">Remote Target. If null - engine run local continues.</param>
        public void Load(XmlReader reader, ScapTarget scapTarget)
        {
            // The file name is resolved against the process working directory, not next to the
            // definitions file. If the file is absent, no reader is opened and none is passed on.
            var extVarReader = File.Exists("external-variables.xml") ? XmlReader.Create("external-variables.xml") : null;
            try
            {
                Load(reader, scapTarget, extVarReader);
            }
            finally
            {
                // Closes the reader this overload opened, even if Load throws. Readers passed in
                // by callers are never closed here.
                extVarReader?.Close();
            }
        }
        
        /// <summary>
        /// Method for load/parse OVAL file from XmlReader with external variables reader.
        /// </summary>
        /// <param name="reader">XmlReader with loaded oval file.</param>
        /// <param name="scapTarget">Remote Target. If null - engine run local continues.</param>
        /// <param name="extVarReader">Reader for external variables schema (XML).</param>
        public void Load(XmlReader reader, ScapTarget scapTarget, XmlReader extVarReader)
        {
            Load(reader, scapTarget, extVarReader, "oval-directives.xml");
        }

        /// <summary>
        /// Method to load/parse OVAL file from XmlReader with external variables reader.
        /// </summary>
        /// <param name="reader">XmlReader with loaded oval file.</param>
        /// <param name="scapTarget">Remote Target. If null - engine run local continues.</param>
        /// <param name="extVarReader">Reader for external variables schema (XML).</param>
        /// <param name="directivesPath">OVAL directives file path. Can be null.</param>
        public void Load(XmlReader reader, ScapTarget scapTarget, XmlReader extVarReader, string directivesPath)
        {
            Logger.Debug("Definition Evaluator LOAD (Source: XMLContent).");
            Logger.Debug($"Parameters.\nTarget: {scapTarget?.ToString() ?? "Local Only"}\nDirectives Path: {directivesPath}.");
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartLoad));
            // No schema validation or link check is done on reader input. Those only exist in the
            // path-based overloads.
            Document = OvalDocument.Load(reader, extVarReader, directivesPath);
            if (Options != null && Options.Flags.HasFlag(EngineFlag.RandomizedExternals))
            {
                Document.ReplaceOperationsForExternalVariable();
            }
            Collector = new Collector(Document, _nsInstance, OvalStatusChanged)
            {
                Options = Options,
                IsCancellationRequested = IsCancellationRequested,
                Evaluator = {IsWin = scapTarget == null || scapTarget.OperatingSystemFamily == OsFamily.Windows}
            };
            Collector.Collect(scapTarget, SessionId);
        }

        /// <summary>
        /// Method for load/parse OVAL file from filepath.
        /// </summary>
        /// <param name="path">OVAL file path</param>
        /// <param name="scapTarget">Remote Target. If null - engine run local continues.</param>
        /// <param name="validation">Schema validation flags. Specify None to disable validation.</param>
        /// <param name="extVarPath">ExternalVariable file path for parsing. If null - empty collection.</param>
        /// <param name="directivesPath">OVAL directives file path. Can be null.</param>
        public void Load(string path, ScapTarget scapTarget, ValidationKind validation, string extVarPath = "external-variables.xml", string directivesPath = "oval-directives.xml")
        {            
            Logger.Debug("Definition Evaluator LOAD (Source: File).");
            Logger.Debug("Parameters.\nFile: {0}\nTarget: {1}\nValidation Kind: {2}\nExternal Variables Path: {3}\nDirectives Path: {4}.", path, scapTarget?.ToString() ?? "Local Only", validation, extVarPath, directivesPath);
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartLoad));
            // Validation runs on the raw file before parsing, so a file that fails schema checks
            // throws before Document is replaced.
            ValidateOnLoad(path, validation);
            Document = OvalDocument.Load(path, extVarPath, directivesPath);
            // HasFlag is used here and EnumHasFlag in ValidateOnLoad. With All (0x07) both checks
            // pass.
            if (validation.HasFlag(ValidationKind.VerifyLinks))
            {
                Document.VerifyLinks();
            }
            if (Options != null && Options.Flags.HasFlag(EngineFlag.RandomizedExternals))
            {
                Document.ReplaceOperationsForExternalVariable();
            }
            Collector = new Collector(Document, _nsInstance, OvalStatusChanged)
            {
                Options = Options,
                IsCancellationRequested = IsCancellationRequested,
                Evaluator = {IsWin = scapTarget == null || scapTarget.OperatingSystemFamily == OsFamily.Windows}
            };
            Collector.Collect(scapTarget, SessionId);
        }
        
        /// <summary>
        /// Method for load/parse OVAL file from XmlReader. With System Characteristics Cache.
        /// Works in local evaluation mode.
        /// </summary>
        /// <param name="reader">XmlReader with loaded oval file.</param>
        /// <param name="scReader">XmlReader with SystemCharacteristics. Needed for cache</param>
        /// <param name="ignoreScNs">No namespace definition in SystemCharacteristics document</param>
        /// <param name="extVarReader">Reader for external variables schema (XML).</param>
        /// <param name="directivesPath">Directives file path. Can be null.</param>
        public void Load(XmlReader reader, XmlReader scReader, bool ignoreScNs, XmlReader extVarReader, string directivesPath = "oval-directives.xml")
        {
            Logger.Debug("Test Mode: Definition Evaluator LOAD (Source: XMLContent). With System Characteristics Cache");
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartLoad));
            // Collected data comes from the cached System Characteristics reader, not from a live
            // machine. That is why IsWin is fixed to true and Collect gets a null target and
            // Guid.Empty.
            Document = OvalDocument.Load(reader, scReader, ignoreScNs, extVarReader, directivesPath);
            if (Options != null && Options.Flags.HasFlag(EngineFlag.RandomizedExternals))
            {
                Document.ReplaceOperationsForExternalVariable();
            }
            Collector = new Collector(Document, _nsInstance, OvalStatusChanged)
            {
                Options = Options,
                IsCancellationRequested = IsCancellationRequested,
                Evaluator = {IsWin = true}
            };
            Collector.Collect(null, Guid.Empty);
        }

        /// <summary>
        /// Method for load/parse OVAL file from filepath. With System Characteristics Cache
        /// Works in local evaluation mode.
        /// </summary>
        /// <param name="path">OVAL file path</param>
        /// <param name="scPath">SystemCharacteristics file name. Needed for cache</param>
        /// <param name="ignoreScNs">No namespace definition in SystemCharacteristics document</param>
        /// <param name="validation">Schema validation flags. Specify None to disable validation.</param>
        /// <param name="extVarPath">ExternalVariable file path for parsing. If null - empty collection.</param>
        /// <param name="directivesPath">OVAL directives file path. Can be null.</param>
        public void Load(string path, string scPath, bool ignoreScNs, ValidationKind validation, string extVarPath = "external-variables.xml", string directivesPath = "oval-directives.xml")
        {            
            Logger.Debug("Test Mode: Definition Evaluator LOAD (Source: File). With System Characteristics Cache");
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartLoad));
            ValidateOnLoad(path, validation);
            Document = OvalDocument.Load(path, scPath, ignoreScNs, extVarPath, directivesPath);
            if (validation.HasFlag(ValidationKind.VerifyLinks))
            {
                Document.VerifyLinks();
                // SC links are checked only together with definition links. The false argument is
                // passed through as it stands.
                Document.VerifyScLinks(false);
            }
            if (Options != null && Options.Flags.HasFlag(EngineFlag.RandomizedExternals))
            {
                Document.ReplaceOperationsForExternalVariable();
            }
            Collector = new Collector(Document, _nsInstance, OvalStatusChanged)
            {
                Options = Options,
                IsCancellationRequested = IsCancellationRequested,
                Evaluator = {IsWin = true}
            };
            Collector.Collect(null, Guid.Empty);
        }

        /// <summary>
        /// Evaluates a definition by it's ID.
        /// </summary>
        /// <param name="definitionId">Definition ID.</param>
        /// <returns>Result of definition evaluation.</returns>
        public ResultEnumeration Evaluate(string definitionId)
        {
            // Throws KeyNotFoundException for an unknown id. Evaluate() only passes ids that
            // exist.
            var definition = Document.Definitions[definitionId];
            // Results are stored on the definition object, so calling this again runs the
            // definition again on the same collected data.
            definition.Execute(Collector.Evaluator);
            return definition.Result;
        }

        /// <summary>
        /// Evaluates all definitions according OVAL Specifications.
        /// </summary>
        /// <returns>Result dictionary (Definition ID, Evaluation result).</returns>
        public ResultDictionary Evaluate()
        {
            Logger.Debug("Definition Evaluator Common Evaluate.");
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartEvaluation));
            ResultDictionary results = new ResultDictionary();
            // Entries follow the order of Document.Definitions. Each id appears once, because the
            // ids come from dictionary keys.
            foreach (var definitionId in Document.Definitions.Keys)
            {
                results.Add(definitionId, Evaluate(definitionId));
            }

            return results;
        }

        public OvalSchemaDocument GetOvalScDocument(ScapTarget scapTarget)
        {
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartGeneration));
            // The wrapper's constructor validates the document against the schema. A failure is
            // recorded in ValidationError and is not thrown.
            return new OvalSchemaDocument(Collector.GetSystemCharacteristics(scapTarget), _nsInstance);
        }

        public OvalSchemaDocument GetOvalResultsDocument(ScapTarget scapTarget, bool nonSource = false)
        {
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartGeneration));
            // NonSource picks the directive set for results that leave out source content.
            // Otherwise the document's own directives are used.
            XElement document = nonSource
                ? Document.GetOvalResults(DirectivesType.NonSource, Collector.GetSystemCharacteristics(scapTarget))
                : Document.GetOvalResults(Collector.GetSystemCharacteristics(scapTarget));
            return new OvalSchemaDocument(document, _nsInstance);
        }

        private void ValidateOnLoad(string path, ValidationKind validation)
        {
            OnOvalStatusChanged(new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartValidation));
            // None still raises StartValidation before returning, so listeners see the same
            // sequence of stages either way.
            if (validation == ValidationKind.None)
            {
                return;
            }
            if (validation.EnumHasFlag(ValidationKind.Schema))
            {
                Validator.Validate(path);
            }
            if (validation.EnumHasFlag(ValidationKind.Schematron))
            {
                Validator.ValidateSchematron(path);
            }
        }
    }
}
