/*
 * Reads an oval_definitions document into dictionaries keyed by id, applies an oval_variables
 * document to its external variables, and reads the directives. The SC overloads then attach a
 * system-characteristics root, renamed into the OVAL namespaces on request. VerifyLinks and
 * VerifyScLinks report every broken reference in one exception. Definitions evaluate through
 * EvaluateTest, which caches one TestResultType per test for the current evaluator, and
 * GetOvalResults hands the document to ResultsWriter. ReplaceOperationsForExternalVariable uses
 * operations stored while loading, so it only has an effect after Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Interfaces;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Directives;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Results;
using Scap.Bridge.Oval.Results;
using Scap.Bridge.Oval.Schema;

namespace Scap.Bridge.Oval
{
    /// <summary>
    /// An oval_definitions document with its external variables and directives, and optionally a
    /// cached system-characteristics document. The dictionaries keep document order.
    /// </summary>
    public class OvalDocument
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The oval-definitions namespace. The root, criteria, set, filter and field elements must
        /// be in it, and IsEntity treats every child outside it as an entity.
        /// </summary>
        private static readonly XNamespace Def = Ns.OvalDef;

        /// <summary>The operation attribute the variables file gives an external variable.</summary>
        private readonly Dictionary<string, OperationEnumeration> _externalOperations = new Dictionary<string, OperationEnumeration>();

        /// <summary>The evaluator TestResults come from; another one (a new collection) starts them anew.</summary>
        private IEvaluator _testsEvaluator;

        /// <summary>
        /// Filled by ReadDefinitions. ExtendDefinitionType looks definitions up here, and each
        /// definition's Document points back to this instance.
        /// </summary>
        public Dictionary<string, DefinitionType> Definitions { get; } = new Dictionary<string, DefinitionType>();

        public Dictionary<string, TestType> Tests { get; } = new Dictionary<string, TestType>();

        public Dictionary<string, ObjectType> Objects { get; } = new Dictionary<string, ObjectType>();

        public Dictionary<string, StateType> States { get; } = new Dictionary<string, StateType>();

        /// <summary>
        /// All variables of the definitions; ReadVariables only changes the Values of the external
        /// ones.
        /// </summary>
        public Dictionary<string, VariableType> Variables { get; } = new Dictionary<string, VariableType>();

        /// <summary>The directives of oval-directives.xml, else the OVAL defaults.</summary>
        public OvalDirectives Directives { get; private set; } = new OvalDirectives();

        /// <summary>The cached oval_system_characteristics root; null when none was loaded.</summary>
        public XElement ScDocument { get; private set; }

        /// <summary>The result of every test evaluated so far (by the latest evaluator), by test id.</summary>
        public Dictionary<string, TestResultType> TestResults { get; } = new Dictionary<string, TestResultType>();

        /// <summary>The oval_definitions element as loaded, copied into full results.</summary>
        internal XElement Source { get; private set; }

        /// <summary>
        /// Loads definitions, the values of their external variables (an oval_variables document, may
        /// be null) and the directives file (a file or the folder holding oval-directives.xml; absent
        /// means the defaults).
        /// </summary>
        public static OvalDocument Load(XmlReader definitions, XmlReader externalVariables, string directivesPath)
        {
            // Definitions are read before the variables file because ReadVariables looks each id
            // up in Variables and skips ids it does not find.
            var document = new OvalDocument();
            document.ReadDefinitions(LoadElement(definitions));
            if (externalVariables != null)
                document.ReadVariables(LoadElement(externalVariables));
            // Directives come from the file or folder at directivesPath, or are the defaults when
            // the path is empty or missing.
            document.Directives = ReadDirectives(directivesPath);
            return document;
        }

        /// <summary>
        /// As the reader overload; a variables file that does not exist is skipped.
        /// </summary>
        public static OvalDocument Load(string path, string extVarPath, string directivesPath)
        {
            // File.Exists returns false for a null or missing path. The variables reader is then
            // null, which the using statement allows and the reader overload skips.
            using (var definitions = XmlReader.Create(path))
            using (var variables = File.Exists(extVarPath) ? XmlReader.Create(extVarPath) : null)
            {
                return Load(definitions, variables, directivesPath);
            }
        }

        /// <summary>
        /// Also loads a system-characteristics document to evaluate from instead of collecting. With
        /// ignoreScNs its elements may be in no (or other) namespaces: they are moved into the OVAL ones.
        /// </summary>
        public static OvalDocument Load(XmlReader definitions, XmlReader sc, bool ignoreScNs, XmlReader externalVariables, string directivesPath)
        {
            // The SC root is read after the definitions because NormalizeSc places items by the
            // namespaces of the loaded objects.
            var document = Load(definitions, externalVariables, directivesPath);
            var root = LoadElement(sc);
            // Normalization only runs on a root named oval_system_characteristics in any
            // namespace; any other root is left as it is and fails the check below.
            if (ignoreScNs && root.Name.LocalName == "oval_system_characteristics")
                document.NormalizeSc(root);
            // Checked after normalization. With ignoreScNs a root in no namespace passes; without
            // it, the root must already be in the SC namespace.
            if (root.Name != Ns.OvalSc + "oval_system_characteristics")
                throw new InvalidDataException($"{root.Name} is not an oval_system_characteristics element of {Ns.OvalSc}.");
            document.ScDocument = root;
            return document;
        }

        public static OvalDocument Load(string path, string scPath, bool ignoreScNs, string extVarPath, string directivesPath)
        {
            // Unlike the variables path, scPath is opened without an existence check, so a missing
            // SC file makes XmlReader.Create throw.
            using (var definitions = XmlReader.Create(path))
            using (var sc = XmlReader.Create(scPath))
            using (var variables = File.Exists(extVarPath) ? XmlReader.Create(extVarPath) : null)
            {
                return Load(definitions, sc, ignoreScNs, variables, directivesPath);
            }
        }

        /// <summary>
        /// Checks that every test, object, state, variable and definition reference resolves; throws
        /// <see cref="InvalidDataException"/> naming the broken ones.
        /// </summary>
        public void VerifyLinks()
        {
            // Every broken reference is collected before throwing, so one exception names them
            // all.
            var broken = new List<string>();
            // A null reference counts as broken, and so does an id missing from the target
            // dictionary.
            void Check<T>(Dictionary<string, T> targets, string reference, string from, string kind)
            {
                if (reference == null || !targets.ContainsKey(reference))
                    broken.Add($"\"{from}\" refers to the missing {kind} \"{reference}\"");
            }

            foreach (var definition in Definitions.Values)
            {
                // A definition without criteria has nothing to check. The walk covers nested
                // criteria, criterion and extend_definition nodes at every depth.
                foreach (var node in definition.Criteria?.DescendantsAndSelf() ?? Enumerable.Empty<CriteriaNode>())
                {
                    if (node is CriterionType criterion)
                        Check(Tests, criterion.TestRef, definition.Id, "test");
                    else if (node is ExtendDefinitionType extend)
                        Check(Definitions, extend.DefinitionRef, definition.Id, "definition");
                }
            }
            foreach (var test in Tests.Values)
            {
                // A test without an object child is not reported, while each state reference is
                // checked, null ones included.
                if (test.ObjectRef != null)
                    Check(Objects, test.ObjectRef, test.Id, "object");
                foreach (var stateRef in test.StateRefs)
                    Check(States, stateRef, test.Id, "state");
            }
            foreach (var obj in Objects.Values)
            {
                // Sets yields the top set and every nested one, and nothing for an object that is
                // not a set object.
                foreach (var set in Sets(obj.Set))
                {
                    foreach (var objectRef in set.ObjectRefs)
                        Check(Objects, objectRef, obj.Id, "object");
                    foreach (var filter in set.Filters)
                        Check(States, filter.StateRef, obj.Id, "state");
                }
                foreach (var filter in obj.Filters)
                    Check(States, filter.StateRef, obj.Id, "state");
                // Record fields are checked as well as the entity, each only when it has a
                // var_ref.
                foreach (var entity in obj.Entities.SelectMany(WithFields).Where(e => e.VarRef != null))
                    Check(Variables, entity.VarRef, obj.Id, "variable");
            }
            foreach (var state in States.Values)
            {
                // OfType reaches the EntityType instances behind the IEntityElement list, so their
                // record fields are checked too.
                foreach (var entity in state.Entities.OfType<EntityType>().SelectMany(WithFields).Where(e => e.VarRef != null))
                    Check(Variables, entity.VarRef, state.Id, "variable");
            }
            foreach (var variable in Variables.Values)
            {
                // WithFunctionValues also yields the arguments of function components at every
                // depth, so references inside a function are checked.
                foreach (var component in WithFunctionValues(variable.Components))
                {
                    if (component.ObjectComponent != null)
                        Check(Objects, component.ObjectComponent.ObjectRef, variable.Id, "object");
                    if (component.VariableComponent != null)
                        Check(Variables, component.VariableComponent.VarRef, variable.Id, "variable");
                }
            }
            if (broken.Count > 0)
                throw new InvalidDataException("Broken references: " + string.Join("; ", broken) + ".");
        }

        /// <summary>
        /// Checks the cached system characteristics: every reference of a collected object names an
        /// item of system_data, and, when allObjectsRequired, every object of the definitions has a
        /// collected object (otherwise a missing one is only logged: it evaluates as not collected).
        /// Throws <see cref="InvalidDataException"/> naming what is broken.
        /// </summary>
        public void VerifyScLinks(bool allObjectsRequired)
        {
            // Requires one of the Load overloads that take a system-characteristics document.
            if (ScDocument == null)
                throw new InvalidOperationException("No system characteristics document is loaded.");
            // Items and collected objects are found by local name, so the check works whatever
            // namespace the SC sections use; ids are compared as attribute strings.
            var items = new HashSet<string>(Children(ScDocument, "system_data").Select(i => (string)i.Attribute("id")));
            var collected = Children(ScDocument, "collected_objects").ToList();
            // One message for each reference whose item_ref names no item of system_data.
            var broken = (from o in collected
                          from r in o.Elements().Where(r => r.Name.LocalName == "reference")
                          where !items.Contains((string)r.Attribute("item_ref"))
                          select $"collected object \"{(string)o.Attribute("id")}\" refers to the missing item \"{(string)r.Attribute("item_ref")}\"").ToList();
            // Finds the objects of the definitions that have no collected object with the same id.
            var ids = new HashSet<string>(collected.Select(o => (string)o.Attribute("id")));
            foreach (var missing in Objects.Keys.Where(id => !ids.Contains(id)))
            {
                // Only a required object makes the check fail; otherwise the gap is logged and the
                // loop goes on.
                if (allObjectsRequired)
                    broken.Add($"object \"{missing}\" has no collected object");
                else
                    Logger.Warn("Object \"{0}\" has no collected object in the system characteristics.", missing);
            }
            if (broken.Count > 0)
                throw new InvalidDataException("System characteristics: " + string.Join("; ", broken) + ".");
        }

        /// <summary>
        /// Gives every object and state entity (and record field) whose var_ref names an external
        /// variable the operation that the variables file sets for that variable (the operation
        /// attribute an XCCDF export writes from the Value's operator, so that externals supplied with
        /// arbitrary values are compared as their exporter says); other entities keep theirs.
        /// </summary>
        public void ReplaceOperationsForExternalVariable()
        {
            // Takes the object entities and the EntityType entities of states, and WithFields adds
            // each one's record fields.
            var entities = Objects.Values.SelectMany(o => o.Entities).Concat(States.Values.SelectMany(s => s.Entities.OfType<EntityType>()));
            foreach (var entity in entities.SelectMany(WithFields))
            {
                // Only entities whose var_ref names a variable that had an operation attribute in
                // the variables file change. Calling the method again gives the same model.
                if (entity.VarRef != null && _externalOperations.TryGetValue(entity.VarRef, out var operation))
                    entity.Operation = operation;
            }
        }

        /// <summary>
        /// The oval_results document, with the document's directives, around the given
        /// oval_system_characteristics element.
        /// </summary>
        public XElement GetOvalResults(XElement sc)
        {
            return GetOvalResults(DirectivesType.Default, sc);
        }

        public XElement GetOvalResults(DirectivesType directives, XElement sc)
        {
            // NonSource always leaves the source definitions out; Default includes them unless the
            // directives file set include_source_definitions to false.
            var includeSource = directives != DirectivesType.NonSource && Directives.IncludeSourceDefinitions;
            return ResultsWriter.Write(this, includeSource, sc);
        }

        /// <summary>
        /// The result of a test, evaluated on its first use with this evaluator; a missing test, or one
        /// whose evaluation throws, gives error.
        /// </summary>
        internal ResultEnumeration EvaluateTest(string testRef, IEvaluator evaluator)
        {
            // Compared by reference: any other evaluator instance empties the cache before the
            // lookup, so results from two collections never mix.
            if (!ReferenceEquals(evaluator, _testsEvaluator))
            {
                TestResults.Clear();
                _testsEvaluator = evaluator;
            }
            // A null or unknown test id gives error without adding an entry to TestResults.
            if (testRef == null || !Tests.TryGetValue(testRef, out var test))
                return ResultEnumeration.Error;
            // A test that several criteria refer to, or that is reached again through
            // extend_definition, is evaluated only once per evaluator.
            if (TestResults.TryGetValue(testRef, out var done))
                return done.Result;
            TestResultType testResult;
            try
            {
                // The evaluator may leave testResult null; a fresh one built from the test then
                // takes the result.
                var result = evaluator.Evaluate(test, out testResult);
                testResult = testResult ?? ResultsWriter.NewTestResult(test);
                // The returned result replaces whatever Result the evaluator put in its
                // TestResultType.
                testResult.Result = result;
            }
            catch (Exception e)
            {
                // Any exception is logged and cached as an error result carrying its message, so
                // the test is not retried with this evaluator.
                Logger.Error(e, "Evaluating test \"{0}\" failed.", test.Id);
                testResult = ResultsWriter.NewTestResult(test);
                testResult.Result = ResultEnumeration.Error;
                testResult.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Error, Value = e.Message });
            }
            // Stored under the reference, which is the same Tests key the test was found by.
            TestResults[testRef] = testResult;
            return testResult.Result;
        }

        private void ReadDefinitions(XElement root)
        {
            // The root must be oval_definitions in exactly that namespace; the sections below it
            // are matched by local name only.
            if (root.Name != Def + "oval_definitions")
                throw new InvalidDataException($"{root.Name} is not an oval_definitions element of {Def}.");
            // Kept so that full results can copy the document as it was loaded.
            Source = root;
            // Each section is read in turn. References are only resolved later, by VerifyLinks or
            // during evaluation, so section order does not affect loading.
            foreach (var e in Children(root, "definitions"))
                Add(Definitions, ReadDefinition(e), d => d.Id);
            foreach (var e in Children(root, "tests"))
                Add(Tests, ReadTest(e), t => t.Id);
            foreach (var e in Children(root, "objects"))
                Add(Objects, ReadObject(e), o => o.Id);
            foreach (var e in Children(root, "states"))
                Add(States, ReadState(e), s => s.Id);
            foreach (var e in Children(root, "variables"))
                Add(Variables, ReadVariable(e), v => v.Id);
        }

        private DefinitionType ReadDefinition(XElement e)
        {
            // Metadata is optional; without it, Title and Description stay null.
            var metadata = e.Element(Def + "metadata");
            var criteria = e.Element(Def + "criteria");
            // Document is set to this instance so that Execute can reach EvaluateTest and the
            // other definitions. The criteria element is named criteria, so ReadCriteria returns a
            // CriteriaType for it.
            return new DefinitionType
            {
                Id = (string)e.Attribute("id"),
                Version = (string)e.Attribute("version"),
                Class = (string)e.Attribute("class"),
                Deprecated = (bool?)e.Attribute("deprecated") ?? false,
                Title = (string)metadata?.Element(Def + "title"),
                Description = (string)metadata?.Element(Def + "description"),
                Criteria = criteria == null ? null : (CriteriaType)ReadCriteria(criteria),
                Document = this
            };
        }

        private static CriteriaNode ReadCriteria(XElement e)
        {
            CriteriaNode node;
            // Matched by local name. Any other child element of a criteria throws, which fails the
            // whole load.
            switch (e.Name.LocalName)
            {
                case "criteria":
                    var criteria = new CriteriaType { Operator = ReadEnum(e, "operator", OperatorEnumeration.AND) };
                    // Children are read recursively in document order, which Combine and
                    // DescendantsAndSelf keep.
                    criteria.Items.AddRange(e.Elements().Select(ReadCriteria));
                    node = criteria;
                    break;
                case "criterion":
                    node = new CriterionType { TestRef = (string)e.Attribute("test_ref") };
                    break;
                case "extend_definition":
                    node = new ExtendDefinitionType { DefinitionRef = (string)e.Attribute("definition_ref") };
                    break;
                default:
                    throw new InvalidDataException($"Unexpected {e.Name} in criteria.");
            }
            // negate and comment apply to all three node kinds; negate defaults to false.
            node.Negate = (bool?)e.Attribute("negate") ?? false;
            node.Comment = (string)e.Attribute("comment");
            return node;
        }

        private static TestType ReadTest(XElement e)
        {
            // Name and Namespace come from the test element itself. Absent attributes take all,
            // at_least_one_exists and AND.
            var test = new TestType
            {
                Id = (string)e.Attribute("id"),
                Name = e.Name.LocalName,
                Namespace = e.Name.NamespaceName,
                Version = (string)e.Attribute("version"),
                Comment = (string)e.Attribute("comment"),
                Check = ReadEnum(e, "check", CheckEnumeration.All),
                CheckExistence = ReadEnum(e, "check_existence", ExistenceEnumeration.At_Least_One_Exists),
                StateOperator = ReadEnum(e, "state_operator", OperatorEnumeration.AND),
                ObjectRef = (string)e.Elements().FirstOrDefault(c => c.Name.LocalName == "object")?.Attribute("object_ref")
            };
            // Children are found by local name. ObjectRef takes only the first object child and
            // stays null without one; every state child adds its state_ref, or null when that is
            // missing.
            test.StateRefs.AddRange(e.Elements().Where(c => c.Name.LocalName == "state").Select(c => (string)c.Attribute("state_ref")));
            return test;
        }

        private static ObjectType ReadObject(XElement e)
        {
            var obj = new ObjectType
            {
                Id = (string)e.Attribute("id"),
                Name = e.Name.LocalName,
                Namespace = e.Name.NamespaceName,
                Version = (string)e.Attribute("version"),
                Comment = (string)e.Attribute("comment")
            };
            // Order of the checks matters. set and filter must be in the definitions namespace,
            // behaviors is matched in any namespace, and IsEntity takes what is left outside the
            // definitions namespace. Other definitions-namespace children, such as notes, are
            // skipped. A second set replaces the first.
            foreach (var child in e.Elements())
            {
                if (child.Name == Def + "set")
                    obj.Set = ReadSet(child);
                else if (child.Name == Def + "filter")
                    obj.Filters.Add(ReadFilter(child));
                else if (child.Name.LocalName == "behaviors")
                    obj.Behaviors = ReadBehaviors(child);
                else if (IsEntity(child))
                    obj.Entities.Add(ReadEntity<EntityType>(child, child.Name.LocalName));
            }
            return obj;
        }

        private static SetType ReadSet(XElement e)
        {
            var set = new SetType { SetOperator = ReadEnum(e, "set_operator", SetOperatorEnumeration.UNION) };
            foreach (var child in e.Elements())
            {
                // Children are matched by local name only; nested sets, object references and
                // filters are all kept if they occur together.
                if (child.Name.LocalName == "set")
                    set.Sets.Add(ReadSet(child));
                else if (child.Name.LocalName == "object_reference")
                    set.ObjectRefs.Add(child.Value.Trim());
                else if (child.Name.LocalName == "filter")
                    set.Filters.Add(ReadFilter(child));
            }
            return set;
        }

        private static FilterType ReadFilter(XElement e)
        {
            // The state id is the trimmed element text; a filter without an action excludes.
            return new FilterType { Action = ReadEnum(e, "action", FilterActionEnumeration.Exclude), StateRef = e.Value.Trim() };
        }

        private static BehaviorsType ReadBehaviors(XElement e)
        {
            var behaviors = new BehaviorsType();
            foreach (var a in e.Attributes())
            {
                // Unknown attributes are ignored. Numbers and booleans go through the XAttribute
                // conversions, which accept true, false, 1 and 0 and throw FormatException on
                // other text. The enum attributes are parsed by their OVAL token.
                switch (a.Name.LocalName)
                {
                    case "max_depth": behaviors.MaxDepth = (int)a; break;
                    case "recurse_direction": behaviors.RecurseDirection = EnumExtensions.ParseDescription<RecurseDirectionEnumeration>(a.Value); break;
                    case "recurse_file_system": behaviors.RecurseFileSystem = EnumExtensions.ParseDescription<RecurseFileSystemEnumeration>(a.Value); break;
                    case "windows_view": behaviors.WindowsView = EnumExtensions.ParseDescription<WindowsViewEnumeration>(a.Value); break;
                    case "include_group": behaviors.IncludeGroup = (bool)a; break;
                    case "resolve_group": behaviors.ResolveGroup = (bool)a; break;
                    case "ignore_case": behaviors.IgnoreCase = (bool)a; break;
                    case "multiline": behaviors.Multiline = (bool)a; break;
                    case "singleline": behaviors.Singleline = (bool)a; break;
                }
            }
            return behaviors;
        }

        private static StateType ReadState(XElement e)
        {
            var state = new StateType
            {
                Id = (string)e.Attribute("id"),
                Name = e.Name.LocalName,
                Namespace = e.Name.NamespaceName,
                Version = (string)e.Attribute("version"),
                Comment = (string)e.Attribute("comment"),
                Operator = ReadEnum(e, "operator", OperatorEnumeration.AND)
            };
            // Entities are the children outside the definitions namespace, other than Signature.
            // They are read as EntityType so that record entities get their fields.
            state.Entities.AddRange(e.Elements().Where(IsEntity).Select(c => ReadEntity<EntityType>(c, c.Name.LocalName)));
            return state;
        }

        /// <summary>
        /// An object or state entity, or a record field, with the OVAL attribute defaults; a record
        /// entity gets its fields instead of a value.
        /// </summary>
        private static T ReadEntity<T>(XElement e, string name) where T : FieldType, new()
        {
            // Absent attributes take the same defaults FieldType has: string, equals, all, all,
            // at_least_one_exists, no mask, not nil.
            var entity = new T
            {
                Name = name,
                DataType = ReadEnum(e, "datatype", DatatypeEnumeration.String),
                Operation = ReadEnum(e, "operation", OperationEnumeration.Equals),
                Mask = (bool?)e.Attribute("mask") ?? false,
                VarRef = (string)e.Attribute("var_ref"),
                VarCheck = ReadEnum(e, "var_check", CheckEnumeration.All),
                EntityCheck = ReadEnum(e, "entity_check", CheckEnumeration.All),
                CheckExistence = ReadEnum(e, "check_existence", ExistenceEnumeration.At_Least_One_Exists),
                XsiNil = (bool?)e.Attribute(Ns.Xsi + "nil") ?? false
            };
            // Only an EntityType with datatype record reads field children, naming each by its
            // name attribute. A FieldType, or an entity of any other datatype, takes the element's
            // text as Value, so a record's Value stays null.
            if (entity is EntityType record && entity.DataType == DatatypeEnumeration.Record)
                record.Fields.AddRange(e.Elements(Def + "field").Select(f => ReadEntity<FieldType>(f, (string)f.Attribute("name"))));
            else
                entity.Value = e.Value;
            return entity;
        }

        private static VariableType ReadVariable(XElement e)
        {
            // The element's local name picks the type through the descriptions, so
            // external_variable gives External; datatype defaults to string.
            var variable = new VariableType
            {
                Id = (string)e.Attribute("id"),
                Version = (string)e.Attribute("version"),
                Comment = (string)e.Attribute("comment"),
                Type = EnumExtensions.ParseDescription<VariableTypeEnumeration>(e.Name.LocalName),
                Datatype = ReadEnum(e, "datatype", DatatypeEnumeration.String)
            };
            // notes and Signature children are skipped; every other child is handled according to
            // the variable's type.
            foreach (var child in e.Elements().Where(c => c.Name.LocalName != "notes" && c.Name.LocalName != "Signature"))
            {
                switch (variable.Type)
                {
                    case VariableTypeEnumeration.Constant:
                        // Each value child of a constant variable adds its text.
                        variable.Values.Add(child.Value);
                        break;
                    case VariableTypeEnumeration.Local:
                        // A local variable's child is its component tree.
                        variable.Components.Add(ReadComponent(child));
                        break;
                    default:
                        // External variables: a possible_value child gives a value, and any other
                        // child is read as a possible_restriction with its restriction elements.
                        var possible = new PossibleValueAndRestrictionType
                        {
                            Hint = (string)child.Attribute("hint"),
                            RestrictionOperator = ReadEnum(child, "operator", OperatorEnumeration.AND)
                        };
                        if (child.Name.LocalName == "possible_value")
                        {
                            possible.Value = child.Value;
                            variable.PossibleValues.Add(possible);
                            break;
                        }
                        // Each restriction keeps its operation, equals when absent, and its text.
                        possible.Restrictions.AddRange(child.Elements(Def + "restriction").Select(r => new RestrictionType
                        {
                            Operation = ReadEnum(r, "operation", OperationEnumeration.Equals),
                            Value = r.Value
                        }));
                        variable.PossibleRestrictions.Add(possible);
                        break;
                }
            }
            return variable;
        }

        /// <summary>
        /// A literal, object or variable component, or a function with its own components.
        /// </summary>
        private static ComponentGroup ReadComponent(XElement e)
        {
            // The three leaf component names are matched by local name. Anything else is taken as
            // a function element, whose name is parsed through FunctionGroupEnumeration.
            switch (e.Name.LocalName)
            {
                case "literal_component":
                    return new ComponentGroup
                    {
                        Type = ComponentGroupEnumeration.Literal,
                        LiteralComponent = new LiteralComponentType { Datatype = ReadEnum(e, "datatype", DatatypeEnumeration.String), Value = e.Value }
                    };
                case "object_component":
                    return new ComponentGroup
                    {
                        Type = ComponentGroupEnumeration.Object,
                        ObjectComponent = new ObjectComponentType
                        {
                            ObjectRef = (string)e.Attribute("object_ref"),
                            ItemField = (string)e.Attribute("item_field"),
                            RecordField = (string)e.Attribute("record_field")
                        }
                    };
                case "variable_component":
                    return new ComponentGroup
                    {
                        Type = ComponentGroupEnumeration.Variable,
                        VariableComponent = new VariableComponentType { VarRef = (string)e.Attribute("var_ref") }
                    };
            }
            // Reads every attribute a function may carry. Absent ones get defaults: add, start 1,
            // length -1, both formats year_month_day, and no glob escaping.
            var function = new FunctionGroup
            {
                Type = EnumExtensions.ParseDescription<FunctionGroupEnumeration>(e.Name.LocalName),
                ArithmeticOperation = ReadEnum(e, "arithmetic_operation", ArithmeticEnumeration.Add),
                Character = (string)e.Attribute("character"),
                Delimiter = (string)e.Attribute("delimiter"),
                SubstringStart = (int?)e.Attribute("substring_start") ?? 1,
                SubstringLength = (int?)e.Attribute("substring_length") ?? -1,
                Format1 = (string)e.Attribute("format_1") ?? "year_month_day",
                Format2 = (string)e.Attribute("format_2") ?? "year_month_day",
                Pattern = (string)e.Attribute("pattern"),
                GlobNoEscape = (bool?)e.Attribute("glob_noescape") ?? false
            };
            // Every child element is an argument, read recursively, so nested functions build a
            // tree.
            function.Values.AddRange(e.Elements().Select(ReadComponent));
            return new ComponentGroup { Type = ComponentGroupEnumeration.Function, Function = function };
        }

        /// <summary>
        /// Sets the values (and the operation, when given) of the external variables an
        /// oval_variables document lists.
        /// </summary>
        private void ReadVariables(XElement root)
        {
            // The root must be oval_variables in its exact namespace.
            if (root.Name != Ns.OvalVar + "oval_variables")
                throw new InvalidDataException($"{root.Name} is not an oval_variables element of {Ns.OvalVar}.");
            foreach (var e in Children(root, "variables"))
            {
                var id = (string)e.Attribute("id");
                // Ids the definitions lack, or ids that name a constant or local variable, are
                // skipped with a warning instead of failing the load.
                if (id == null || !Variables.TryGetValue(id, out var variable) || variable.Type != VariableTypeEnumeration.External)
                {
                    Logger.Warn("The variables file gives values to \"{0}\", which is not an external variable of the definitions.", id);
                    continue;
                }
                // The listed values replace any earlier ones; a variable element without value
                // children leaves an empty list.
                variable.Values = e.Elements(Ns.OvalVar + "value").Select(v => v.Value).ToList();
                // The operation is only stored here. Entities change when
                // ReplaceOperationsForExternalVariable is called.
                var operation = e.Attribute("operation");
                if (operation != null)
                    _externalOperations[id] = EnumExtensions.ParseDescription<OperationEnumeration>(operation.Value);
            }
        }

        private static OvalDirectives ReadDirectives(string path)
        {
            var directives = new OvalDirectives();
            // A folder path is turned into the oval-directives.xml inside it.
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                path = Path.Combine(path, "oval-directives.xml");
            // An empty path, or a file that does not exist, gives the defaults: everything
            // reported in full, with the source definitions.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Logger.Debug("No directives file \"{0}\": the OVAL default directives apply.", path);
                return directives;
            }
            // The root is not checked; its directives and class_directives children are found by
            // local name.
            var root = XElement.Load(path);
            foreach (var e in root.Elements())
            {
                if (e.Name.LocalName == "directives")
                {
                    // A directives element without include_source_definitions includes them. A
                    // later directives element replaces the flag and overrides only the results it
                    // names.
                    directives.IncludeSourceDefinitions = (bool?)e.Attribute("include_source_definitions") ?? true;
                    ReadDirective(e, directives.Directives);
                }
                else if (e.Name.LocalName == "class_directives")
                {
                    // Each class starts from fresh defaults, not from the global directives, so
                    // any result a class_directives element does not name is reported in full for
                    // that class.
                    var classDirectives = OvalDirectives.NewDirectives();
                    ReadDirective(e, classDirectives);
                    // A class_directives element without a class is stored under the empty string,
                    // and a repeated class replaces the earlier one.
                    directives.ClassDirectives[(string)e.Attribute("class") ?? ""] = classDirectives;
                }
            }
            return directives;
        }

        private static void ReadDirective(XElement e, Dictionary<ResultEnumeration, DirectiveType> directives)
        {
            foreach (var result in OvalDirectives.Results)
            {
                // The element for each result is found by the local name ResultsWriter gives that
                // result.
                var directive = e.Elements().FirstOrDefault(d => d.Name.LocalName == ResultsWriter.DirectiveName(result));
                // Results without an element keep the directive already there; reported defaults
                // to true and content to full.
                if (directive != null)
                    directives[result] = new DirectiveType
                    {
                        Reported = (bool?)directive.Attribute("reported") ?? true,
                        Content = ReadEnum(directive, "content", ContentEnumeration.Full)
                    };
            }
        }

        /// <summary>
        /// Moves a system-characteristics tree into the OVAL namespaces: items into the SC namespace of
        /// the object that refers to them (else their own, else independent), their entities with them,
        /// generator children into oval-common, everything else into oval-system-characteristics.
        /// </summary>
        private void NormalizeSc(XElement sc)
        {
            // Maps each referenced item id to the SC namespace of the object that refers to it;
            // when several objects refer to one item, the last one read wins.
            var itemNs = new Dictionary<string, XNamespace>();
            foreach (var o in Children(sc, "collected_objects"))
            {
                // Collected objects whose id is not an object of the definitions place no items.
                if (Objects.TryGetValue((string)o.Attribute("id") ?? "", out var obj))
                {
                    foreach (var r in o.Elements().Where(r => r.Name.LocalName == "reference"))
                        itemNs[(string)r.Attribute("item_ref") ?? ""] = Ns.ToSc(obj.Namespace);
                }
            }
            // Document order visits each item before its entities, so an entity reads its parent's
            // namespace after the parent has been renamed.
            foreach (var e in sc.DescendantsAndSelf().ToList())
            {
                // Old namespace declarations are removed, so the renamed elements are written with
                // the prefixes added at the end rather than the file's own.
                e.Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
                var parent = e.Parent;
                var ns = Ns.OvalSc;
                // Children of generator go to oval-common. Items, the children of system_data,
                // take the namespace of the object that refers to them, else their own, else the
                // independent SC namespace. Entities take their item's namespace, except message
                // elements. Everything else, the root included, goes to
                // oval-system-characteristics.
                if (parent?.Name.LocalName == "generator")
                    ns = Ns.OvalCommon;
                else if (parent?.Name.LocalName == "system_data")
                    ns = itemNs.TryGetValue((string)e.Attribute("id") ?? "", out var n) ? n
                         : e.Name.Namespace == XNamespace.None ? Ns.IndSc : e.Name.Namespace;
                else if (parent?.Parent?.Name.LocalName == "system_data" && e.Name.LocalName != "message")
                    ns = parent.Name.Namespace;
                // Only the namespace changes; local names, attributes and values are kept.
                e.Name = ns + e.Name.LocalName;
            }
            // Declares the oval and oval-sc prefixes on the root for the common and SC namespaces.
            sc.Add(new XAttribute(XNamespace.Xmlns + "oval", Ns.OvalCommon), new XAttribute(XNamespace.Xmlns + "oval-sc", Ns.OvalSc));
        }

        /// <summary>
        /// Loads an element keeping the whitespace-only values of leaf elements (an entity value of
        /// one space), without the indentation between elements.
        /// </summary>
        private static XElement LoadElement(XmlReader reader)
        {
            // Whitespace is preserved so that a leaf such as <value> </value> keeps its single
            // space.
            var root = XElement.Load(reader, LoadOptions.PreserveWhitespace);
            // Then the whitespace-only text under elements that have child elements, which is the
            // indentation, is removed; ToList collects the nodes before they are removed.
            root.DescendantNodes().OfType<XText>().Where(t => t.Parent.HasElements && string.IsNullOrWhiteSpace(t.Value)).ToList().Remove();
            return root;
        }

        private static IEnumerable<XElement> Children(XElement root, string section)
        {
            // Matches the section by local name in any namespace and returns the children of every
            // such section.
            return root.Elements().Where(e => e.Name.LocalName == section).Elements();
        }

        private static void Add<T>(Dictionary<string, T> items, T item, Func<T, string> id)
        {
            // A null or repeated id throws, so ids are unique within each dictionary.
            var key = id(item);
            if (key == null || items.ContainsKey(key))
                throw new InvalidDataException($"The {typeof(T).Name} id \"{key}\" is missing or used twice.");
            items.Add(key, item);
        }

        private static T ReadEnum<T>(XElement e, string attribute, T defaultValue) where T : struct
        {
            // An absent attribute gives the default; a present one is parsed by its OVAL token
            // through ParseDescription.
            var a = e.Attribute(attribute);
            return a == null ? defaultValue : EnumExtensions.ParseDescription<T>(a.Value);
        }

        private static bool IsEntity(XElement e)
        {
            // An entity is any child outside the definitions namespace, except a Signature in any
            // namespace.
            return e.Name.Namespace != Def && e.Name.LocalName != "Signature";
        }

        private static IEnumerable<FieldType> WithFields(EntityType entity)
        {
            // Yields the entity first, then its record fields.
            return new FieldType[] { entity }.Concat(entity.Fields);
        }

        private static IEnumerable<SetType> Sets(SetType set)
        {
            // Pre-order: the set, then each nested set followed by its own nested sets; null gives
            // nothing.
            return set == null ? Enumerable.Empty<SetType>() : new[] { set }.Concat(set.Sets.SelectMany(Sets));
        }

        private static IEnumerable<ComponentGroup> WithFunctionValues(IEnumerable<ComponentGroup> components)
        {
            // Yields each component followed, depth-first, by the arguments of its function when
            // it is one.
            return components.SelectMany(c => new[] { c }.Concat(c.Function == null ? Enumerable.Empty<ComponentGroup>() : WithFunctionValues(c.Function.Values)));
        }
    }
}
