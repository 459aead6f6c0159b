/*
 * Tests the probes in the Scap assembly. A definitions file from the Data directory, with {dir}
 * replaced by a temporary directory, is evaluated end to end through DefinitionEvaluator, and the
 * jarfilemanifest and cmdlet items are checked in the resulting system-characteristics document.
 * The Windows API probes are expected to give error items, the process probes no items, and the
 * provider statistics must name every concrete ProberBase type in the assembly. The constructor
 * prepares the files the definitions point at: f.txt and a jar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using Scap.Api;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using Xunit;

namespace Security.Tests.Probes
{
    /// <summary>
    /// The probes of 005 (Scap.dll): jarfilemanifest and cmdlet through DefinitionEvaluator, as the agent
    /// runs them, and the probes that need a Windows API.
    /// </summary>
    public class ScapProbesTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "scap-" + Guid.NewGuid().ToString("N"));

        public ScapProbesTests()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "f.txt"), "12345");
            // A jar is a zip archive; the manifest's Created-By value continues on a line that
            // begins with a space, and the test expects the two lines to be read back as one
            // value.
            using (var zip = new ZipArchive(File.Create(Path.Combine(_dir, "demo-lib-2.17.1.jar")), ZipArchiveMode.Create))
            {
                // UTF8Encoding(false) writes no byte-order mark in front of the manifest text.
                using (var writer = new StreamWriter(zip.CreateEntry("META-INF/MANIFEST.MF").Open(), new UTF8Encoding(false)))
                {
                    writer.Write("Manifest-Version: 1.0\r\nImplementation-Title: demo\r\nImplementation-Version: 2.17.1\r\nCreated-By: a test that wraps\r\n  its line\r\n\r\nName: demo/\r\nSealed: true\r\n");
                }
                // An empty class entry so the archive holds more than the manifest.
                zip.CreateEntry("demo/A.class");
            }
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Evaluate_JarManifestAndCmdlet_GiveRealItemsAndResults()
        {
            var defs = Path.Combine(_dir, "definitions.xml");
            // The fixture's {dir} placeholders are replaced so the definitions point at this
            // test's files.
            File.WriteAllText(defs, File.ReadAllText(DataPath("scap-probes-definitions.xml")).Replace("{dir}", _dir));
            var evaluator = new DefinitionEvaluator(new Ns(_dir));
            // ValidationKind.None skips schema validation of the fixture.
            evaluator.Load(defs, null, ValidationKind.None, null, null);

            // The last: a filename "not equal" to the only jar leaves that jar out.
            Assert.Equal(new[] { ResultEnumeration.True, ResultEnumeration.False, ResultEnumeration.True, ResultEnumeration.False, ResultEnumeration.Unknown, ResultEnumeration.True },
                evaluator.Evaluate().Values.ToArray());
            // All collected items, picked out by local names ending in _item.
            var items = evaluator.GetOvalScDocument(null).SchemaDocument.Descendants().Where(e => e.Name.LocalName.EndsWith("_item")).ToList();

            var jar = items.Single(e => e.Name.LocalName == "jarfilemanifest_item");
            Assert.Equal("2.17.1", Value(jar, "version"));
            // Manifest attribute names come back lower-cased, and the wrapped line is joined with
            // a single space.
            Assert.Equal("a test that wraps its line", jar.Elements().Single(e => e.Name.LocalName == "manifest").Elements()
                .Single(f => (string)f.Attribute("name") == "created-by").Value);

            var cmdlets = items.Where(e => e.Name.LocalName == "cmdlet_item").ToList();
            // The first cmdlet's value record, read into a field name to text map.
            var fields = cmdlets[0].Elements().Single(e => e.Name.LocalName == "value").Elements().ToDictionary(f => (string)f.Attribute("name"), f => f.Value);
            Assert.Equal(new Dictionary<string, string> { { "name", "f.txt" }, { "length", "5" } }, fields);
            Assert.Equal("Microsoft.PowerShell.Management", Value(cmdlets[0], "module_name"));
            // The unknown cmdlet: not collected, with CmdletProber's message.
            Assert.Equal("not collected", (string)cmdlets[1].Attribute("status"));
            Assert.Equal("Module was not found.", cmdlets[1].Elements().Single(e => e.Name.LocalName == "message").Value);
        }

        [Theory]
        [InlineData("lockoutpolicy_object")]
        [InlineData("passwordpolicy_object")]
        public void WindowsApiProbes_GiveAnErrorItem(string objectName)
        {
            var prober = ProberProvider.GetProber(Ns.WinDef.NamespaceName, objectName, null);
            // An object with no entities is enough to get the Error item.
            var item = Assert.Single(prober.Collect(null, new ResolvedObject { Id = "oval:test:obj:1" }, Guid.NewGuid(), default));
            Assert.Equal(StatusEnumeration.Error, item.Status);
            Assert.NotEmpty(item.Messages);
        }

        /// <summary>
        /// Both read each process's command line from its PEB through ntdll, which is missing here. Each
        /// process fails alone (logged and skipped), so no item comes back and nothing is thrown.
        /// </summary>
        [Fact]
        public void ProcessProbes_SkipProcessesTheyCannotRead()
        {
            // The current process id as text, for the pid entity of process58.
            var pid = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            var all = new EntityType { Name = "command_line", Value = ".*", Operation = OperationEnumeration.PatternMatch };
            var process = new ResolvedObject { Id = "oval:test:obj:1", Entities = { all } };
            // process58 also narrows the search to this process by its pid.
            var process58 = new ResolvedObject { Id = "oval:test:obj:2", Entities = { all, new EntityType { Name = "pid", Value = pid, DataType = DatatypeEnumeration.Int } } };
            Assert.Empty(ProberProvider.GetProber(Ns.WinDef.NamespaceName, "process_object", null).Collect(null, process, Guid.NewGuid(), default));
            Assert.Empty(ProberProvider.GetProber(Ns.WinDef.NamespaceName, "process58_object", null).Collect(null, process58, Guid.NewGuid(), default));
        }

        [Fact]
        public void Statistics_ListEveryProbeOf005()
        {
            var statistics = ProberProvider.GetStatistics().ToString();
            // Every concrete ProberBase subclass in the Scap assembly must appear in the
            // statistics text by full name.
            foreach (var type in Assembly.Load("Scap").GetTypes().Where(t => !t.IsAbstract && typeof(ProberBase).IsAssignableFrom(t)))
            {
                Assert.Contains(type.FullName, statistics);
            }
        }

        private static string Value(XElement item, string entity)
        {
            return item.Elements().Single(e => e.Name.LocalName == entity).Value;
        }

        private static string DataPath(string name, [CallerFilePath] string source = null)
        {
            // CallerFilePath supplies the path of the source file when the call is compiled, so
            // the fixture is found in the Data folder next to this folder, whatever the working
            // directory.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "Data", name));
        }
    }
}
