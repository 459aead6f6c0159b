/*
 * Tests the OVAL Collector end to end. The constructor writes two small config files into a
 * temporary folder and substitutes their paths into an embedded definitions document. Each test
 * loads that document, runs Collect and reads back the system-characteristics XML it produces.
 * ObjectElement finds a collected object by its number, Object reduces it to its flag and its
 * count of item references, and Items follows those references into system_data. The last test
 * feeds the produced characteristics back into OvalDocument.Load and expects a second collection
 * to give identical sections.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Schema;
using Scap.Logic;
using Xunit;

namespace Security.Tests.Logic
{
    /// <summary>
    /// The collector over real probes (textfilecontent54, variable) and an object type without a
    /// probe, read back from the system-characteristics document it writes.
    /// </summary>
    public class CollectorTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder and files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "collector-" + Guid.NewGuid().ToString("N"));
        private readonly string _definitions;

        public CollectorTests()
        {
            Directory.CreateDirectory(_dir);
            var first = Path.Combine(_dir, "first.conf");
            var second = Path.Combine(_dir, "second.conf");
            // first.conf has two lines matching the pattern and second.conf has one, so a
            // collection over both yields three items.
            File.WriteAllText(first, "a=1\nb=2\n");
            File.WriteAllText(second, "c=3\n");
            // The placeholders become real paths. missing.conf is never created, which is how
            // object 2 finds nothing.
            _definitions = Definitions.Replace("FIRST", first).Replace("SECOND", second).Replace("MISSING", Path.Combine(_dir, "missing.conf"));
        }

        public void Dispose()
        {
            // Deletes the folder recursively, including both files.
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Sets_CombineItemsAndFlags()
        {
            var sc = Collect(Load());
            // Object 1 matches a=1 and b=2, giving two references.
            Assert.Equal(("complete", 2), Object(sc, 1));
            // The file is missing, yet one reference is still recorded.
            Assert.Equal(("does not exist", 1), Object(sc, 2));
            // A UNION of objects 1 and 2 is "complete" with two items, even though one operand
            // does not exist.
            Assert.Equal(("complete", 2), Object(sc, 3));
            // A COMPLEMENT of 1 minus 2 keeps both of object 1's items, since object 2 contributes
            // nothing.
            Assert.Equal(("complete", 2), Object(sc, 4));
            // A COMPLEMENT of 2 minus 1 leaves no items, and the flag becomes "does not exist".
            Assert.Equal(("does not exist", 0), Object(sc, 5));
        }

        [Fact]
        public void FilterExclude_DropsMatchingItems()
        {
            var sc = Collect(Load());
            // The exclude filter uses a state whose text is a=1, so that item is dropped and only
            // b=2 remains.
            Assert.Equal(("complete", 1), Object(sc, 6));
            var item = Items(sc, 6).Single();
            Assert.Equal("b=2", item.Elements().Single(e => e.Name.LocalName == "text").Value);
        }

        [Fact]
        public void ObjectWithoutProbe_IsNotCollected()
        {
            var sc = Collect(Load());
            // uname_object has no probe. The object is flagged "not collected" with no items, and
            // its message names the object type.
            Assert.Equal(("not collected", 0), Object(sc, 7));
            Assert.Contains("uname_object", ObjectElement(sc, 7).Elements(Ns.OvalSc + "message").Single().Value);
        }

        [Fact]
        public void VarRef_CollectsEveryValueAndRecordsIt()
        {
            var sc = Collect(Load());
            // The var_ref expands to both files, giving 2 + 1 = 3 items. Each value used is
            // recorded as a variable_value.
            Assert.Equal(("complete", 3), Object(sc, 8));
            Assert.Equal(2, ObjectElement(sc, 8).Elements(Ns.OvalSc + "variable_value").Count());
            // The variable_object yields one item that holds both of the variable's values.
            var variable = Items(sc, 9).Single();
            Assert.Equal(2, variable.Elements().Count(e => e.Name.LocalName == "value"));
        }

        [Fact]
        public void CachedSystemCharacteristics_GiveTheSameObjectsAndItems()
        {
            var sc = Collect(Load());
            var cached = OvalDocument.Load(Reader(_definitions), Reader(sc.ToString()), false, null, null);
            var again = Collect(cached);
            foreach (var section in new[] { "collected_objects", "system_data", "system_info" })
            {
                // The section name is passed as the failure message, so a failing assertion shows
                // which section differs.
                Assert.True(XNode.DeepEquals(sc.Element(Ns.OvalSc + section), again.Element(Ns.OvalSc + section)), section);
            }
        }

        private OvalDocument Load()
        {
            return OvalDocument.Load(Reader(_definitions), null, null);
        }

        private static XElement Collect(OvalDocument document)
        {
            // The nested initializer sets IsWin on the Evaluator the Collector already holds
            // rather than assigning a new one.
            var collector = new Collector(document, new Ns(), null) { Evaluator = { IsWin = false } };
            collector.Collect(null, Guid.NewGuid());
            return collector.GetSystemCharacteristics(null);
        }

        private static XmlReader Reader(string xml)
        {
            return XmlReader.Create(new StringReader(xml));
        }

        private static XElement ObjectElement(XElement sc, int number)
        {
            // Object ids have the form "oval:t:obj:N". Single throws if the id is missing or
            // appears twice.
            return sc.Element(Ns.OvalSc + "collected_objects").Elements().Single(o => (string)o.Attribute("id") == "oval:t:obj:" + number);
        }

        private static (string, int) Object(XElement sc, int number)
        {
            var element = ObjectElement(sc, number);
            // The flag is null if the attribute is missing. The count covers only reference
            // elements.
            return ((string)element.Attribute("flag"), element.Elements(Ns.OvalSc + "reference").Count());
        }

        private static XElement[] Items(XElement sc, int number)
        {
            // Gathers the item_ref ids first, then keeps the system_data elements whose id is one
            // of them.
            var ids = ObjectElement(sc, number).Elements(Ns.OvalSc + "reference").Select(r => (string)r.Attribute("item_ref")).ToList();
            return sc.Element(Ns.OvalSc + "system_data").Elements().Where(i => ids.Contains((string)i.Attribute("id"))).ToArray();
        }

        /// <summary>
        /// FIRST, SECOND and MISSING are placeholders replaced in the constructor. Each
        /// textfilecontent54 object matches lines of the form name=digits, taking instances 1 and
        /// up. The constant variable lists both files, feeding objects 8 and 9.
        /// </summary>
        private const string Definitions = @"<oval_definitions xmlns='http://oval.mitre.org/XMLSchema/oval-definitions-5'
    xmlns:oval='http://oval.mitre.org/XMLSchema/oval-common-5'
    xmlns:ind='http://oval.mitre.org/XMLSchema/oval-definitions-5#independent'
    xmlns:unix='http://oval.mitre.org/XMLSchema/oval-definitions-5#unix'>
  <generator><oval:schema_version>5.11</oval:schema_version><oval:timestamp>2024-01-01T00:00:00</oval:timestamp></generator>
  <objects>
    <ind:textfilecontent54_object id='oval:t:obj:1' version='1'>
      <ind:filepath>FIRST</ind:filepath>
      <ind:pattern operation='pattern match'>^(\w+)=(\d+)$</ind:pattern>
      <ind:instance datatype='int' operation='greater than or equal'>1</ind:instance>
    </ind:textfilecontent54_object>
    <ind:textfilecontent54_object id='oval:t:obj:2' version='1'>
      <ind:filepath>MISSING</ind:filepath>
      <ind:pattern operation='pattern match'>.*</ind:pattern>
      <ind:instance datatype='int' operation='greater than or equal'>1</ind:instance>
    </ind:textfilecontent54_object>
    <ind:textfilecontent54_object id='oval:t:obj:3' version='1'>
      <set set_operator='UNION'><object_reference>oval:t:obj:1</object_reference><object_reference>oval:t:obj:2</object_reference></set>
    </ind:textfilecontent54_object>
    <ind:textfilecontent54_object id='oval:t:obj:4' version='1'>
      <set set_operator='COMPLEMENT'><object_reference>oval:t:obj:1</object_reference><object_reference>oval:t:obj:2</object_reference></set>
    </ind:textfilecontent54_object>
    <ind:textfilecontent54_object id='oval:t:obj:5' version='1'>
      <set set_operator='COMPLEMENT'><object_reference>oval:t:obj:2</object_reference><object_reference>oval:t:obj:1</object_reference></set>
    </ind:textfilecontent54_object>
    <ind:textfilecontent54_object id='oval:t:obj:6' version='1'>
      <ind:filepath>FIRST</ind:filepath>
      <ind:pattern operation='pattern match'>^(\w+)=(\d+)$</ind:pattern>
      <ind:instance datatype='int' operation='greater than or equal'>1</ind:instance>
      <filter action='exclude'>oval:t:ste:1</filter>
    </ind:textfilecontent54_object>
    <unix:uname_object id='oval:t:obj:7' version='1'/>
    <ind:textfilecontent54_object id='oval:t:obj:8' version='1'>
      <ind:filepath var_ref='oval:t:var:1'/>
      <ind:pattern operation='pattern match'>^(\w+)=(\d+)$</ind:pattern>
      <ind:instance datatype='int' operation='greater than or equal'>1</ind:instance>
    </ind:textfilecontent54_object>
    <ind:variable_object id='oval:t:obj:9' version='1'>
      <ind:var_ref>oval:t:var:1</ind:var_ref>
    </ind:variable_object>
  </objects>
  <states>
    <ind:textfilecontent54_state id='oval:t:ste:1' version='1'>
      <ind:text>a=1</ind:text>
    </ind:textfilecontent54_state>
  </states>
  <variables>
    <constant_variable id='oval:t:var:1' version='1' datatype='string' comment='the two files'>
      <value>FIRST</value>
      <value>SECOND</value>
    </constant_variable>
  </variables>
</oval_definitions>";
    }
}
