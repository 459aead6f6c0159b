/*
 * Tests Validator's XSD and Schematron checks, the HTML rendering of OVAL results, and the removal
 * of characters that XML forbids. Each test instance gets its own temporary directory, which is
 * handed to Ns as the schema folder. Schema files are written into it partway through a test,
 * showing that validation is skipped while none exist and enforced once they do.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Schema;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Schema;
using Xunit;

namespace Security.Tests.Schema
{
    public class SchemaTests : IDisposable
    {
        /// <summary>
        /// The document must have a root element holding one or more item elements, each with a
        /// required integer id; so id='x' fails.
        /// </summary>
        private const string Xsd = @"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:t' xmlns='urn:t' elementFormDefault='qualified'>
  <xs:element name='root'><xs:complexType><xs:sequence>
    <xs:element name='item' maxOccurs='unbounded'><xs:complexType><xs:attribute name='id' type='xs:int' use='required'/></xs:complexType></xs:element>
  </xs:sequence></xs:complexType></xs:element>
</xs:schema>";
        /// <summary>
        /// Every t:item must have an id below 10. For id 12, the value-of and name elements produce
        /// "item 12 of item is too big".
        /// </summary>
        private const string Sch = @"<sch:schema xmlns:sch='http://purl.oclc.org/dsdl/schematron'>
  <sch:ns prefix='t' uri='urn:t'/>
  <sch:pattern><sch:rule context='t:item'>
    <sch:assert test='@id &lt; 10'>item <sch:value-of select='@id'/> of <sch:name/> is too big</sch:assert>
  </sch:rule></sch:pattern>
</sch:schema>";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "schema-tests-" + Guid.NewGuid());

        public SchemaTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The default namespace urn:t places the items in the XSD's target namespace.
        /// </summary>
        private string Doc(string name, string items)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, "<root xmlns='urn:t'>" + items + "</root>");
            return path;
        }

        [Fact]
        public void Validate_AcceptsValidAndRejectsInvalid_SkipsWithoutSchemas()
        {
            var valid = Doc("valid.xml", "<item id='1'/>");
            var invalid = Doc("invalid.xml", "<item id='x'/>");
            var other = Path.Combine(_dir, "other.xml");
            File.WriteAllText(other, "<other xmlns='urn:o'/>");
            // With no schema file in the folder, or no folder at all, even an invalid document
            // validates without error.
            new Validator(new Ns(_dir)).Validate(invalid);
            new Validator(new Ns(Path.Combine(_dir, "missing"))).Validate(invalid);
            File.WriteAllText(Path.Combine(_dir, "t.xsd"), Xsd);
            var validator = new Validator(new Ns(_dir));
            validator.Validate(valid);
            Assert.Throws<XmlSchemaValidationException>(() => validator.Validate(invalid));
            // A document in a namespace with no loaded schema also throws, unless SuppressWarnings
            // is set as shown below.
            Assert.Throws<XmlSchemaValidationException>(() => validator.Validate(other));
            validator.SuppressWarnings = true;
            validator.Validate(other);
        }

        [Fact]
        public void ValidateSchematron_ListsFailedAsserts()
        {
            var validator = new Validator(new Ns(_dir));
            var bad = Doc("bad.xml", "<item id='1'/><item id='12'/><item id='30'/>");
            // While rules.sch is absent, the bad document passes.
            validator.ValidateSchematron(bad);
            File.WriteAllText(Path.Combine(_dir, "rules.sch"), Sch);
            validator.ValidateSchematron(Doc("good.xml", "<item id='1'/>"));
            // This validator was created before rules.sch was written, yet it now applies the
            // rules.
            var ex = Assert.Throws<XmlSchemaValidationException>(() => validator.ValidateSchematron(bad));
            Assert.Contains("item 12 of item is too big", ex.Message);
            Assert.Contains("item 30 of item is too big", ex.Message);
            // The trailing space keeps this from matching "item 12 …", so it only rules out a
            // message for id 1.
            Assert.DoesNotContain("item 1 ", ex.Message);
        }

        [Fact]
        public void TransformToHtmlString_RendersDefinitionAndTestResults()
        {
            XNamespace def = "http://oval.mitre.org/XMLSchema/oval-definitions-5";
            // Builds a minimal results tree containing a generator, one embedded definition with a
            // title, and a system with one definition result and one test result.
            var results = new XElement(Ns.OvalRes + "oval_results",
                About.Instance.GetGenerator(Ns.OvalRes),
                new XElement(def + "oval_definitions", new XElement(def + "definitions",
                    new XElement(def + "definition", new XAttribute("id", "oval:t:def:1"), new XAttribute("class", "compliance"),
                        new XElement(def + "metadata", new XElement(def + "title", "Audit is on"))))),
                new XElement(Ns.OvalRes + "results", new XElement(Ns.OvalRes + "system",
                    new XElement(Ns.OvalRes + "definitions", new XElement(Ns.OvalRes + "definition",
                        new XAttribute("definition_id", "oval:t:def:1"), new XAttribute("result", "true"))),
                    new XElement(Ns.OvalRes + "tests", new XElement(Ns.OvalRes + "test",
                        new XAttribute("test_id", "oval:t:tst:1"), new XAttribute("result", "false"))))));

            var html = XmlTransformer.TransformToHtmlString(results);

            Assert.Contains("<td>oval:t:def:1</td>", html);
            Assert.Contains("<td>compliance</td>", html);
            Assert.Contains("<td>Audit is on</td>", html);
            Assert.Contains("<td>true</td>", html);
            Assert.Contains("<td>oval:t:tst:1</td>", html);
            Assert.Contains("<td>false</td>", html);
            Assert.Contains("Scap.Bridge", html);
            Assert.Contains("5.11", html);
        }

        [Fact]
        public void Sanitize_RemovesCharactersInvalidInXml()
        {
            // The attribute holds a NUL. The text holds U+0001, a tab, a valid surrogate pair and
            // a lone high surrogate.
            var element = new XElement("a", new XAttribute("v", "x\0y"), new XElement("b", "t\u0001ab\tok \uD83D\uDE00 \uD800!"));
            element.Sanitize();
            Assert.Equal("xy", (string)element.Attribute("v"));
            Assert.Equal("tab\tok \uD83D\uDE00 !", element.Element("b").Value);
            // Serializing confirms that the sanitized tree writes out without an exception.
            element.ToString();
        }
    }
}
