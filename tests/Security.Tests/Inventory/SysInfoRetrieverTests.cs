/*
 * Tests the system-inventory retriever against the repository XML and registry keys that the
 * collection fixture prepares. Each RetrieveAll test loads a profile string into an XmlDocument
 * job and passes it to SysInfoRetriever.RetrieveAll. It then reparses the result as an XElement
 * and checks single values, lists and counts through At, XPathValues and Count. Tests that need
 * different repository content wrap their work in the fixture's EditedRepository, so the edited
 * copy lasts only for that using block. Because the collection disables parallel runs, these edits
 * cannot overlap with another test that reads the repository.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Check.R.Crawlers.SystemInfoLib;
using Xunit;

namespace Security.Tests.Inventory
{
    /// <summary>
    /// The inventory jobs (GetMachineUuid, GetNetworkParameters, GetSystemInfo) over the WMI
    /// stand-in and Mono's registry.
    /// </summary>
    [Collection(WmiRepositoryCollection.Name)]
    public class SysInfoRetrieverTests
    {
        /// <summary>
        /// The per-product field list shared by the five update categories and both product lists,
        /// so each of those elements requests the same eight fields.
        /// </summary>
        private const string P = "<Name/><ReleaseType/><Version/><Path/><InstallDate/><Publisher/><IdentifyingNumber/><User/>";
        /// <summary>
        /// The default job: empty leaf elements under inventory_profiles name the fields requested
        /// for each section. It lists no ServerFeatures element, yet the software test still
        /// expects ServerFeatures in the output.
        /// </summary>
        private const string Profile = "<settings><inventory_profiles><Hardware>"
            + "<CPUs><CPU><Name/><Description/><Manufacturer/><MaxClockSpeed/><DeviceId/></CPU></CPUs>"
            + "<MotherBoard><Name/><Manufacturer/></MotherBoard><BIOS><Caption/><Manufacturer/><UUID/></BIOS>"
            + "<MemorySlots><MemorySlot><Bank/><Capacity/><Frequency/><DataWidth/><FormFactor/><DeviceLocator/><Tag/></MemorySlot></MemorySlots>"
            + "<VideoControllers><VideoController><Caption/><VideoProcessor/><RAM/><InstalledDisplayDrivers/><VideoModeDescription/>"
            + "<DriverDate/><DriverVersion/><PNPDeviceID/></VideoController></VideoControllers>"
            + "<NetworkAdapters><Adapter><Name/><Manufacturer/><MAC/><IpAddresses><IpAddress><IP/><Subnet/></IpAddress></IpAddresses>"
            + "<Gateways><Gateway><Ip/><Order/></Gateway></Gateways><DnsServers><DnsServer><Ip/><Order/></DnsServer></DnsServers>"
            + "<DnsHostName/></Adapter></NetworkAdapters>"
            + "<PhysicalDrives><Drive><Model/><Interface/><Manufacturer/><SerialNumber/><Volume/><PNPDeviceID/></Drive></PhysicalDrives>"
            + "<CdRomDrives><CdRomDrive><Caption/><Availability/><MediaType/><PNPDeviceID/></CdRomDrive></CdRomDrives>"
            + "<LogicalDrives><Drive><Name/><Description/><FileSystem/><SerialNumber/></Drive></LogicalDrives>"
            + "<USBDevices><USBDevice><Name/><Type/></USBDevice></USBDevices></Hardware>"
            + "<Software><OS><Name/><ServicePack/><Manufacturer/><Version/><Architecture/><ProductType/><EncryptionLevel/>"
            + "<SystemDirectory/><SystemDrive/><CountryCode/><IEVersion/><Organization/><InstallDate/><PartOfDomain/>"
            + "<DomainWorkGroup/><DomainRole/>"
            + "<Services><Service><DisplayName/><Description/><Path/><StartType/><ServiceType/><State/><Account/></Service></Services>"
            + "<EnvVariables><EnvVariable><Name/><Value/><UserName/><Description/></EnvVariable></EnvVariables>"
            + "<LocalGroups><Group><Name/><Description/><Domain/><SID/><Status/></Group></LocalGroups>"
            + "<LocalUsers><User><Name/><Description/><SID/><Status/><IsPassExpired/><IsPassRequired/><IsAllowedToChangePass/>"
            + "<Disabled/></User></LocalUsers><SharedFolders><SharedFolder><Name/><Caption/><Path/><Type/></SharedFolder></SharedFolders>"
            + "<SecurityUpdates><Update>" + P + "</Update></SecurityUpdates><UpdateRollups><Package>" + P + "</Package></UpdateRollups>"
            + "<Hotfixes><Hotfix>" + P + "</Hotfix></Hotfixes><ServicePacks><ServicePack>" + P + "</ServicePack></ServicePacks>"
            + "<OtherUpdates><Update>" + P + "</Update></OtherUpdates>"
            + "<QuickFixEngineering><Update><Caption/><CSName/><Description/><FixComments/><HotFixID/><InstallDate/><InstalledBy/>"
            + "<InstalledOn/><Name/><ServicePackInEffect/><Status/></Update></QuickFixEngineering></OS>"
            + "<InstalledSoftware><Product>" + P + "</Product></InstalledSoftware>"
            + "<AdditionalComponents><Product>" + P + "</Product></AdditionalComponents></Software></inventory_profiles></settings>";

        /// <summary>
        /// The single fixture instance for the collection. Its constructor has already set the
        /// repository path and the registry keys before any test here runs, so tests use it only
        /// for EditedRepository.
        /// </summary>
        private readonly WmiRepositoryFixture _fixture;

        public SysInfoRetrieverTests(WmiRepositoryFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// The retriever takes an XmlDocument, so the profile is loaded into one first. The
        /// result's OuterXml is reparsed so the assertions can use LINQ to XML and the XPath
        /// extensions. Callers that pass nothing get the full Profile.
        /// </summary>
        private static XElement RetrieveAll(string profile = Profile)
        {
            var job = new XmlDocument();
            job.LoadXml(profile);
            return XElement.Parse(new SysInfoRetriever().RetrieveAll(job).OuterXml);
        }

        /// <summary>
        /// The explicit XElement-to-string conversion returns null when nothing matches. Tests rely
        /// on this with Assert.Null to check that a field is absent rather than empty.
        /// </summary>
        private static string At(XElement root, string xpath)
        {
            return (string)root.XPathSelectElement(xpath);
        }

        /// <summary>
        /// Returns 0 when the path matches nothing, which lets a test check that an element is
        /// missing altogether.
        /// </summary>
        private static int Count(XElement root, string xpath)
        {
            return root.XPathSelectElements(xpath).Count();
        }

        [Fact]
        public void GetMachineUuid_ReturnsTheFirstProductUuid()
        {
            // The same UUID is checked again as BIOS/UUID in the hardware test.
            Assert.Equal("4C4C4544-0042-3510-8052-B7C04F4E3632", SysInfoRetriever.GetMachineUuid());
        }

        [Fact]
        public void GetMachineUuid_AllZeroUuid_ReturnsEmpty()
        {
            // Only the first property named UUID in the copy is changed. Leaving the using block
            // points the setting back at the unedited file.
            using (_fixture.EditedRepository(doc => doc.Descendants("property").First(p => (string)p.Attribute("name") == "UUID")
                .Value = "00000000-0000-0000-0000-000000000000"))
            {
                Assert.Equal("", SysInfoRetriever.GetMachineUuid());
            }
        }

        [Fact]
        public void RetrieveNetworkParameters_ListsIpEnabledAdaptersOnly()
        {
            // Needs no profile. The result carries the host names as DnsName, Fqdn and
            // NetBiosName, plus an Adapters list.
            var doc = XElement.Parse(SysInfoRetriever.RetrieveNetworkParameters().OuterXml);

            Assert.Equal("inv-srv-01", At(doc, "DnsName"));
            Assert.Equal("inv-srv-01.corp.example", At(doc, "Fqdn"));
            Assert.Equal("INV-SRV-01", At(doc, "NetBiosName"));
            // Each adapter is flattened to "IPv4 MAC" so that pairing and order are checked in one
            // assertion. The 00:FF adapter appears here but not among the hardware
            // NetworkAdapters, while 4D:02 appears there but not here, so the two lists are
            // filtered differently.
            var adapters = doc.Element("Adapters").Elements("Adapter")
                .Select(a => (string)a.Element("Ipv4Address") + " " + (string)a.Element("MacAddress")).ToArray();
            Assert.Equal(new[] { "192.168.10.21 00:1A:2B:3C:4D:01", "10.8.0.6 00:FF:10:20:30:40" }, adapters);
        }

        [Fact]
        public void RetrieveAll_Hardware_CarriesRepositoryValues()
        {
            var hw = RetrieveAll().Element("Hardware");

            Assert.Equal(2, Count(hw, "CPUs/CPU"));
            // Element ids follow the form "section / key", for example "CPUs / CPU1" or "Services
            // / Spooler". The @id predicates depend on that exact text, including the spaces
            // around the slash.
            Assert.Equal("2195", At(hw, "CPUs/CPU[@id='CPUs / CPU1']/MaxClockSpeed"));
            Assert.Equal("0XYZ12", At(hw, "MotherBoard/Name"));
            Assert.Equal("2.12.2", At(hw, "BIOS/Caption"));
            Assert.Equal("4C4C4544-0042-3510-8052-B7C04F4E3632", At(hw, "BIOS/UUID"));
            // Sizes carry a " Mb" suffix, as do the video RAM and the drive Volume below. The
            // memory slot id joins three values with " / ".
            Assert.Equal("16384 Mb", At(hw, "MemorySlots/MemorySlot[@id='BANK 0 / DIMM A1 / Physical Memory 0']/Capacity"));
            Assert.Equal(new[] { "DIMM", "SODIMM" }, hw.XPathValues("MemorySlots/MemorySlot/FormFactor"));
            Assert.Equal("16 Mb", At(hw, "VideoControllers/VideoController[1]/RAM"));
            // The expected DriverDate is the UTC moment converted to the local zone and formatted
            // with the invariant culture, so the assertion holds in any time zone. InstallDate
            // further down is compared using the current culture instead.
            Assert.Equal(new DateTime(2022, 6, 10, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString(CultureInfo.InvariantCulture),
                At(hw, "VideoControllers/VideoController[1]/DriverDate"));
            // The second controller has no VideoProcessor element at all, so At returns null.
            Assert.Null(At(hw, "VideoControllers/VideoController[2]/VideoProcessor"));

            // NetConnectionStatus 0 leaves the VPN adapter out; the second has no configured address.
            Assert.Equal(new[] { "1 / 00:1A:2B:3C:4D:01", "2 / 00:1A:2B:3C:4D:02" },
                hw.Element("NetworkAdapters").Elements("Adapter").Select(a => (string)a.Attribute("id")));
            var nic = "NetworkAdapters/Adapter[1]/";
            Assert.Equal("255.255.255.0", At(hw, nic + "IpAddresses/IpAddress[IP='192.168.10.21']/Subnet"));
            // Each gateway is flattened to "Ip Order". The only gateway carries Order 0, while the
            // DNS server below is selected by Order 1.
            Assert.Equal(new[] { "192.168.10.1 0" }, hw.XPathSelectElements(nic + "Gateways/Gateway").Select(g => g.Element("Ip").Value + " " + g.Element("Order").Value));
            Assert.Equal(new[] { "192.168.10.3" }, hw.XPathValues(nic + "DnsServers/DnsServer[Order='1']/Ip"));
            // The second adapter gets no IpAddresses element, not an empty one.
            Assert.Equal(0, Count(hw, "NetworkAdapters/Adapter[2]/IpAddresses"));

            Assert.Equal("457344 Mb", At(hw, "PhysicalDrives/Drive[1]/Volume"));
            Assert.Equal("USB", At(hw, "PhysicalDrives/Drive[2]/Interface"));
            // Availability codes come out as text phrases, in the order the drives are listed.
            Assert.Equal(new[] { "Running full power", "Off line" }, hw.XPathValues("CdRomDrives/CdRomDrive/Availability"));
            Assert.Equal("NTFS", At(hw, "LogicalDrives/Drive[Name='C:']/FileSystem"));
            // The id ends with the instance segment of the USBSTOR key the fixture writes. Name
            // and Type match that key's FriendlyName and Class values.
            Assert.Equal("Example Flash USB Device", At(hw, "USBDevices/USBDevice[@id='USBDevices / 5&12345678&0']/Name"));
            Assert.Equal("DiskDrive", At(hw, "USBDevices/USBDevice/Type"));
            // An Error attribute marks a section that could not be filled, as the
            // ClassWithoutInstances test shows. With the complete repository, none is expected
            // anywhere.
            Assert.DoesNotContain(hw.Descendants(), e => e.Attribute("Error") != null);
        }

        [Fact]
        public void RetrieveAll_Software_CarriesRepositoryAndRegistryValues()
        {
            var sw = RetrieveAll().Element("Software");
            var os = sw.Element("OS");

            Assert.Equal("Microsoft Windows Server 2019 Standard", At(os, "Name"));
            Assert.Equal("0.0", At(os, "ServicePack"));
            // ProductType is rendered as text. The Workstation test shows the value 1 becoming
            // Work_Station.
            Assert.Equal("Server", At(os, "ProductType"));
            Assert.Equal("256", At(os, "EncryptionLevel"));
            // Matches the svcVersion value the fixture writes under the Internet Explorer key.
            Assert.Equal("11.0.17763.0", At(os, "IEVersion"));
            // Unlike DriverDate, the expected text uses the current culture's ToString.
            Assert.Equal(new DateTime(2023, 1, 15, 6, 30, 0, DateTimeKind.Utc).ToLocalTime().ToString(), At(os, "InstallDate"));
            Assert.Equal("True", At(os, "PartOfDomain"));
            Assert.Equal("corp.example", At(os, "DomainWorkGroup"));
            Assert.Equal("Member server", At(os, "DomainRole"));

            // The Account comes from the recorded GetSecurityDescriptor; W32Time's call returns 2.
            Assert.Equal("SYSTEM", At(os, "Services/Service[@id='Services / Spooler']/Account"));
            Assert.Null(At(os, "Services/Service[@id='Services / W32Time']/Account"));
            // Selects by the Name child rather than by id. The expected StartType is text, not a
            // code.
            Assert.Equal("Manual", At(os, "Services/Service[Name='W32Time']/StartType"));
            Assert.Equal(2, Count(os, "EnvVariables/EnvVariable"));
            // LocalAccount=1 leaves the domain group and user out.
            Assert.Equal(new[] { "Administrators", "Users" }, os.XPathValues("LocalGroups/Group/Name"));
            Assert.Equal(new[] { "Administrator", "operator" }, os.XPathValues("LocalUsers/User/Name"));
            // Joins three fields of one user so a single assertion checks them in order: expired
            // True, allowed to change False, disabled True.
            Assert.Equal("True False True", string.Join(" ", new[] { "IsPassExpired", "IsAllowedToChangePass", "Disabled" }
                .Select(f => At(os, "LocalUsers/User[Name='operator']/" + f))));
            Assert.Equal(new[] { "Disk Drive Admin", "Disk Drive" }, os.XPathValues("SharedFolders/SharedFolder/Type"));
            // Here the id is the HotFixID alone, without the "section / key" prefix, and
            // InstalledOn stays in month/day/year text.
            Assert.Equal("8/11/2021", At(os, "QuickFixEngineering/Update[@id='KB5005112']/InstalledOn"));

            // Only these three entries remain in InstalledSoftware once the categorised, child,
            // odd msi and nameless entries are taken out.
            Assert.Equal(new[] { "Example Suite", "Example Tool", "Example User App" }, sw.XPathValues("InstalledSoftware/Product/Name"));
            Assert.Equal("Example Software", At(sw, "InstalledSoftware/Product[Name='Example Suite']/Publisher"));
            // Matches the InstallLocation value the fixture writes for the GUID-named entry.
            Assert.Equal(@"C:\Program Files\Example Suite", At(sw, "InstalledSoftware/Product[Name='Example Suite']/Path"));
            Assert.Equal(new[] { "Web Server (IIS)", "Web Server" }, sw.XPathValues("ServerFeatures/ServerFeature/Name"));
            // Features form a tree through id and parentId attributes. Single also asserts that
            // exactly one feature has id 7.
            Assert.Equal("2", (string)sw.XPathSelectElements("ServerFeatures/ServerFeature[@id='7']").Single().Attribute("parentId"));
        }

        [Fact]
        public void RetrieveAll_WithoutProfile_ReturnsOnlyTheRoot()
        {
            // A job without inventory_profiles.
            var inventory = RetrieveAll("<settings><other/></settings>");

            Assert.Equal("Inventory", inventory.Name.LocalName);
            // The root id is a GUID string.
            Assert.True(Guid.TryParse((string)inventory.Attribute("id"), out _));
            Assert.False(inventory.HasElements);
        }

        [Fact]
        public void RetrieveAll_ClassWithoutInstances_SetsErrorAttribute()
        {
            // Removes every instance of these three classes from the repository copy.
            var emptied = new[] { "Win32_Processor", "Win32_LogicalDisk", "Win32_QuickFixEngineering" };
            using (_fixture.EditedRepository(doc => doc.Descendants("instance")
                .Where(i => emptied.Contains((string)i.Attribute("class"))).Remove()))
            {
                var inventory = RetrieveAll();

                // The codes differ: CPUs gets 2, while LogicalDrives and QuickFixEngineering get
                // 1. BIOS, whose class was left in place, gets no Error.
                Assert.Equal("2", (string)inventory.XPathSelectElements("Hardware/CPUs").Single().Attribute("Error"));
                Assert.Equal("1", (string)inventory.XPathSelectElements("Hardware/LogicalDrives").Single().Attribute("Error"));
                Assert.Equal("1", (string)inventory.XPathSelectElements("Software/OS/QuickFixEngineering").Single().Attribute("Error"));
                Assert.Null(inventory.XPathSelectElements("Hardware/BIOS").Single().Attribute("Error"));
            }
        }

        [Fact]
        public void RetrieveAll_ClassifiesRegistryProducts()
        {
            var sw = RetrieveAll().Element("Software");
            // Joins the matched names with "|" so one string compare checks the whole list and its
            // order.
            string Names(string path) => string.Join("|", sw.XPathValues(path));

            // The categories follow the ReleaseType values the fixture writes. KB5000001 also has
            // ParentKeyName=ExampleTool yet still lands here, whereas ExamplePatch, with the same
            // parent and no ReleaseType, lands nowhere.
            Assert.Equal("Security Update for Example (KB5000001)", Names("OS/SecurityUpdates/Update/Name"));
            Assert.Equal("Update Rollup 1 for Example", Names("OS/UpdateRollups/Package/Name"));
            Assert.Equal("Hotfix for Example (KB5000003)", Names("OS/Hotfixes/Hotfix/Name"));
            Assert.Equal("Example Service Pack 1", Names("OS/ServicePacks/ServicePack/Name"));
            // The KB1234567 entry has only a DisplayName, no ReleaseType and no UninstallString.
            Assert.Equal("Example Update", Names("OS/OtherUpdates/Update/Name"));
            // The ExampleRuntime entry is the one written with SystemComponent=1.
            Assert.Equal("Example Runtime", Names("AdditionalComponents/Product/Name"));
            // The msi ProductName replaces DisplayName; a child entry, an msi entry whose key is not a
            // GUID and one without DisplayName are in no category.
            Assert.Equal("Example Suite|Example Tool|Example User App", Names("InstalledSoftware/Product/Name"));
            Assert.DoesNotContain(sw.Descendants("Name"), n => n.Value == "Example Patch" || n.Value == "Example Odd Msi");
            // Taken from DisplayVersion on the GUID-named Uninstall entry.
            Assert.Equal("4.2.1", At(sw, "InstalledSoftware/Product[Name='Example Suite']/Version"));
            // Mono's registry gives key names in lower case, so the per-user key's SID does not
            // equal the account's SID and the product carries no User here.
            var userApp = sw.XPathSelectElements("InstalledSoftware/Product[Name='Example User App']").Single();
            // The key was written as "UserApp" but the id uses "userapp".
            Assert.Equal("InstalledSoftware / userapp", (string)userApp.Attribute("id"));
            Assert.Null(userApp.Element("User"));
        }

        [Fact]
        public void RetrieveAll_Workstation_HasNoServerFeatures()
        {
            // Changes the first ProductType property to 1.
            using (_fixture.EditedRepository(doc => doc.Descendants("property")
                .First(p => (string)p.Attribute("name") == "ProductType").Value = "1"))
            {
                var sw = RetrieveAll().Element("Software");

                Assert.Equal("Work_Station", At(sw, "OS/ProductType"));
                // No ServerFeatures element appears when the OS is a workstation.
                Assert.Null(sw.Element("ServerFeatures"));
            }
        }
    }

    /// <summary>
    /// XPathValues returns the text of every match in document order, or an empty array when
    /// nothing matches. It is used where a whole list is compared.
    /// </summary>
    internal static class XPathHelpers
    {
        public static string[] XPathValues(this XElement e, string xpath)
        {
            return e.XPathSelectElements(xpath).Select(x => x.Value).ToArray();
        }
    }
}
