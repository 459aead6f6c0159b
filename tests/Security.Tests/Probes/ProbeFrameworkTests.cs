/*
 * Tests ProberProvider lookup by definitions namespace, object name and target, and the Collect
 * behaviour of the independent probes and the Windows file probe. Each test builds a
 * ResolvedObject from EntityType values and runs the matching prober through the Collect helper.
 * Files the probes read are written into a per-instance temporary directory that Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;
using Xunit;

namespace Security.Tests.Probes
{
    public class ProbeFrameworkTests : IDisposable
    {
        /// <summary>
        /// The independent-definitions namespace as a string, because GetProber takes namespace
        /// names.
        /// </summary>
        private static readonly string Ind = Ns.IndDef.NamespaceName;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "probes-" + Guid.NewGuid().ToString("N"));

        public ProbeFrameworkTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Looks up the prober with a null target, then collects with a null first argument and a
        /// fresh Guid; the token is passed through so cancellation can be tested.
        /// </summary>
        private static List<ItemType> Collect(string ns, string objectName, ResolvedObject obj, CancellationToken ct = default(CancellationToken))
        {
            var prober = ProberProvider.GetProber(ns, objectName, null);
            Assert.NotNull(prober);
            return prober.Collect(null, obj, Guid.NewGuid(), ct);
        }

        /// <summary>
        /// Every test object shares one id; only its entities differ.
        /// </summary>
        private static ResolvedObject Object(params EntityType[] entities)
        {
            var obj = new ResolvedObject { Id = "oval:test:obj:1" };
            obj.Entities.AddRange(entities);
            return obj;
        }

        /// <summary>
        /// Equals is the default operation, so only pattern-based entities pass one.
        /// </summary>
        private static EntityType Entity(string name, string value, OperationEnumeration op = OperationEnumeration.Equals)
        {
            return new EntityType { Name = name, Value = value, Operation = op };
        }

        private string TempFile(string name, string text)
        {
            var path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Both textfilecontent and textfilecontent54 objects map to textfilecontent_item. The item
        /// namespace is the sc namespace plus "#" and the same family as the object namespace.
        /// </summary>
        [Theory]
        [InlineData("independent", "family_object", "family_item")]
        [InlineData("independent", "variable_object", "variable_item")]
        [InlineData("independent", "textfilecontent_object", "textfilecontent_item")]
        [InlineData("independent", "textfilecontent54_object", "textfilecontent_item")]
        [InlineData("independent", "xmlfilecontent_object", "xmlfilecontent_item")]
        [InlineData("independent", "environmentvariable_object", "environmentvariable_item")]
        [InlineData("windows", "file_object", "file_item")]
        public void Provider_FindsProbeByNamespaceAndName(string family, string objectName, string itemName)
        {
            var prober = ProberProvider.GetProber(Ns.OvalDef.NamespaceName + "#" + family, objectName, null);
            Assert.NotNull(prober);
            Assert.Equal(itemName, prober.ItemName);
            Assert.Equal(Ns.OvalSc.NamespaceName + "#" + family, prober.ItemNamespace.NamespaceName);
            // The statistics text names each object type that has been looked up.
            Assert.Contains(objectName, ProberProvider.GetStatistics().ToString());
        }

        [Fact]
        public void Provider_FiltersByFamily_AndKnowsNoUnknownObject()
        {
            // With a VimTarget, variable_object still has a prober but family_object does not.
            // family_object also has none under the Windows namespace, and an unknown name gives
            // null.
            var vmware = new VimTarget();
            Assert.NotNull(ProberProvider.GetProber(Ind, "variable_object", vmware));
            Assert.Null(ProberProvider.GetProber(Ind, "family_object", vmware));
            Assert.Null(ProberProvider.GetProber(Ns.WinDef.NamespaceName, "family_object", null));
            Assert.Null(ProberProvider.GetProber(Ind, "nosuch_object", null));
        }

        [Fact]
        public void Collect_TurnsExceptionIntoErrorItem_AndPassesCancellationOn()
        {
            // variable_object without var_ref throws in the probe.
            var item = Assert.Single(Collect(Ind, "variable_object", Object()));
            // A probe exception becomes one Error item named after the item type, with a message
            // that mentions var_ref.
            Assert.Equal(StatusEnumeration.Error, item.Status);
            Assert.Equal("variable_item", item.Name);
            Assert.Contains("var_ref", Assert.Single(item.Messages).Value);

            // A cancelled token is not turned into an error item; OperationCanceledException
            // reaches the caller.
            Assert.Throws<OperationCanceledException>(() => Collect(Ind, "variable_object", Object(), new CancellationToken(true)));
        }

        [Fact]
        public void Family_IsUnixHere()
        {
            // The test run expects the unix family in the independent sc namespace.
            var item = Assert.Single(Collect(Ind, "family_object", Object()));
            Assert.Equal(Ns.IndSc, item.Namespace);
            Assert.Equal("unix", item.Entities.Element("family").Value);
        }

        [Fact]
        public void Variable_GivesTheValuesOfVarRef()
        {
            var obj = Object(Entity("var_ref", "oval:test:var:1"));
            // Values come from the object's VariableValues under the var_ref id, one value entity
            // each, in order.
            obj.VariableValues["oval:test:var:1"] = new List<string> { "a", "b" };
            var item = Assert.Single(Collect(Ind, "variable_object", obj));
            Assert.Equal(new[] { "a", "b" }, item.Entities.Where(e => e.Name == "value").Select(e => e.Value));
        }

        [Fact]
        public void TextFileContent54_GivesOneItemPerMatch()
        {
            // Both lines match, so there are two items; the second ("b=2") gives subexpressions b
            // and 2 and instance 2, counting matches from 1.
            var path = TempFile("a.conf", "a=1\nb=2\n");
            var items = Collect(Ind, "textfilecontent54_object", Object(Entity("filepath", path), Entity("pattern", @"^(\w)=(\d)$", OperationEnumeration.PatternMatch)));
            Assert.Equal(2, items.Count);
            Assert.Equal(new[] { "b", "2" }, items[1].Entities.Where(e => e.Name == "subexpression").Select(e => e.Value));
            Assert.Equal("2", items[1].Entities.Element("instance").Value);

            // A missing file gives one DoesNotExist item instead of an error.
            var missing = Assert.Single(Collect(Ind, "textfilecontent54_object", Object(Entity("filepath", path + ".none"), Entity("pattern", "x"))));
            Assert.Equal(StatusEnumeration.DoesNotExist, missing.Status);
        }

        [Fact]
        public void XmlFileContent_GivesXpathValues()
        {
            var path = TempFile("a.xml", "<a><b x='1'/><b x='2'/></a>");
            // An xpath that selects two attributes gives one item with one value_of per node.
            var item = Assert.Single(Collect(Ind, "xmlfilecontent_object", Object(Entity("filepath", path), Entity("xpath", "/a/b/@x"))));
            Assert.Equal(new[] { "1", "2" }, item.Entities.Where(e => e.Name == "value_of").Select(e => e.Value));

            // A number is written the same under a culture with a decimal comma.
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, 3 div 4 would print as "0,75" with culture formatting; the assertion
            // expects "0.75". The finally block restores the culture for other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                item = Assert.Single(Collect(Ind, "xmlfilecontent_object", Object(Entity("filepath", path), Entity("xpath", "sum(/a/b/@x) div 4"))));
                Assert.Equal("0.75", item.Entities.Element("value_of").Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void EnvironmentVariable_ReadsMachineScope()
        {
            // Mono has no machine-scope variables, so the probe reports does not exist here.
            var item = Assert.Single(Collect(Ind, "environmentvariable_object", Object(Entity("name", "PATH"))));
            // The expected status depends on whether this runtime exposes any machine-scope
            // environment variables.
            Assert.Equal(Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Machine).Count == 0 ? StatusEnumeration.DoesNotExist : StatusEnumeration.Exists,
                item.Status);
        }

        [Fact]
        public void File_GivesPathAndSize()
        {
            var path = TempFile("f.txt", "12345");
            // A Windows file object with a separate directory and file name; the item joins them
            // into filepath and reports the 5-byte size.
            var item = Assert.Single(Collect(Ns.WinDef.NamespaceName, "file_object", Object(Entity("path", _dir), Entity("filename", "f.txt"))));
            Assert.Equal(StatusEnumeration.Exists, item.Status);
            Assert.Equal(path, item.Entities.Element("filepath").Value);
            Assert.Equal("5", item.Entities.Element("size").Value);
        }
    }
}
