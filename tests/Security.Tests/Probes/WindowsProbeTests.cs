using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Scap.Api;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using Scap.Probes.Collection.Files;
using Scap.Probes.Collection.Port;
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

        /// <summary>
        /// The rows come from iphlpapi, which is missing here, so they are handed to the item builder.
        /// </summary>
        [Fact]
        public void Port_AnAddressWithoutTheRequestedPort_DoesNotHideLaterAddresses()
        {
            var obj = new ResolvedObject { Id = "oval:test:obj:1" };
            obj.Entities.Add(new EntityType { Name = "local_address", Value = @"^10\.0\.0\.", Operation = OperationEnumeration.PatternMatch });
            obj.Entities.Add(new EntityType { Name = "local_port", Value = "443", DataType = DatatypeEnumeration.Int });
            var rows = new List<PortInfo>
            {
                new PortInfo(4, "10.0.0.1", 80, "", 0, ProtocolType.TCPv4),
                new PortInfo(5, "10.0.0.2", 443, "", 0, ProtocolType.TCPv4)
            };
            var createItems = typeof(PortProber).GetMethod("CreateItems", BindingFlags.NonPublic | BindingFlags.Instance);
            var items = (List<ItemType>)createItems.Invoke(new PortProber(), new object[] { obj, rows, SimpleProtocolType.TCP });

            Assert.Equal(new[] { StatusEnumeration.DoesNotExist, StatusEnumeration.Exists }, items.Select(i => i.Status).ToArray());
            Assert.Equal("10.0.0.2", items[1].Entities.Single(e => e.Name == "local_address").Value);
        }

        /// <summary>
        /// The owner-module rows as Windows lays them out: 16 inline ULONGLONGs of module information,
        /// and in the UDP rows an int of flags after the timestamp.
        /// </summary>
        [Fact]
        public void Port_OwnerModuleRows_HaveTheNativeLayout()
        {
            Assert.Equal(160, Marshal.SizeOf(typeof(MIB_TCPROW_OWNER_MODULE)));
            Assert.Equal(160, Marshal.SizeOf(typeof(MIB_UDPROW_OWNER_MODULE)));
            Assert.Equal(192, Marshal.SizeOf(typeof(MIB_TCP6ROW_OWNER_MODULE)));
            Assert.Equal(176, Marshal.SizeOf(typeof(MIB_UDP6ROW_OWNER_MODULE)));
            Assert.Equal(32, (int)Marshal.OffsetOf(typeof(MIB_UDPROW_OWNER_MODULE), "OwningModuleInfo"));
            Assert.Equal(48, (int)Marshal.OffsetOf(typeof(MIB_UDP6ROW_OWNER_MODULE), "OwningModuleInfo"));
            Assert.Equal(8 + 192, Marshal.SizeOf(typeof(MIB_TCP6TABLE_OWNER_MODULE)));
        }

        private static string DataPath(string name, [CallerFilePath] string source = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "Data", name));
        }
    }
}
