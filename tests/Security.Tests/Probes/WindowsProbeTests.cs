using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Scap.Api;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using Scap.Probes.Collection.Files;
using Security.Tests.Inventory;
using Xunit;

namespace Security.Tests.Probes
{
    /// <summary>
    /// The probes of 008 beyond the independent ones: wmi and wmi57 through the WMI stand-in, and an
    /// OVAL run over every probe, where those that need a Windows API report an error.
    /// </summary>
    [Collection(WmiRepositoryCollection.Name)]
    public class WindowsProbeTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "winprobes-" + Guid.NewGuid().ToString("N"));

        public WindowsProbeTests()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "f.txt"), "12345");
            File.WriteAllText(Path.Combine(_dir, "f.xml"), "<a b='c'/>");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private static ItemType CollectOne(string objectName, string wql)
        {
            var obj = new ResolvedObject { Id = "oval:test:obj:1" };
            obj.Entities.Add(new EntityType { Name = "namespace", Value = @"root\cimv2" });
            obj.Entities.Add(new EntityType { Name = "wql", Value = wql });
            var prober = ProberProvider.GetProber(Ns.WinDef.NamespaceName, objectName, null);
            return Assert.Single(prober.Collect(null, obj, Guid.NewGuid(), CancellationToken.None));
        }

        [Fact]
        public void Wmi_GivesOneResultPerInstance()
        {
            var item = CollectOne("wmi_object", "SELECT Name FROM Win32_UserAccount WHERE LocalAccount = 1");
            Assert.Equal(new[] { "Administrator", "operator" }, item.Entities.Where(e => e.Name == "result").Select(e => e.Value));

            // The probe takes only "SELECT field FROM ...".
            Assert.Equal(StatusEnumeration.Error, CollectOne("wmi_object", "SELECT * FROM Win32_UserAccount").Status);
        }

        [Fact]
        public void Wmi57_GivesOneRecordPerInstance()
        {
            var item = CollectOne("wmi57_object", "SELECT Name, SID FROM Win32_UserAccount WHERE Name = 'jdoe'");
            var record = Assert.Single(item.Entities, e => e.Name == "result");
            Assert.Equal(new[] { "name=jdoe", "sid=S-1-5-21-3623811015-3361044348-30300820-1105" }, record.Fields.Select(f => f.Name + "=" + f.Value));
        }

        [Fact]
        public void AllProbes_OvalRun_GivesResults_AndErrorsWhereAWindowsApiIsNeeded()
        {
            var defs = Path.Combine(_dir, "definitions.xml");
            File.WriteAllText(defs, File.ReadAllText(DataPath("windows-probes-definitions.xml")).Replace("{dir}", _dir));
            var evaluator = new DefinitionEvaluator(new Ns(_dir));
            evaluator.Load(defs, null, ValidationKind.None, null);

            // file, wmi, wmi57 true then false; family ... xmlfilecontent true; environmentvariable and
            // environmentvariable58 find nothing on Mono (no machine scope; a process environment
            // is read through ntdll, and the probe skips processes it cannot read); the other 17
            // probes need a Windows API and end in error.
            var results = evaluator.Evaluate().Values.Select(r => r.ToString()[0]);
            Assert.Equal("TFTFTFTTTTTFF" + new string('E', 17), string.Concat(results));

            var objects = evaluator.GetOvalScDocument(null).SchemaDocument.Descendants(Ns.OvalSc + "object").ToList();
            Assert.Equal(27, objects.Count);
            foreach (var obj in objects.Skip(10))
            {
                Assert.Equal("error", (string)obj.Attribute("flag"));
                Assert.False(string.IsNullOrEmpty((string)obj.Element(Ns.OvalSc + "message")), (string)obj.Attribute("id"));
            }
        }

        [Fact]
        public void Registry_ListsEveryProbeClassOf008()
        {
            var classes = typeof(FileProber).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(ProberBase).IsAssignableFrom(t))
                .Select(t => t.FullName).ToList();
            var listed = ProberProvider.GetStatistics().ToString();
            Assert.Equal(29, classes.Count);
            Assert.All(classes, c => Assert.Contains("(" + c + ";", listed));
        }

        private static string DataPath(string name, [CallerFilePath] string source = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "Data", name));
        }
    }
}
