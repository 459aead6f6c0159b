using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Scap.Logic.VarProcessor;
using Xunit;

namespace Security.Tests.Inventory
{
    /// <summary>
    /// The System.Management stand-in: which assembly is loaded, WQL over the repository, recorded
    /// methods, StdRegProv over the registry and DMTF dates.
    /// </summary>
    [Collection(WmiRepositoryCollection.Name)]
    public class WmiStandInTests
    {
        private static string[] Names(string wql, string property = "Name", string scope = @"root\cimv2")
        {
            return new ManagementObjectSearcher(scope, wql).Get().Cast<ManagementObject>()
                .Select(o => Convert.ToString(o[property])).ToArray();
        }

        [Fact]
        public void StandIn_ReplacesTheFrameworkAssembly()
        {
            // CodeBase, not Location: the test host may run shadow copies.
            string Folder(Assembly a) => Path.GetDirectoryName(new Uri(a.CodeBase).LocalPath);
            var standIn = typeof(ManagementObject).Assembly;
            Assert.Equal(Folder(typeof(WmiStandInTests).Assembly), Folder(standIn));
            Assert.Empty(standIn.GetName().GetPublicKeyToken() ?? new byte[0]);

            // Scap.Logic was compiled against the framework's signed System.Management; its
            // cim_datetime conversion binds to the stand-in beside the program.
            var getter = (Delegate)typeof(VariableProcessor).GetMethod("GetDateTimeDelegate", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { "cim_datetime" });
            Assert.Same(standIn, getter.Method.DeclaringType.Assembly);
            Assert.Equal(new DateTime(2024, 2, 29, 10, 0, 0, DateTimeKind.Utc).ToLocalTime(), getter.DynamicInvoke("20240229123000.000000+150"));
            Assert.Single(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "System.Management");
        }

        [Fact]
        public void Wql_EvaluatesSelectListAndWhere()
        {
            Assert.Equal(new[] { "Administrator", "operator" }, Names("SELECT Name FROM Win32_UserAccount WHERE LocalAccount=1"));
            Assert.Equal(new[] { "jdoe" }, Names("select name from win32_useraccount where LocalAccount = FALSE"));
            Assert.Equal(new[] { "operator", "jdoe" }, Names("SELECT * FROM Win32_UserAccount WHERE Name <> 'administrator' AND (Status='Degraded' OR Description LIKE 'Domain%')"));
            Assert.Equal(new[] { "operator" }, Names("SELECT Name FROM Win32_UserAccount WHERE Description IS NULL"));
            Assert.Equal(new[] { "CPU0", "CPU1" }, Names("SELECT DeviceID FROM Win32_Processor WHERE MaxClockSpeed >= '2195' AND NOT AddressWidth < 64", "DeviceID"));
            Assert.Equal(new[] { "Reports" }, Names(@"SELECT Name FROM Win32_Share WHERE Path = 'D:\\Shares\\Reports'"));
            Assert.Empty(Names("SELECT Name FROM Win32_NoSuchClass"));

            // A select list keeps only the named properties, with their CIM types.
            var cpu = new ManagementObjectSearcher(new ObjectQuery("SELECT AddressWidth, Name FROM Win32_Processor")).Get().Cast<ManagementObject>().First();
            Assert.Equal(new[] { "AddressWidth UInt16", "Name String" }, cpu.Properties.Select(p => p.Name + " " + p.Type));
            Assert.Equal((ushort)64, cpu["AddressWidth"]);
            Assert.Throws<ManagementException>(() => cpu["Description"]);
        }

        [Fact]
        public void Wql_RejectsWhatWmiRejects()
        {
            Assert.Throws<ManagementException>(() => Names("SELECT FROM Win32_Processor"));
            Assert.Throws<ManagementException>(() => Names("SELECT Name FROM Win32_Processor WHERE Name ="));
            Assert.Throws<ManagementException>(() => Names(@"SELECT Name FROM RSOP_SecuritySettingBoolean", scope: @"root\rsop\computer"));
            Assert.Throws<COMException>(() => Names("SELECT Name FROM Win32_Processor", scope: @"\\remote-host\root\cimv2"));
        }

        [Fact]
        public void Service_GetSecurityDescriptor_AnswersFromTheRecordedResult()
        {
            var spooler = new ManagementObjectSearcher(new SelectQuery("Win32_Service", "Name='Spooler'")).Get().Cast<ManagementObject>().Single();
            var result = spooler.InvokeMethod("GetSecurityDescriptor", null, null);
            var owner = (ManagementBaseObject)((ManagementBaseObject)result["Descriptor"])["Owner"];

            Assert.Equal(0u, result["ReturnValue"]);
            Assert.Equal("SYSTEM", owner["Name"]);
            Assert.Throws<ManagementException>(() => spooler.InvokeMethod("StopService", null, null));
        }

        [Fact]
        public void StdRegProv_ReadsTheRegistry()
        {
            const string path = @"SOFTWARE\\WmiStandInTest";
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WmiStandInTest\Child"))
            using (var parent = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WmiStandInTest", true))
            {
                parent.SetValue("Text", "abc");
                parent.SetValue("Number", 7, RegistryValueKind.DWord);
                parent.SetValue("List", new[] { "a", "b" }, RegistryValueKind.MultiString);
            }
            try
            {
                var provider = new ManagementClass(new ManagementPath("StdRegProv"), null);
                ManagementBaseObject Call(string method, string subKey, string value = null)
                {
                    var args = provider.GetMethodParameters(method);
                    args["sSubKeyName"] = subKey;
                    if (value != null)
                    {
                        args["sValueName"] = value;
                    }
                    return provider.InvokeMethod(method, args, null);
                }

                Assert.Equal(new[] { "child" }, (string[])Call("EnumKey", path)["sNames"]);
                var values = Call("EnumValues", path);
                Assert.Equal(7, ((int[])values["Types"])[Array.IndexOf((string[])values["sNames"], "List")]);
                Assert.Equal("abc", Call("GetStringValue", path, "Text")["sValue"]);
                Assert.Equal(7u, Call("GetDWORDValue", path, "Number")["uValue"]);
                Assert.Equal(new[] { "a", "b" }, (string[])Call("GetMultiStringValue", path, "List")["sValue"]);
                Assert.Equal(0x80041005u, Call("GetStringValue", path, "Number")["ReturnValue"]);
                Assert.Equal(1u, Call("GetStringValue", path, "Missing")["ReturnValue"]);
                Assert.Equal(2u, Call("EnumKey", path + @"\Missing")["ReturnValue"]);
                Assert.Null(Call("EnumKey", path + @"\Child")["sNames"]);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\WmiStandInTest");
            }
        }
    }
}
