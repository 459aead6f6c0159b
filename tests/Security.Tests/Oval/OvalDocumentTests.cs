/*
 * Tests OvalDocument: it loads an OVAL definitions document from a reader or a file path,
 * optionally with an external-variables file and a directory that may hold a directives file. The
 * tests check the parsed model and link checking, then run criteria evaluation through
 * FakeEvaluator and build the results document. The tests that check results or evaluation call
 * Execute on the definitions before reading Result or calling GetOvalResults, so the evaluated
 * values are present. Each test instance creates its own temporary directory in the constructor
 * and deletes it in Dispose; Write puts fixture files there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Interfaces;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Directives;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Results;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Schema;
using Xunit;

namespace Security.Tests.Oval
{
    /// <summary>
    /// The definitions loader, the criteria evaluation of DefinitionType and the results document.
    /// </summary>
    public class OvalDocumentTests : IDisposable
    {
        /// <summary>
        /// Shared prologue that declares the definitions, common, independent and xsi namespaces
        /// and a generator. It leaves the root element open, so each document appends its own
        /// sections and the closing oval_definitions tag.
        /// </summary>
        private const string Head = @"<oval_definitions xmlns='http://oval.mitre.org/XMLSchema/oval-definitions-5'
    xmlns:oval='http://oval.mitre.org/XMLSchema/oval-common-5' xmlns:ind='http://oval.mitre.org/XMLSchema/oval-definitions-5#independent'
    xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>
  <generator><oval:schema_version>5.11</oval:schema_version><oval:timestamp>2024-01-01T00:00:00</oval:timestamp></generator>";

        /// <summary>
        /// Fixture covering every section: def:2 extends def:1 with negation and is listed first,
        /// so key order shows whether document order is kept; obj:4 is defined only by a COMPLEMENT
        /// set; var:1 concatenates a literal with a substring of var:2. External var:2 gets no
        /// values from this document alone.
        /// </summary>
        private const string Definitions = Head + @"
  <definitions>
    <definition id='oval:t:def:2' version='2' class='compliance'>
      <metadata><title>Two</title><description>d</description></metadata>
      <criteria operator='OR'>
        <extend_definition definition_ref='oval:t:def:1' negate='true'/>
        <criterion test_ref='oval:t:tst:3'/>
      </criteria>
    </definition>
    <definition id='oval:t:def:1' version='1' class='inventory'>
      <metadata><title>One</title><description>d</description></metadata>
      <criteria>
        <criterion test_ref='oval:t:tst:1'/>
        <criterion test_ref='oval:t:tst:2' negate='true'/>
      </criteria>
    </definition>
  </definitions>
  <tests>
    <ind:textfilecontent54_test id='oval:t:tst:1' version='3' check='all' check_existence='any_exist' state_operator='OR'>
      <ind:object object_ref='oval:t:obj:1'/><ind:state state_ref='oval:t:ste:1'/><ind:state state_ref='oval:t:ste:2'/>
    </ind:textfilecontent54_test>
    <ind:family_test id='oval:t:tst:2' version='1' check='only one'><ind:object object_ref='oval:t:obj:2'/></ind:family_test>
    <ind:variable_test id='oval:t:tst:3' version='1' check='at least one'><ind:object object_ref='oval:t:obj:3'/></ind:variable_test>
  </tests>
  <objects>
    <ind:textfilecontent54_object id='oval:t:obj:1' version='1' comment='c'>
      <ind:behaviors multiline='false' max_depth='2'/>
      <ind:filepath var_ref='oval:t:var:1'/>
      <ind:pattern operation='pattern match'>^a=(\d)</ind:pattern>
      <ind:instance datatype='int' operation='greater than or equal'>1</ind:instance>
      <filter action='include'>oval:t:ste:1</filter>
    </ind:textfilecontent54_object>
    <ind:family_object id='oval:t:obj:2' version='1'/>
    <ind:variable_object id='oval:t:obj:3' version='1'><ind:var_ref>oval:t:var:2</ind:var_ref></ind:variable_object>
    <ind:textfilecontent54_object id='oval:t:obj:4' version='1'>
      <set set_operator='COMPLEMENT'>
        <object_reference>oval:t:obj:1</object_reference><object_reference>oval:t:obj:2</object_reference>
        <filter>oval:t:ste:1</filter>
      </set>
    </ind:textfilecontent54_object>
  </objects>
  <states>
    <ind:textfilecontent54_state id='oval:t:ste:1' version='1' operator='OR'>
      <ind:subexpression>1</ind:subexpression><ind:text var_ref='oval:t:var:2' var_check='at least one'/>
    </ind:textfilecontent54_state>
    <ind:sql57_state id='oval:t:ste:2' version='1'>
      <ind:result datatype='record' entity_check='at least one'><field name='n' datatype='int'>1</field></ind:result>
    </ind:sql57_state>
  </states>
  <variables>
    <local_variable id='oval:t:var:1' version='1' datatype='string' comment='l'>
      <concat><literal_component>/tmp/</literal_component><substring substring_start='2' substring_length='3'><variable_component var_ref='oval:t:var:2'/></substring></concat>
    </local_variable>
    <external_variable id='oval:t:var:2' version='1' datatype='string' comment='e'>
      <possible_value hint='x'>abc</possible_value>
      <possible_restriction operator='OR' hint='h'><restriction operation='pattern match'>^a</restriction></possible_restriction>
    </external_variable>
    <constant_variable id='oval:t:var:3' version='1' datatype='int' comment='k'><value>1</value><value>2</value></constant_variable>
  </variables>
</oval_definitions>";

        /// <summary>
        /// Supplies the values a1 and a2 for var:2 together with the operation "not equal", which
        /// ReplaceOperationsForExternalVariable is expected to copy onto entities that refer to
        /// var:2.
        /// </summary>
        private const string ExternalVariables = @"<oval_variables xmlns='http://oval.mitre.org/XMLSchema/oval-variables-5' xmlns:oval='http://oval.mitre.org/XMLSchema/oval-common-5'>
  <generator><oval:schema_version>5.11</oval:schema_version><oval:timestamp>2024-01-01T00:00:00</oval:timestamp></generator>
  <variables><variable id='oval:t:var:2' datatype='string' comment='x' operation='not equal'><value>a1</value><value>a2</value></variable></variables>
</oval_variables>";

        /// <summary>
        /// A new Guid per test instance keeps parallel or repeated runs apart; the "N" format gives
        /// 32 hex digits with no hyphens, so the name is path-safe.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ovaldoc-" + Guid.NewGuid().ToString("N"));

        public OvalDocumentTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // A recursive delete is needed because Write leaves files inside the directory.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Load_ParsesDefinitionsTestsObjectsStatesAndVariables()
        {
            // Null variables and null directory mean no external values and default directives.
            var doc = OvalDocument.Load(Reader(Definitions), null, null);

            // Keys come back in document order (def:2 before def:1), not sorted.
            Assert.Equal(new[] { "oval:t:def:2", "oval:t:def:1" }, doc.Definitions.Keys);
            var criteria = doc.Definitions["oval:t:def:2"].Criteria;
            Assert.Equal(OperatorEnumeration.OR, criteria.Operator);
            var extend = Assert.IsType<ExtendDefinitionType>(criteria.Items[0]);
            Assert.True(extend.Negate);
            Assert.Equal("oval:t:def:1", extend.DefinitionRef);

            var test = doc.Tests["oval:t:tst:1"];
            // A tuple compares four attributes in one assertion; the attribute text "any_exist"
            // maps to Any_Exist.
            Assert.Equal(("oval:t:obj:1", CheckEnumeration.All, ExistenceEnumeration.Any_Exist, OperatorEnumeration.OR),
                         (test.ObjectRef, test.Check, test.CheckExistence, test.StateOperator));
            Assert.Equal(new[] { "oval:t:ste:1", "oval:t:ste:2" }, test.StateRefs);
            // The check attribute "only one", which contains a space, maps to Only_One.
            Assert.Equal(CheckEnumeration.Only_One, doc.Tests["oval:t:tst:2"].Check);

            var obj = doc.Objects["oval:t:obj:1"];
            // An object keeps its element's local name and namespace rather than a typed subclass.
            Assert.Equal(("textfilecontent54_object", Ns.IndDef.NamespaceName), (obj.Name, obj.Namespace));
            Assert.Equal((false, 2), (obj.Behaviors.Multiline, obj.Behaviors.MaxDepth));
            // Entities follow document order (filepath, pattern, instance); behaviors is not
            // counted as an entity, so index 0 is filepath.
            Assert.Equal("oval:t:var:1", obj.Entities[0].VarRef);
            Assert.Equal((OperationEnumeration.PatternMatch, @"^a=(\d)"), (obj.Entities[1].Operation, obj.Entities[1].Value));
            Assert.Equal((DatatypeEnumeration.Int, OperationEnumeration.GreaterThanOrEqual), (obj.Entities[2].DataType, obj.Entities[2].Operation));
            Assert.Equal((FilterActionEnumeration.Include, "oval:t:ste:1"), (obj.Filters.Single().Action, obj.Filters.Single().StateRef));
            Assert.Null(obj.Set);
            var set = doc.Objects["oval:t:obj:4"].Set;
            Assert.Equal(SetOperatorEnumeration.COMPLEMENT, set.SetOperator);
            Assert.Equal(new[] { "oval:t:obj:1", "oval:t:obj:2" }, set.ObjectRefs);
            // The set's filter has no action attribute, and the test expects it to read as
            // Exclude.
            Assert.Equal(FilterActionEnumeration.Exclude, set.Filters.Single().Action);
            // An object defined by a set has no entities of its own.
            Assert.Empty(doc.Objects["oval:t:obj:4"].Entities);

            Assert.Equal(OperatorEnumeration.OR, doc.States["oval:t:ste:1"].Operator);
            Assert.Equal(CheckEnumeration.At_Least_One, doc.States["oval:t:ste:1"].Entities[1].VarCheck);
            // The record entity is the state's only entity; its field keeps its name, datatype and
            // text.
            var record = (EntityType)doc.States["oval:t:ste:2"].Entities.Single();
            Assert.Equal((DatatypeEnumeration.Record, CheckEnumeration.At_Least_One), (record.DataType, record.EntityCheck));
            Assert.Equal(("n", DatatypeEnumeration.Int, "1"), (record.Fields[0].Name, record.Fields[0].DataType, record.Fields[0].Value));

            Assert.Equal(new[] { "oval:t:var:1", "oval:t:var:2", "oval:t:var:3" }, doc.Variables.Keys);
            // The local variable's single component is the concat function; its values are the
            // literal first and then the substring that wraps a variable_component.
            var concat = doc.Variables["oval:t:var:1"].Components.Single().Function;
            Assert.Equal(FunctionGroupEnumeration.Concat, concat.Type);
            Assert.Equal("/tmp/", concat.Values[0].LiteralComponent.Value);
            var substring = concat.Values[1].Function;
            Assert.Equal((FunctionGroupEnumeration.Substring, 2, 3), (substring.Type, substring.SubstringStart, substring.SubstringLength));
            Assert.Equal("oval:t:var:2", substring.Values.Single().VariableComponent.VarRef);
            var external = doc.Variables["oval:t:var:2"];
            Assert.Equal(VariableTypeEnumeration.External, external.Type);
            // Possible values and restrictions are kept apart from Values, so an external variable
            // stays empty until a variables file is read.
            Assert.Empty(external.Values);
            Assert.Equal("abc", external.PossibleValues.Single().Value);
            var restriction = external.PossibleRestrictions.Single();
            Assert.Equal((OperatorEnumeration.OR, OperationEnumeration.PatternMatch, "^a"),
                         (restriction.RestrictionOperator, restriction.Restrictions.Single().Operation, restriction.Restrictions.Single().Value));
            Assert.Equal(new[] { "1", "2" }, doc.Variables["oval:t:var:3"].Values);
            Assert.Equal(DatatypeEnumeration.Int, doc.Variables["oval:t:var:3"].Datatype);
            // Passes without throwing because every reference in the fixture resolves; the next
            // test shows the exception when one does not.
            doc.VerifyLinks();
        }

        [Fact]
        public void Load_FromFiles_ReadsExternalValuesAndTheirOperation()
        {
            var defs = Write("defs.xml", Definitions);
            // Loading from paths: definitions file, variables file and the directory that may hold
            // directives.
            var doc = OvalDocument.Load(defs, Write("vars.xml", ExternalVariables), _dir);

            Assert.Equal(new[] { "a1", "a2" }, doc.Variables["oval:t:var:2"].Values);
            var text = (EntityType)doc.States["oval:t:ste:1"].Entities[1];
            // The text entity refers to var:2 and has no operation attribute, so it starts as
            // Equals.
            Assert.Equal(OperationEnumeration.Equals, text.Operation);
            doc.ReplaceOperationsForExternalVariable();
            // After the replacement it takes NotEqual from the variables file. The pattern entity
            // of obj:1 has no var_ref, so it keeps PatternMatch.
            Assert.Equal(OperationEnumeration.NotEqual, text.Operation);
            Assert.Equal(OperationEnumeration.PatternMatch, doc.Objects["oval:t:obj:1"].Entities[1].Operation);
            // Without the variables file the external variable has no values.
            Assert.Empty(OvalDocument.Load(defs, Path.Combine(_dir, "absent.xml"), null).Variables["oval:t:var:2"].Values);
        }

        [Fact]
        public void VerifyLinks_NamesTheBrokenReference()
        {
            // Only obj:4's set reference is rewritten, to an id that no object has.
            var doc = OvalDocument.Load(Reader(Definitions.Replace("<object_reference>oval:t:obj:2<", "<object_reference>oval:t:obj:9<")), null, null);

            var e = Assert.Throws<InvalidDataException>(() => doc.VerifyLinks());
            // The message names both the referring object and the missing id.
            Assert.Contains("\"oval:t:obj:4\" refers to the missing object \"oval:t:obj:9\"", e.Message);
        }

        /// <summary>
        /// Each row gives an operator, a negate flag, one result per criterion and the expected
        /// combined result. For example, AND over true,true,not applicable gives true because not
        /// applicable is left out; AND over true,unknown,error gives error; XOR over three trues
        /// gives true (an odd count); and negating error still gives error.
        /// </summary>
        [Theory]
        [InlineData("AND", false, "true,true,not applicable", "true")]
        [InlineData("AND", false, "true,false,error", "false")]
        [InlineData("AND", false, "true,unknown,error", "error")]
        [InlineData("OR", false, "false,error,true", "true")]
        [InlineData("OR", false, "false,unknown,not evaluated", "unknown")]
        [InlineData("ONE", false, "true,false,not applicable", "true")]
        [InlineData("ONE", false, "true,true,error", "false")]
        [InlineData("XOR", false, "true,true,true", "true")]
        [InlineData("XOR", false, "true,false,true", "false")]
        [InlineData("AND", false, "not applicable,not applicable", "not applicable")]
        [InlineData("AND", true, "true", "false")]
        [InlineData("OR", true, "error", "error")]
        public void Execute_CombinesByOperatorThenNegates(string op, bool negate, string results, string expected)
        {
            var values = results.Split(',');
            // One placeholder test per listed result, with ids 0..n-1 matching the criterion
            // test_ref values built next.
            var tests = string.Concat(values.Select((v, i) => $"<ind:unknown_test id='oval:t:tst:{i}' version='1' check='all'/>"));
            var criteria = string.Concat(values.Select((v, i) => $"<criterion test_ref='oval:t:tst:{i}'/>"));
            // bool.ToString gives "True", so it is lowered to the XML boolean spelling
            // "true"/"false".
            var doc = OvalDocument.Load(Reader(Head + $@"<definitions><definition id='oval:t:def:1' version='1' class='compliance'>
                <metadata><title/><description/></metadata><criteria operator='{op}' negate='{negate.ToString().ToLower()}'>{criteria}</criteria>
                </definition></definitions><tests>{tests}</tests></oval_definitions>"), null, null);
            // Maps each generated test id to the result of its row position.
            var evaluator = new FakeEvaluator(values.Select((v, i) => ($"oval:t:tst:{i}", v)).ToArray());

            doc.Definitions["oval:t:def:1"].Execute(evaluator);

            // Token turns the enum into its text, such as "not applicable", to compare it with the
            // row strings.
            Assert.Equal(expected, Token(doc.Definitions["oval:t:def:1"].Result));
        }

        [Fact]
        public void Execute_ExtendsDefinitionsAndEvaluatesEachTestOnce()
        {
            var doc = OvalDocument.Load(Reader(Definitions), null, null);
            // With tst:1 true, tst:2 false and tst:3 false, def:1 should come out true and def:2
            // false.
            var evaluator = new FakeEvaluator(("oval:t:tst:1", "true"), ("oval:t:tst:2", "false"), ("oval:t:tst:3", "false"));

            // def:2 runs first and pulls in def:1 through extend_definition; def:1 then runs
            // again, and the call counts below expect each test to be evaluated only once across
            // both.
            foreach (var definition in doc.Definitions.Values)
                definition.Execute(evaluator);

            // def:1 = tst:1 AND NOT tst:2 = true; def:2 = NOT def:1 OR tst:3 = false.
            Assert.Equal(ResultEnumeration.True, doc.Definitions["oval:t:def:1"].Result);
            Assert.Equal(ResultEnumeration.False, doc.Definitions["oval:t:def:2"].Result);
            // Item results include negation: the extend_definition stores False (def:1 true,
            // negated), and def:1's negated tst:2 stores True.
            Assert.Equal(ResultEnumeration.False, doc.Definitions["oval:t:def:2"].Criteria.Items[0].Result);
            Assert.Equal(ResultEnumeration.True, doc.Definitions["oval:t:def:1"].Criteria.Items[1].Result);
            Assert.All(evaluator.Calls.Values, c => Assert.Equal(1, c));
            // TestResults holds one entry per distinct test that was run.
            Assert.Equal(3, doc.TestResults.Count);

            // def:2 is rewritten to extend itself, and the test expects that self-reference to
            // give Error for the extend item.
            var cyclic = OvalDocument.Load(Reader(Definitions.Replace("definition_ref='oval:t:def:1'", "definition_ref='oval:t:def:2'")), null, null);
            cyclic.Definitions["oval:t:def:2"].Execute(evaluator);
            Assert.Equal(ResultEnumeration.Error, cyclic.Definitions["oval:t:def:2"].Criteria.Items[0].Result);
        }

        [Fact]
        public void GetOvalResults_WritesDirectivesSourceCriteriaTestsAndSc()
        {
            var doc = OvalDocument.Load(Reader(Definitions), null, null);
            var evaluator = new FakeEvaluator(("oval:t:tst:1", "true"), ("oval:t:tst:2", "false"), ("oval:t:tst:3", "false"));
            foreach (var definition in doc.Definitions.Values)
                definition.Execute(evaluator);
            // An empty system-characteristics element is enough, because the results only embed
            // it.
            var sc = new XElement(Ns.OvalSc + "oval_system_characteristics");

            var results = doc.GetOvalResults(sc);

            XName R(string name) => Ns.OvalRes + name;
            Assert.Equal(R("oval_results"), results.Name);
            // Top-level children must appear in this order.
            Assert.Equal(new[] { "generator", "directives", "oval_definitions", "results" }, results.Elements().Select(e => e.Name.LocalName));
            // Without a directives file, all six definition-result kinds are reported with full
            // content.
            Assert.Equal(6, results.Element(R("directives")).Elements().Count(e => (string)e.Attribute("reported") == "true" && (string)e.Attribute("content") == "full"));
            var system = results.Element(R("results")).Element(R("system"));
            // The system-characteristics element passed in is embedded last inside the system
            // element.
            Assert.Equal(new[] { "definitions", "tests", "oval_system_characteristics" }, system.Elements().Select(e => e.Name.LocalName));
            // The first reported definition is def:2, following document order.
            var def2 = system.Element(R("definitions")).Elements().First();
            Assert.Equal(("oval:t:def:2", "false", "compliance"), ((string)def2.Attribute("definition_id"), (string)def2.Attribute("result"), (string)def2.Attribute("class")));
            var extend = def2.Element(R("criteria")).Element(R("extend_definition"));
            // The results extend_definition carries the negate flag, its post-negation result and
            // the version of the referenced def:1 ("1").
            Assert.Equal(("true", "false", "1"), ((string)extend.Attribute("negate"), (string)extend.Attribute("result"), (string)extend.Attribute("version")));
            var test = system.Element(R("tests")).Elements().Single(t => (string)t.Attribute("test_id") == "oval:t:tst:1");
            Assert.Equal(("3", "all", "any_exist", "OR", "true"), ((string)test.Attribute("version"), (string)test.Attribute("check"),
                (string)test.Attribute("check_existence"), (string)test.Attribute("state_operator"), (string)test.Attribute("result")));
            // The fake evaluator's message, tested item and tested variable come out in this
            // order.
            Assert.Equal(new[] { "message", "tested_item", "tested_variable" }, test.Elements().Select(e => e.Name.LocalName));

            // A copy of sc is passed for the second document, and DirectivesType.NonSource is
            // given explicitly.
            var nonSource = doc.GetOvalResults(DirectivesType.NonSource, new XElement(sc));
            // With NonSource the source definitions are left out and include_source_definitions is
            // written as false.
            Assert.Null(nonSource.Element(Ns.OvalDef + "oval_definitions"));
            Assert.Equal("false", (string)nonSource.Element(R("directives")).Attribute("include_source_definitions"));
        }

        [Fact]
        public void GetOvalResults_FollowsTheDirectivesFile()
        {
            // Load finds this file by its name in the directory given as the third argument. It
            // reports true definitions not at all and false ones thin.
            Write("oval-directives.xml", @"<oval_directives xmlns='http://oval.mitre.org/XMLSchema/oval-directives-5'
                xmlns:oval='http://oval.mitre.org/XMLSchema/oval-common-5' xmlns:oval-res='http://oval.mitre.org/XMLSchema/oval-results-5'>
              <generator><oval:schema_version>5.11</oval:schema_version><oval:timestamp>2024-01-01T00:00:00</oval:timestamp></generator>
              <directives include_source_definitions='false'>
                <oval-res:definition_true reported='false'/><oval-res:definition_false reported='true' content='thin'/>
                <oval-res:definition_unknown reported='true'/><oval-res:definition_error reported='true'/>
                <oval-res:definition_not_evaluated reported='true'/><oval-res:definition_not_applicable reported='true'/>
              </directives>
            </oval_directives>");
            // Passing _dir as the third argument is what makes the directives file above apply.
            var doc = OvalDocument.Load(Reader(Definitions), null, _dir);
            var evaluator = new FakeEvaluator(("oval:t:tst:1", "true"), ("oval:t:tst:2", "false"), ("oval:t:tst:3", "false"));
            foreach (var definition in doc.Definitions.Values)
                definition.Execute(evaluator);

            var results = doc.GetOvalResults(new XElement(Ns.OvalSc + "oval_system_characteristics"));

            // include_source_definitions='false' in the file leaves out the copied definitions.
            Assert.Null(results.Element(Ns.OvalDef + "oval_definitions"));
            var system = results.Element(Ns.OvalRes + "results").Element(Ns.OvalRes + "system");
            // def:1 (true) is not reported; def:2 (false) is reported thin, without criteria or tests.
            var definition2 = system.Element(Ns.OvalRes + "definitions").Elements().Single();
            Assert.Equal("oval:t:def:2", (string)definition2.Attribute("definition_id"));
            Assert.Empty(definition2.Elements());
            // When only a thin definition is reported, no tests element is written.
            Assert.Null(system.Element(Ns.OvalRes + "tests"));
        }

        [Fact]
        public void Load_WithScIgnoringNamespaces_NormalizesAndVerifiesScLinks()
        {
            // An sc document with no namespaces at all; its single collected object obj:2 refers
            // to item 1.
            const string sc = @"<oval_system_characteristics>
              <generator><schema_version>5.11</schema_version><timestamp>2024-01-01T00:00:00</timestamp></generator>
              <collected_objects><object id='oval:t:obj:2' version='1' flag='complete'><reference item_ref='1'/></object></collected_objects>
              <system_data><family_item id='1'><family>unix</family></family_item></system_data>
            </oval_system_characteristics>";
            // With namespace-ignoring off, the unqualified sc document is rejected with
            // InvalidDataException.
            Assert.Throws<InvalidDataException>(() => OvalDocument.Load(Reader(Definitions), Reader(sc), false, null, null));

            // With it on, elements get namespaces by position: the root gets the sc namespace,
            // generator fields the common namespace, and item contents the independent sc
            // namespace.
            var doc = OvalDocument.Load(Write("defs.xml", Definitions), Write("sc.xml", sc), true, null, null);

            Assert.Equal(Ns.OvalSc + "oval_system_characteristics", doc.ScDocument.Name);
            Assert.Equal(Ns.OvalCommon + "timestamp", doc.ScDocument.Descendants().Single(e => e.Name.LocalName == "timestamp").Name);
            Assert.Equal(Ns.IndSc + "family", doc.ScDocument.Descendants().Single(e => e.Name.LocalName == "family").Name);
            // The flag false accepts that most objects have no collected object; true requires one
            // for each object and fails on obj:1.
            doc.VerifyScLinks(false);
            Assert.Contains("\"oval:t:obj:1\" has no collected object", Assert.Throws<InvalidDataException>(() => doc.VerifyScLinks(true)).Message);
            // Pointing the reference at item 7, which is not in system_data, must be reported even
            // with the flag false.
            var broken = OvalDocument.Load(Reader(Definitions), Reader(sc.Replace("item_ref='1'", "item_ref='7'")), true, null, null);
            Assert.Contains("missing item \"7\"", Assert.Throws<InvalidDataException>(() => broken.VerifyScLinks(false)).Message);
        }

        private static XmlReader Reader(string xml)
        {
            return XmlReader.Create(new StringReader(xml));
        }

        /// <summary>
        /// Returns the full path so a test can pass it straight to Load.
        /// </summary>
        private string Write(string name, string content)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        private static string Token(ResultEnumeration result)
        {
            // Uses the enum's description text, which is the same spelling ParseDescription reads
            // in FakeEvaluator.
            return Scap.Bridge.Extensions.EnumExtensions.GetNameOrDescription(result);
        }

        /// <summary>
        /// Gives each test a fixed result (with one message, tested item and tested variable) and
        /// counts the calls.
        /// </summary>
        private class FakeEvaluator : IEvaluator
        {
            /// <summary>
            /// The fixed result for each test id.
            /// </summary>
            private readonly Dictionary<string, ResultEnumeration> _results;

            public FakeEvaluator(params (string Test, string Result)[] results)
            {
                // Row strings such as "not applicable" are parsed by description; a duplicate test
                // id would make ToDictionary throw.
                _results = results.ToDictionary(r => r.Test, r => Scap.Bridge.Extensions.EnumExtensions.ParseDescription<ResultEnumeration>(r.Result));
            }

            /// <summary>
            /// The number of Evaluate calls per test id, checked to prove that each test is
            /// evaluated only once.
            /// </summary>
            public Dictionary<string, int> Calls { get; } = new Dictionary<string, int>();

            public bool IsWin { get; set; }

            public ResultEnumeration Evaluate(TestType test, out TestResultType testResult)
            {
                Calls[test.Id] = Calls.TryGetValue(test.Id, out var n) ? n + 1 : 1;
                // An id missing from the table throws from the indexer, so a test run that reaches
                // an unexpected test fails loudly.
                testResult = new TestResultType { TestId = test.Id, Version = test.Version, Result = _results[test.Id] };
                testResult.Messages.Add(new MessageType { Value = "m" });
                // TestedItems is keyed by item id; the single item repeats the test's result.
                testResult.TestedItems.Add(1, new TestedItemType { ItemId = 1, Result = testResult.Result });
                testResult.TestedVariables.Add(new TestedVariableType { VariableId = "oval:t:var:2", Value = "a1" });
                return testResult.Result;
            }

            /// <summary>
            /// Item-by-state evaluation is never reached by these tests, so it throws.
            /// </summary>
            public ResultEnumeration EvaluateItemByState(int itemId, string steId)
            {
                throw new NotSupportedException();
            }

            public ResultEnumeration EvaluateItemByState(ItemType item, string steId)
            {
                throw new NotSupportedException();
            }
        }
    }
}
