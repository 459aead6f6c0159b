/*
 * Builds an XML inventory of a Windows machine, either local or reached through a ManagementScope,
 * from WMI classes and from registry reads made through the StdRegProv WMI class. RetrieveAll
 * copies an inventory_profiles element out of the job document into _profiles. Which child nodes
 * that tree contains decides which sections run, and each Add* method checks _profiles again to
 * decide which fields it writes. The LocalUsers and InstalledSoftware caches are cleared at the
 * start of each run and filled lazily. AddUsers, AddProductParams and
 * GetProductsFromRegistryBranch share them, so the order of calls in RetrieveAll affects what they
 * hold. Most failures are logged through NLog and swallowed per field, so a failure usually drops
 * only that element. An Error attribute on a section element records an empty result or a failure.
 * GetMachineUuid and RetrieveNetworkParameters are static and do not depend on a profile.
 */
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using static ROOT.CIMV2.Win32.BIOS;
using static ROOT.CIMV2.Win32.CDROMDrive;
using static ROOT.CIMV2.Win32.ComputerSystem;
using static ROOT.CIMV2.Win32.PhysicalMemory;
using static ROOT.CIMV2.Win32.SoundDevice;
using CDROMDrive = ROOT.CIMV2.Win32.CDROMDrive;
using PhysicalMemory = ROOT.CIMV2.Win32.PhysicalMemory;

namespace Check.R.Crawlers.SystemInfoLib
{
    /// <summary>
    /// An instance keeps per-run state in _profiles and in the two cache properties. Overlapping
    /// RetrieveAll calls on one instance would therefore share and overwrite that state.
    /// </summary>
    public class SysInfoRetriever
    {
        /// <summary>
        /// Progress payload for GettingSysInfoHandler. Every call in this class passes the section
        /// name (the same name as its output element, for example MemorySlots or a product
        /// category) and a Percent of 0.
        /// </summary>
        public class SysInfoEventArgs : EventArgs
        {
            public SysInfoEventArgs(string paramName, int percent)
            {
                ParamName = paramName;
                Percent = percent;
            }
            public string ParamName { get; private set; }
            public int Percent { get; private set; }
        }

        /// <summary>
        /// Raised once at the start of each Add* section, before that section queries WMI or the
        /// registry. Nothing is raised when a section finishes.
        /// </summary>
        public event EventHandler<SysInfoEventArgs> GettingSysInfoHandler;

        /// <summary>
        /// Handlers run synchronously on the thread that runs RetrieveAll, so a slow subscriber
        /// delays the inventory.
        /// </summary>
        private void OnGettingSysInfo(SysInfoEventArgs e)
        {
            // The delegate is copied into a local so an unsubscribe on another thread between the
            // null check and the call cannot leave a null delegate to invoke.
            EventHandler<SysInfoEventArgs> handler = GettingSysInfoHandler;
            if (handler != null)
            {
                // The sender is null rather than this retriever, so subscribers cannot reach the
                // instance through the sender argument.
                handler(null, e);
            }
        }

        /// <summary>
        /// Static, so the static helpers GetData, GetRegValue, GetOsType and GetMachineUuid can log
        /// through the same logger as the instance methods.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// WMI class name used to build a ManagementClass for registry access in AddUsbDevices,
        /// GetActiveUsbNames and GetRegValue. The hive is never passed, so each call uses the
        /// provider's default hive, HKEY_LOCAL_MACHINE.
        /// </summary>
        private const string STD_REG_PROV = "StdRegProv";

        /// <summary>
        /// Share type codes compared against Win32_Share.Type in GetShareTypeString.
        /// </summary>
        private const uint STYPE_DISKTREE = 0;
        private const uint STYPE_PRINTQ = 1;
        private const uint STYPE_DEVICE = 2;
        private const uint STYPE_IPC = 3;
        /// <summary>
        /// The four temporary codes are the base codes with the high bit 0x80000000 set. For
        /// example, 0x80000001 is the print queue code 1 plus that bit.
        /// </summary>
        private const uint STYPE_DISKTREE_TEMPORARY = 0x80000000;
        private const uint STYPE_PRINTQ_TEMPORARY = 0x80000001;
        private const uint STYPE_DEVICE_TEMPORARY = 0x80000002;
        private const uint STYPE_IPC_TEMPORARY = 0x80000003;

        // See: https://docs.microsoft.com/en-us/windows/desktop/CIMWin32Prov/class-formats
        private static readonly Dictionary<PhysicalMemory.FormFactorValues, string> FormFactorNames = new Dictionary<PhysicalMemory.FormFactorValues, string>()
        {
            { PhysicalMemory.FormFactorValues.BGA, "BGA" },
            { PhysicalMemory.FormFactorValues.DIMM, "DIMM" },
            { PhysicalMemory.FormFactorValues.DIP, "DIP" },
            { PhysicalMemory.FormFactorValues.FB_DIMM, "FB_DIMM" },
            { PhysicalMemory.FormFactorValues.FPBGA, "FPBGA" },
            { PhysicalMemory.FormFactorValues.LCC, "LCC" },
            { PhysicalMemory.FormFactorValues.LGA, "LGA" },
            { PhysicalMemory.FormFactorValues.NULL_ENUM_VALUE, "" },
            { PhysicalMemory.FormFactorValues.Other0, "Other" },
            { PhysicalMemory.FormFactorValues.PGA, "PGA" },
            { PhysicalMemory.FormFactorValues.PLCC, "PLCC" },
            { PhysicalMemory.FormFactorValues.Proprietary, "Proprietary" },
            { PhysicalMemory.FormFactorValues.QFP, "QFP" },
            { PhysicalMemory.FormFactorValues.RIMM, "RIMM" },
            { PhysicalMemory.FormFactorValues.SIMM, "SIMM" },
            { PhysicalMemory.FormFactorValues.SIP, "SIP" },
            { PhysicalMemory.FormFactorValues.SMD, "SMD" },
            { PhysicalMemory.FormFactorValues.SODIMM, "SODIMM" },
            { PhysicalMemory.FormFactorValues.SOIC, "SOIC" },
            { PhysicalMemory.FormFactorValues.SOJ, "SOJ" },
            { PhysicalMemory.FormFactorValues.SRIMM, "SRIMM" },
            { PhysicalMemory.FormFactorValues.SSMP, "SSMP" },
            { PhysicalMemory.FormFactorValues.TQFP, "TQFP" },
            { PhysicalMemory.FormFactorValues.TSOP, "TSOP" },
            { PhysicalMemory.FormFactorValues.Unknown0, "Unknown" },
            { PhysicalMemory.FormFactorValues.ZIP, "ZIP" }
        };

        /// <summary>
        /// Used through the indexer in AddCdRomDrives. A value that is not listed throws
        /// KeyNotFoundException; the per-field catch there skips only the Availability element.
        /// NULL_ENUM_VALUE maps to an empty string, and AddElement writes nothing for an empty
        /// string.
        /// </summary>
        private static readonly Dictionary<CDROMDrive.AvailabilityValues, string> AvailabilityNames = new Dictionary<CDROMDrive.AvailabilityValues, string>()
        {
            { CDROMDrive.AvailabilityValues.NULL_ENUM_VALUE, "" },
            { CDROMDrive.AvailabilityValues.Not_Applicable, "Not applicable" },
            { CDROMDrive.AvailabilityValues.Not_Configured, "Not configured" },
            { CDROMDrive.AvailabilityValues.Not_Installed, "Not installed" },
            { CDROMDrive.AvailabilityValues.Not_Ready, "Not ready" },
            { CDROMDrive.AvailabilityValues.Off_Duty, "Off duty" },
            { CDROMDrive.AvailabilityValues.Off_Line, "Off line" },
            { CDROMDrive.AvailabilityValues.Other0, "Other" },
            { CDROMDrive.AvailabilityValues.Paused, "Paused" },
            { CDROMDrive.AvailabilityValues.Power_Cycle, "Power cycle" },
            { CDROMDrive.AvailabilityValues.Power_Off, "Power off" },
            { CDROMDrive.AvailabilityValues.Power_Save_Low_Power_Mode, "Power save low power mode" },
            { CDROMDrive.AvailabilityValues.Power_Save_Standby, "Power save standby" },
            { CDROMDrive.AvailabilityValues.Power_Save_Unknown, "Power save unknown" },
            { CDROMDrive.AvailabilityValues.Power_Save_Warning, "Power save warning" },
            { CDROMDrive.AvailabilityValues.Quiesced, "Quiesced" },
            { CDROMDrive.AvailabilityValues.Running_Full_Power, "Running full power" },
            { CDROMDrive.AvailabilityValues.Unknown0, "Unknown" },
            { CDROMDrive.AvailabilityValues.Warning, "Warning" },
            { CDROMDrive.AvailabilityValues.Degraded, "Degraded" },
            { CDROMDrive.AvailabilityValues.In_Test, "In test" },
            { CDROMDrive.AvailabilityValues.Install_Error, "Install error" }
        };

        /// <summary>
        /// Same rules as AvailabilityNames: unlisted roles throw, and NULL_ENUM_VALUE writes
        /// nothing.
        /// </summary>
        private static readonly Dictionary<DomainRoleValues, string> DomainRoles = new Dictionary<DomainRoleValues, string>()
        {
            { DomainRoleValues.NULL_ENUM_VALUE, "" },
            { DomainRoleValues.Primary_Domain_Controller, "Primary domain controller" },
            { DomainRoleValues.Standalone_Server, "Standalone server" },
            { DomainRoleValues.Standalone_Workstation, "Standalone workstation" },
            { DomainRoleValues.Backup_Domain_Controller, "Backup domain controller" },
            { DomainRoleValues.Member_Server, "Member server" },
            { DomainRoleValues.Member_Workstation, "Member workstation" }
        };

        /// <summary>
        /// Profile tree copied from the job in RetrieveAll. It stays null until a run finds
        /// inventory_profiles. The Add* methods chain indexers on it without null checks: a missing
        /// node gives a null, and the next indexer throws NullReferenceException, which the
        /// surrounding catch handles.
        /// </summary>
        private XmlElement _profiles;
        /// <summary>
        /// Cache of Win32_UserAccount wrappers. AddUsers fills it with the LocalAccount=1 filter.
        /// GetProductsFromRegistryBranch fills it without a filter, but only if it is still null.
        /// Whichever runs first in a run decides which accounts it holds.
        /// </summary>
        private List<ROOT.CIMV2.Win32.UserAccount> LocalUsers { get; set; }
        /// <summary>
        /// Map from the seven category names to product lists. It is built once per run by the
        /// first AddProductParams call, and every later category reads from it instead of walking
        /// the registry again.
        /// </summary>
        private Dictionary<string, List<IProduct>> InstalledSoftware { get; set; }

        /// <summary>
        /// Runs a full inventory: it reads the profile, then calls the hardware and software
        /// section builders in a fixed order and appends their output under a new Inventory root.
        /// The order of elements in the output follows this code, not the order of nodes in the
        /// profile.
        /// </summary>
        public XmlDocument RetrieveAll(XmlDocument xJob, ManagementScope scope = null)
        {
            // Connect is called outside any try, so a failure to connect to a remote scope reaches
            // the caller as an exception. A null scope means every query runs against the local
            // machine.
            if (scope != null)
            {
                scope.Connect();
            }

            // Clearing both caches makes each run read fresh data instead of reusing results from
            // an earlier call on the same instance.
            InstalledSoftware = null;
            LocalUsers = null;
            var xmlDoc = new XmlDocument();
            var root = xmlDoc.CreateElement("Inventory");
            // A new GUID is generated per call, so two inventories of the same machine always have
            // different ids.
            root.SetAttribute("id", Guid.NewGuid().ToString());
            xmlDoc.AppendChild(root);

            // The XmlDocument indexer returns only the document element, and only when it has this
            // name. The job's root element must therefore be named settings, or no profile is
            // found.
            var settings = xJob["settings"];

            Logger.Info("Getting profiles...");
            _profiles = null;
            if (settings != null && settings["inventory_profiles"] != null)
            {
                // Loading OuterXml into a separate document detaches the profile from xJob. Later
                // changes to the job document do not affect this run.
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(settings["inventory_profiles"].OuterXml);
                _profiles = xmlDocument["inventory_profiles"];
            }
            // Without a profile the result is just the empty Inventory root carrying its id
            // attribute.
            if (_profiles == null)
                return xmlDoc;

            Logger.Info("Gathering system info started.");

            // Each hardware section runs only if its node exists under Hardware. What that node
            // contains then selects the fields, inside the section method.
            var hardware = _profiles["Hardware"];
            if (hardware != null)
            {
                XmlElement hardwareEl = xmlDoc.CreateElement("Hardware");
                root.AppendChild(hardwareEl);

                // Only the node's presence is checked here. AddCpuParams later reads
                // _profiles["Hardware"]["CPUs"]["CPU"] to pick the fields.
                if (hardware["CPUs"] != null)
                    AddCpuParams(xmlDoc, hardwareEl, scope);
                if (hardware["MotherBoard"] != null)
                    AddMotherBoard(xmlDoc, hardwareEl, scope);
                if (hardware["BIOS"] != null)
                    AddBiosInfo(xmlDoc, hardwareEl, scope);
                if (hardware["MemorySlots"] != null)
                    AddPhysicalMemory(xmlDoc, hardwareEl, scope);
                if (hardware["VideoControllers"] != null)
                    AddVideoControllers(xmlDoc, hardwareEl, scope);
                if (hardware["NetworkAdapters"] != null)
                    AddNetworkAdapters(xmlDoc, hardwareEl, scope);
                if (hardware["PhysicalDrives"] != null)
                    AddPhysicalDrives(xmlDoc, hardwareEl, scope);
                if (hardware["CdRomDrives"] != null)
                    AddCdRomDrives(xmlDoc, hardwareEl, scope);
                if (hardware["LogicalDrives"] != null)
                    AddLogicalDrives(xmlDoc, hardwareEl, scope);
                if (hardware["USBDevices"] != null)
                    AddUsbDevices(xmlDoc, hardwareEl, scope);
            }

            // Software sections run after all hardware sections. An absent Software node skips all
            // of them, including the server feature check.
            var software = _profiles["Software"];
            if (software != null)
            {
                XmlElement programs = xmlDoc.CreateElement("Software");
                root.AppendChild(programs);

                // AddOsParams always runs when OS is present and writes directly into the OS
                // element. The optional subsections below are then appended after those fields.
                if (software["OS"] != null)
                {
                    XmlElement programsOs = xmlDoc.CreateElement("OS");
                    programs.AppendChild(programsOs);

                    AddOsParams(xmlDoc, programsOs, scope);

                    // These subsections follow the output order Services, EnvVariables,
                    // LocalGroups, LocalUsers, SharedFolders, then the registry-product categories
                    // and QuickFixEngineering.
                    if (software["OS"]["Services"] != null)
                        AddServiceParams(xmlDoc, programsOs, scope);
                    if (software["OS"]["EnvVariables"] != null)
                        AddVars(xmlDoc, programsOs, scope);
                    if (software["OS"]["LocalGroups"] != null)
                        AddGroups(xmlDoc, programsOs, scope);
                    // AddUsers runs before any AddProductParams call. When it runs, the LocalUsers
                    // cache holds local accounts only by the time the registry products look up
                    // user names.
                    if (software["OS"]["LocalUsers"] != null)
                        AddUsers(xmlDoc, programsOs, scope);
                    if (software["OS"]["SharedFolders"] != null)
                        AddShares(xmlDoc, programsOs, scope);
                    // The first AddProductParams call of the run builds InstalledSoftware from the
                    // registry. Each later category call, including the two under Software below,
                    // reuses that map.
                    if (software["OS"]["SecurityUpdates"] != null)
                    {
                        // The profile child passed as the last argument supplies both the element
                        // name for each product and the list of fields it writes.
                        AddProductParams(xmlDoc, programsOs, "SecurityUpdates"
                            , software["OS"]["SecurityUpdates"]["Update"], scope);
                    }
                    if (software["OS"]["UpdateRollups"] != null)
                    {
                        AddProductParams(xmlDoc, programsOs, "UpdateRollups"
                            , software["OS"]["UpdateRollups"]["Package"], scope);
                    }
                    if (software["OS"]["Hotfixes"] != null)
                    {
                        AddProductParams(xmlDoc, programsOs, "Hotfixes"
                            , software["OS"]["Hotfixes"]["Hotfix"], scope);
                    }
                    if (software["OS"]["ServicePacks"] != null)
                    {
                        AddProductParams(xmlDoc, programsOs, "ServicePacks"
                            , software["OS"]["ServicePacks"]["ServicePack"], scope);
                    }
                    if (software["OS"]["OtherUpdates"] != null)
                    {
                        AddProductParams(xmlDoc, programsOs, "OtherUpdates"
                            , software["OS"]["OtherUpdates"]["Update"], scope);
                    }
                    if (software["OS"]["QuickFixEngineering"] != null)
                        AddQfe(xmlDoc, programsOs, scope);
                }

                // InstalledSoftware and AdditionalComponents are appended under the Software
                // element itself, not under OS.
                if (software["InstalledSoftware"] != null)
                {
                    AddProductParams(xmlDoc, programs, "InstalledSoftware"
                        , software["InstalledSoftware"]["Product"], scope);
                }
                if (software["AdditionalComponents"] != null)
                {
                    AddProductParams(xmlDoc, programs, "AdditionalComponents"
                        , software["AdditionalComponents"]["Product"], scope);
                }

                // This runs whenever a Software node exists; the profile is not consulted.
                // GetOsType returns an empty string on failure, so a failed OS query skips server
                // features.
                if (GetOsType(scope) == "Server")
                {
                    AddServerFeaturesParams(xmlDoc, programs, scope);
                }
            }

            return xmlDoc;
        }

        /// <summary>
        /// Returns the system UUID from the first Win32_ComputerSystemProduct instance, or an empty
        /// string. An empty string means no usable UUID or an error; only the log tells the two
        /// apart.
        /// </summary>
        public static string GetMachineUuid(ManagementScope scope = null)
        {
            try
            {
                // GetData returns an empty list rather than throwing, so with no instances First()
                // throws InvalidOperationException. The catch below turns that into an empty
                // result.
                var uuid = GetData<ComputerSystemProduct>(scope).First().Uuid;

                // Placeholder UUIDs are rejected. "00000000-0000-0000-0000-000000000000" matches
                // ^[0-]+$, and an all-F value matches the second pattern in either case because of
                // IgnoreCase.
                var allOfZero = new Regex("^[0-]+$", RegexOptions.IgnoreCase);
                var fPattern = new Regex("^[F-]+$", RegexOptions.IgnoreCase);
                if (!string.IsNullOrEmpty(uuid) && !allOfZero.Match(uuid).Success && !fPattern.Match(uuid).Success)
                {
                    return uuid;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "GetBiosUuid error.");
                return string.Empty;
            }

            Logger.Info("No valid UUID found.");
            return string.Empty;
        }

        /// <summary>
        /// Builds a small NetworkParameters document holding the host names and the IP-enabled
        /// adapters. The computer system part and the adapter part sit in separate try blocks, so a
        /// failure in one still leaves the other's output.
        /// </summary>
        public static XmlDocument RetrieveNetworkParameters(ManagementScope scope = null)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("NetworkParameters");
            doc.AppendChild(root);

            try
            {
                // FirstOrDefault gives null when the query returns nothing, and then no name
                // elements are written.
                var computerSystem = GetData<ROOT.CIMV2.Win32.ComputerSystem>(scope).FirstOrDefault();
                if (computerSystem != null)
                {
                    AddElement("DnsName", computerSystem.DNSHostName, doc, root);
                    // With PartOfDomain true, a DNSHostName H and a Domain D give "H.D". Otherwise
                    // Domain holds a workgroup name, and Fqdn is just H.
                    AddElement("Fqdn", computerSystem.PartOfDomain
                        ? $"{computerSystem.DNSHostName}.{computerSystem.Domain}"
                        : computerSystem.DNSHostName, doc, root);
                    AddElement("NetBiosName", computerSystem.Name, doc, root);
                }
            }
            catch (Exception e)
            {
                // Without a scope, the log names localhost as the target.
                Logger.Warn(e, $"Unable to get \"ComputerSystem\" class of \"{scope?.Path.Server ?? "localhost"}\".");
            }

            // Adapters is appended even if the query fails or finds nothing, so callers always
            // find this element.
            var adaptersEl = doc.CreateElement("Adapters");
            root.AppendChild(adaptersEl);

            try
            {
                var networkAdapterConfigurations = GetData<ROOT.CIMV2.Win32.NetworkAdapterConfiguration>(scope);
                foreach (var networkAdapterConfig in networkAdapterConfigurations)
                {
                    // Configurations that are not IP-enabled get no Adapter element at all.
                    if (networkAdapterConfig.IPEnabled)
                    {
                        var adapterEl = doc.CreateElement("Adapter");
                        adaptersEl.AppendChild(adapterEl);

                        // Takes the first entry that looks like a dotted IPv4 address: four
                        // numbers from 0 to 255, each followed by a dot or the end of the string.
                        // IPv6 entries in the same array do not match.
                        var ipv4Address = networkAdapterConfig.IPAddress.FirstOrDefault(
                            x => Regex.IsMatch(x, @"\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.|$)){4}\b"));

                        // An adapter with no IPv4 entry still gets an Adapter element holding only
                        // its MacAddress.
                        if (ipv4Address != null)
                            AddElement("Ipv4Address", ipv4Address, doc, adapterEl);

                        AddElement("MacAddress", networkAdapterConfig.MACAddress, doc, adapterEl);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, $"Unable to get \"NetworkAdapterConfiguration\" class of \"{scope?.Path.Server ?? "localhost"}\".");
            }

            return doc;
        }

        /// <summary>
        /// Returns the enum name of ProductType for the first Win32 operating system instance.
        /// RetrieveAll compares it to "Server". An empty list makes [0] throw, and the result is
        /// then the empty string.
        /// </summary>
        private static string GetOsType(ManagementScope scope = null)
        {
            string retVal = string.Empty;
            try
            {
                retVal = GetData<ROOT.CIMV2.Win32.OperatingSystem0>(scope)[0].ProductType.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "An error occured while getting the OS type.");
            }

            return retVal;
        }

        /// <summary>
        /// Generic WMI query helper. It reads the WMI class name from T's private static
        /// CreatedClassName field, runs SELECT on that class with an optional WQL condition, and
        /// wraps each result with T's constructor that takes a ManagementObject. It never throws.
        /// On failure it logs and returns whatever it collected, which may be an empty list or a
        /// partial one.
        /// </summary>
        private static List<T> GetData<T>(ManagementScope scope = null, string condition = null)
        {
            var retVal = new List<T>();
            var type = typeof(T);

            try
            {
                // Get the WMI classname from the hard-coded declaration
                var classNameField = type.GetField("CreatedClassName", BindingFlags.Static | BindingFlags.NonPublic);
                // A type without this field gives an empty list, which callers read as no
                // instances.
                if (classNameField == null)
                {
                    Logger.Error($"WMI query building: unable to get field \"CreatedClassName\" from type \"{type}\"");
                    return retVal;
                }

                string className;
                try
                {
                    className = classNameField.GetValue(null).ToString();
                }
                catch (Exception eNameGet)
                {
                    Logger.Error(eNameGet, $"WMI query building: failed to get WMI class name for type \"{type}\"");
                    return retVal;
                }

                // A condition such as "LocalAccount=1" becomes the WHERE clause, giving SELECT *
                // FROM <class> WHERE LocalAccount=1.
                var wmiQuery = string.IsNullOrEmpty(condition) ? new SelectQuery(className) : new SelectQuery(className, condition);
                // Without a scope the searcher uses the default local namespace. The using
                // declaration disposes it when the outer try block ends.
                using var searcher = scope != null ? new ManagementObjectSearcher(scope, wmiQuery) : new ManagementObjectSearcher(wmiQuery);

                try
                {
                    // Results are fetched here, so remote access or query errors surface in this
                    // block and are logged together with the query text.
                    using var results = searcher.Get();
                    foreach (ManagementObject managementObject in results)
                    {
                        // T must have a public constructor taking a single ManagementObject. If
                        // construction fails partway through, the items added so far are still
                        // returned.
                        retVal.Add((T)Activator.CreateInstance(type, managementObject));
                    }
                }
                catch (Exception eQuery)
                {
                    Logger.Error(eQuery, $"An error occured while processing results of a WMI query: \"{wmiQuery.QueryString}\"");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, $"An error occurred while getting data for a type \"{type}\"");
            }

            return retVal;
        }

        /// <summary>
        /// Joins each Win32_NetworkAdapter with its Win32_NetworkAdapterConfiguration through the
        /// Caption they share. Adapters with a connection status other than 0 are written with
        /// name, MAC, addresses, gateways, DNS servers and host name, as the profile selects.
        /// </summary>
        private void AddNetworkAdapters(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding NetworkAdapters...");
            OnGettingSysInfo(new SysInfoEventArgs("NetworkAdapters", 0));
            var netEl = doc.CreateElement("NetworkAdapters");
            try
            {
                var adapters = GetData<ROOT.CIMV2.Win32.NetworkAdapter>(scope);
                // The section element is appended after the adapter query. From here on it is
                // present even if a later step throws.
                rootEl.AppendChild(netEl);

                // Collect data about adapters to dictionary
                var adapterConfigurations = new Dictionary<string, ROOT.CIMV2.Win32.NetworkAdapterConfiguration>();
                foreach (var configuration in GetData<ROOT.CIMV2.Win32.NetworkAdapterConfiguration>(scope))
                {
                    // Dictionary.Add throws on a repeated Caption. That exception ends the whole
                    // section at the outer catch, before any adapter is written.
                    adapterConfigurations.Add(configuration.Caption, configuration);
                }

                foreach (var adapter in adapters)
                {
                    // An adapter whose Caption has no configuration throws KeyNotFoundException
                    // here. That also ends the section at the outer catch.
                    var configuration = adapterConfigurations[adapter.Caption];

                    // Adapters whose NetConnectionStatus is 0 are left out.
                    if (adapter.NetConnectionStatus != 0)
                    {
                        // The id joins the device id and the MAC, so device id 7 gives "7 / "
                        // followed by the MAC. Nested ids for addresses, gateways and DNS servers
                        // start with this value.
                        var id = adapter.DeviceID + " / " + adapter.MACAddress;
                        XmlElement netInfoEl = doc.CreateElement("Adapter");
                        netInfoEl.SetAttribute("id", id);
                        netInfoEl.SetAttribute("title", adapter.Name);
                        netEl.AppendChild(netInfoEl);
                        // These field checks share the section's single try block. A missing
                        // Adapter profile node therefore stops the whole section, not just one
                        // field.
                        if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["Name"] != null)
                            AddElement("Name", adapter.Name, doc, netInfoEl);
                        if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["Manufacturer"] != null)
                            AddElement("Manufacturer", adapter.Manufacturer, doc, netInfoEl);
                        if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["MAC"] != null)
                            AddElement("MAC", adapter.MACAddress, doc, netInfoEl);
                        if (configuration.IPAddress != null)
                        {
                            if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["IpAddresses"] != null)
                            {
                                XmlElement ipAddresses = doc.CreateElement("IpAddresses");
                                // i walks IPSubnet in step with IPAddress, so the subnet at each
                                // position is paired with the address at the same position.
                                var i = 0;
                                foreach (var ipAddress in configuration.IPAddress)
                                {
                                    XmlElement ipAddressEl = doc.CreateElement("IpAddress");
                                    // Address ids extend the adapter id, for example "<adapter id>
                                    // / IpAddresses / <address>".
                                    ipAddressEl.SetAttribute("id", id + " / IpAddresses / " + ipAddress);
                                    ipAddressEl.SetAttribute("title", ipAddress);
                                    if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["IpAddresses"]["IpAddress"]["IP"] != null)
                                        AddElement("IP", ipAddress, doc, ipAddressEl);
                                    if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["IpAddresses"]["IpAddress"]["Subnet"] != null)
                                        AddElement("Subnet", configuration.IPSubnet[i], doc, ipAddressEl);
                                    ipAddresses.AppendChild(ipAddressEl);
                                    ++i;
                                }
                                netInfoEl.AppendChild(ipAddresses);
                            }
                        }
                        if (configuration.DefaultIPGateway != null)
                        {
                            if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["Gateways"] != null)
                            {
                                XmlElement gateways = doc.CreateElement("Gateways");
                                // Order is the zero-based position in DefaultIPGateway, so the
                                // first gateway listed is written as Order 0.
                                var order = 0;
                                foreach (var defaultIPGateway in configuration.DefaultIPGateway)
                                {
                                    XmlElement gateway = doc.CreateElement("Gateway");
                                    gateway.SetAttribute("id", id + " / Gateways / " + defaultIPGateway);
                                    gateway.SetAttribute("title", defaultIPGateway);
                                    if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["Gateways"]["Gateway"]["Ip"] != null)
                                        AddElement("Ip", defaultIPGateway, doc, gateway);
                                    if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["Gateways"]["Gateway"]["Order"] != null)
                                        AddElement("Order", order.ToString(), doc, gateway);
                                    gateways.AppendChild(gateway);
                                    ++order;
                                }
                                netInfoEl.AppendChild(gateways);
                            }
                        }
                        if (configuration.DNSServerSearchOrder != null)
                        {
                            if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["DnsServers"] != null)
                            {
                                XmlElement dnsServers = doc.CreateElement("DnsServers");
                                // DNS servers are numbered the same way, from 0 in the order
                                // DNSServerSearchOrder lists them.
                                var order = 0;
                                foreach (var dnsServerSearchOrder in configuration.DNSServerSearchOrder)
                                {
                                    XmlElement dnsServer = doc.CreateElement("DnsServer");
                                    dnsServer.SetAttribute("id", id + " / DnsServers / " + dnsServerSearchOrder);
                                    dnsServer.SetAttribute("title", dnsServerSearchOrder);
                                    if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["DnsServers"]["DnsServer"]["Ip"] != null)
                                        AddElement("Ip", dnsServerSearchOrder, doc, dnsServer);
                                    if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["DnsServers"]["DnsServer"]["Order"] != null)
                                        AddElement("Order", order.ToString(), doc, dnsServer);
                                    dnsServers.AppendChild(dnsServer);
                                    ++order;
                                }
                                netInfoEl.AppendChild(dnsServers);
                            }
                        }
                        if (_profiles["Hardware"]["NetworkAdapters"]["Adapter"]["DnsHostName"] != null)
                            AddElement("DnsHostName", configuration.DNSHostName, doc, netInfoEl);
                    }
                }
                // Reached only without an exception. It marks the case where no adapter passed the
                // status filter, and writes Error 1.
                if (!netEl.HasChildNodes)
                    netEl.SetAttribute("Error", "1");
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding NetworkAdapters");
            }
        }

        /// <summary>
        /// Writes the first Win32_BIOS instance, and optionally a UUID from
        /// Win32_ComputerSystemProduct, under a BIOS element.
        /// </summary>
        private void AddBiosInfo(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding BIOS...");
            OnGettingSysInfo(new SysInfoEventArgs("BIOS", 0));
            try
            {
                var biosList = GetData<ROOT.CIMV2.Win32.BIOS>(scope);
                XmlElement biosEl = doc.CreateElement("BIOS");
                // With no instances the element gets Error 2 and is appended. biosList[0] then
                // throws, and the outer catch leaves the element empty apart from that attribute.
                if (biosList.Count == 0)
                    biosEl.SetAttribute("Error", "2");
                rootEl.AppendChild(biosEl);
                var bios = biosList[0];
                try
                {
                    // Each field has its own try, so one property that fails to read does not stop
                    // the fields after it.
                    if (_profiles["Hardware"]["BIOS"]["Caption"] != null)
                        AddElement("Caption", bios.Caption, doc, biosEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding BIOS Caption");
                }
                try
                {
                    if (_profiles["Hardware"]["BIOS"]["Manufacturer"] != null)
                        AddElement("Manufacturer", bios.Manufacturer, doc, biosEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding BIOS Manufacturer");
                }
                try
                {
                    // Applies the same zero and all-F checks as GetMachineUuid. A rejected UUID
                    // simply writes no element.
                    if (_profiles["Hardware"]["BIOS"]["UUID"] != null)
                    {
                        var csProducts = GetData<ComputerSystemProduct>(scope);
                        var uuid = csProducts.First().Uuid;
                        var allOfZero = new Regex("^[0-]+$", RegexOptions.IgnoreCase);
                        var fPattern = new Regex("^[F-]+$", RegexOptions.IgnoreCase);
                        if (!string.IsNullOrEmpty(uuid) && !allOfZero.Match(uuid).Success
                                                        && !fPattern.Match(uuid).Success)
                        {
                            AddElement("UUID", uuid, doc, biosEl);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding BIOS UUID");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding BIOS");
            }
        }

        /// <summary>
        /// Writes Name and Manufacturer of the first Win32_BaseBoard instance. Name comes from the
        /// Product property.
        /// </summary>
        private void AddMotherBoard(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding MotherBoard...");
            OnGettingSysInfo(new SysInfoEventArgs("MotherBoard", 0));
            XmlElement el = doc.CreateElement("MotherBoard");
            try
            {
                var baseBoards = GetData<ROOT.CIMV2.Win32.BaseBoard>(scope);
                // As in AddBiosInfo, an empty result leaves an appended element carrying Error 2,
                // because baseBoards[0] then throws into the outer catch.
                if (baseBoards.Count == 0)
                    el.SetAttribute("Error", "2");
                rootEl.AppendChild(el);
                var baseBoard = baseBoards[0];
                try
                {
                    if (_profiles["Hardware"]["MotherBoard"]["Name"] != null)
                        AddElement("Name", baseBoard.Product, doc, el);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding MotherBoard Name");
                }
                try
                {
                    if (_profiles["Hardware"]["MotherBoard"]["Manufacturer"] != null)
                        AddElement("Manufacturer", baseBoard.Manufacturer, doc, el);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding MotherBoard Manufacturer");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding MotherBoard");
            }
        }

        /// <summary>
        /// Writes one Drive element per Win32_LogicalDisk instance. The id "LogicalDrives / " +
        /// Name gives, for example, "LogicalDrives / C:".
        /// </summary>
        private void AddLogicalDrives(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding LogicalDrives...");
            OnGettingSysInfo(new SysInfoEventArgs("LogicalDrives", 0));
            XmlElement el = doc.CreateElement("LogicalDrives");
            try
            {
                var logicalDisks = GetData<ROOT.CIMV2.Win32.LogicalDisk>(scope);
                // Empty results are marked with Error 1 here. BIOS, board, video, memory, CPU and
                // service sections use Error 2 instead.
                if (logicalDisks.Count == 0)
                    el.SetAttribute("Error", "1");
                rootEl.AppendChild(el);
                foreach (var ld in logicalDisks)
                {
                    XmlElement drive = doc.CreateElement("Drive");
                    drive.SetAttribute("id", "LogicalDrives / " + ld.Name);
                    drive.SetAttribute("title", ld.Name);
                    el.AppendChild(drive);
                    try
                    {
                        if (_profiles["Hardware"]["LogicalDrives"]["Drive"]["Name"] != null)
                            AddElement("Name", ld.Name, doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding LogicalDrive Name: {ld.Name}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["LogicalDrives"]["Drive"]["Description"] != null)
                            AddElement("Description", ld.Description, doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding LogicalDrive Description: {ld.Name}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["LogicalDrives"]["Drive"]["FileSystem"] != null)
                            AddElement("FileSystem", ld.FileSystem, doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding LogicalDrive FileSystem: {ld.Name}");
                    }
                    try
                    {
                        // SerialNumber is taken from VolumeSerialNumber, the serial of the volume.
                        if (_profiles["Hardware"]["LogicalDrives"]["Drive"]["SerialNumber"] != null)
                            AddElement("SerialNumber", ld.VolumeSerialNumber, doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding LogicalDrive SerialNumber: {ld.Name}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding LogicalDrives");
            }
        }

        /// <summary>
        /// Writes one Drive element per Win32_DiskDrive instance, using PNPDeviceID as the id and
        /// Model as the title.
        /// </summary>
        private void AddPhysicalDrives(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding PhysicalDrives...");
            OnGettingSysInfo(new SysInfoEventArgs("PhysicalDrives", 0));
            XmlElement el = doc.CreateElement("PhysicalDrives");
            try
            {
                var diskDrives = GetData<ROOT.CIMV2.Win32.DiskDrive>(scope);
                if (diskDrives.Count == 0)
                    el.SetAttribute("Error", "1");
                rootEl.AppendChild(el);
                foreach (var diskDrive in diskDrives)
                {
                    XmlElement pd = doc.CreateElement("Drive");
                    pd.SetAttribute("id", diskDrive.PNPDeviceID);
                    pd.SetAttribute("title", diskDrive.Model); 
                    el.AppendChild(pd);
                    try
                    {
                        // The Model element is filled from Caption, while the title attribute
                        // above uses the Model property.
                        if (_profiles["Hardware"]["PhysicalDrives"]["Drive"]["Model"] != null)
                            AddElement("Model", diskDrive.Caption, doc, pd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalDrive Model: {diskDrive.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["PhysicalDrives"]["Drive"]["Interface"] != null)
                            AddElement("Interface", diskDrive.InterfaceType, doc, pd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalDrive Interface: {diskDrive.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["PhysicalDrives"]["Drive"]["Manufacturer"] != null)
                            AddElement("Manufacturer", diskDrive.Manufacturer, doc, pd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalDrive Manufacturer: {diskDrive.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["PhysicalDrives"]["Drive"]["SerialNumber"] != null)
                            AddElement("SerialNumber", diskDrive.SerialNumber, doc, pd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalDrive SerialNumber: {diskDrive.PNPDeviceID}");
                    }
                    try
                    {
                        // Size is divided by 1024 twice to give megabytes, so 1073741824 bytes is
                        // written as "1024 Mb".
                        if (_profiles["Hardware"]["PhysicalDrives"]["Drive"]["Volume"] != null)
                            AddElement("Volume", Convert.ToString(diskDrive.Size / 1024 / 1024) + " Mb", doc, pd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalDrive Volume: {diskDrive.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["PhysicalDrives"]["Drive"]["PNPDeviceID"] != null)
                            AddElement("PNPDeviceID", diskDrive.PNPDeviceID, doc, pd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalDrive PNPDeviceID: {diskDrive.PNPDeviceID}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding PhysicalDrives");
            }
        }

        /// <summary>
        /// Writes one CdRomDrive element per Win32_CDROMDrive instance. Availability is turned into
        /// text through AvailabilityNames.
        /// </summary>
        private void AddCdRomDrives(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding CdRomDrives...");
            OnGettingSysInfo(new SysInfoEventArgs("CdRomDrives", 0));
            XmlElement el = doc.CreateElement("CdRomDrives");
            try
            {
                var cdRomDrives = GetData<ROOT.CIMV2.Win32.CDROMDrive>(scope);
                if (cdRomDrives.Count == 0)
                    el.SetAttribute("Error", "1");
                rootEl.AppendChild(el);
                foreach (var cdRomDrv in cdRomDrives)
                {
                    XmlElement drive = doc.CreateElement("CdRomDrive");
                    drive.SetAttribute("id", cdRomDrv.PNPDeviceID);
                    drive.SetAttribute("title", cdRomDrv.Name);
                    el.AppendChild(drive);
                    try
                    {
                        if (_profiles["Hardware"]["CdRomDrives"]["CdRomDrive"]["Caption"] != null)
                            AddElement("Caption", cdRomDrv.Caption, doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding CdRomDrive Caption: {cdRomDrv.PNPDeviceID}");
                    }
                    try
                    {
                        // An unlisted Availability value throws here and only this field is
                        // skipped. NULL_ENUM_VALUE maps to an empty string, so no element is
                        // written.
                        if (_profiles["Hardware"]["CdRomDrives"]["CdRomDrive"]["Availability"] != null)
                            AddElement("Availability", AvailabilityNames[cdRomDrv.Availability], doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding CdRomDrive Availability: {cdRomDrv.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["CdRomDrives"]["CdRomDrive"]["MediaType"] != null)
                            AddElement("MediaType", cdRomDrv.MediaType, doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding CdRomDrive MediaType: {cdRomDrv.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["CdRomDrives"]["CdRomDrive"]["PNPDeviceID"] != null)
                            AddElement("PNPDeviceID", cdRomDrv.PNPDeviceID, doc, drive);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding CdRomDrive PNPDeviceID: {cdRomDrv.PNPDeviceID}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding CdRomDrives");
            }
        }

        /// <summary>
        /// Writes one VideoController element per Win32_VideoController instance, keyed by
        /// PNPDeviceID.
        /// </summary>
        private void AddVideoControllers(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding VideoControllers...");
            OnGettingSysInfo(new SysInfoEventArgs("VideoControllers", 0));
            XmlElement el = doc.CreateElement("VideoControllers");
            try
            {
                var videoControllers = GetData<ROOT.CIMV2.Win32.VideoController>(scope);
                if (videoControllers.Count == 0)
                    el.SetAttribute("Error", "2");
                rootEl.AppendChild(el);
                foreach (var controller in videoControllers)
                {
                    XmlElement videocontroller = doc.CreateElement("VideoController");
                    videocontroller.SetAttribute("id", controller.PNPDeviceID);
                    videocontroller.SetAttribute("title", controller.Caption);
                    el.AppendChild(videocontroller);
                    try
                    {
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["Caption"] != null)
                            AddElement("Caption", controller.Caption, doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController Caption: {controller.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["VideoProcessor"] != null)
                            AddElement("VideoProcessor", controller.VideoProcessor, doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController VideoProcessor: {controller.PNPDeviceID}");
                    }
                    try
                    {
                        // AdapterRAM is converted from bytes to megabytes, so 2147483648 is
                        // written as "2048 Mb".
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["RAM"] != null)
                            AddElement("RAM", Convert.ToString(controller.AdapterRAM / 1024 / 1024) + " Mb", doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController RAM: {controller.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["InstalledDisplayDrivers"] != null)
                            AddElement("InstalledDisplayDrivers", controller.InstalledDisplayDrivers, doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController InstalledDisplayDrivers: {controller.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["VideoModeDescription"] != null)
                            AddElement("VideoModeDescription", controller.VideoModeDescription, doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController VideoModeDescription: {controller.PNPDeviceID}");
                    }
                    try
                    {
                        // The invariant culture keeps the DriverDate text independent of the
                        // regional settings of the machine doing the collecting.
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["DriverDate"] != null)
                            AddElement("DriverDate", controller.DriverDate.ToString(CultureInfo.InvariantCulture), doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController DriverDate: {controller.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["DriverVersion"] != null)
                            AddElement("DriverVersion", controller.DriverVersion, doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController DriverVersion: {controller.PNPDeviceID}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["VideoControllers"]["VideoController"]["PNPDeviceID"] != null)
                            AddElement("PNPDeviceID", controller.PNPDeviceID, doc, videocontroller);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding VideoController PNPDeviceID: {controller.PNPDeviceID}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding VideoControllers");
            }
        }

        /// <summary>
        /// Writes one MemorySlot element per Win32_PhysicalMemory instance. The id joins BankLabel,
        /// DeviceLocator and Tag, because BankLabel alone can repeat across modules.
        /// </summary>
        private void AddPhysicalMemory(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding PhysicalMemory...");
            OnGettingSysInfo(new SysInfoEventArgs("MemorySlots", 0));
            XmlElement el = doc.CreateElement("MemorySlots");
            try
            {
                var physicalMemory = GetData<ROOT.CIMV2.Win32.PhysicalMemory>(scope);
                if (physicalMemory.Count == 0)
                    el.SetAttribute("Error", "2");
                rootEl.AppendChild(el);
                foreach (var physicalRam in physicalMemory)
                {
                    XmlElement memory = doc.CreateElement("MemorySlot");
                    memory.SetAttribute("id", physicalRam.BankLabel + " / " + physicalRam.DeviceLocator + " / " + physicalRam.Tag);
                    memory.SetAttribute("title", physicalRam.BankLabel);
                    el.AppendChild(memory);
                    try
                    {
                        if (_profiles["Hardware"]["MemorySlots"]["MemorySlot"]["Bank"] != null)
                            AddElement("Bank", physicalRam.BankLabel, doc, memory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalMemory Bank: {physicalRam.BankLabel}");
                    }
                    try
                    {
                        // Capacity is converted from bytes to megabytes, so 8589934592 is written
                        // as "8192 Mb".
                        if (_profiles["Hardware"]["MemorySlots"]["MemorySlot"]["Capacity"] != null)
                            AddElement("Capacity", Convert.ToString(physicalRam.Capacity / 1024 / 1024) + " Mb", doc, memory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalMemory Capacity: {physicalRam.BankLabel}");
                    }
                    try
                    {
                        // Frequency is written from the Speed property.
                        if (_profiles["Hardware"]["MemorySlots"]["MemorySlot"]["Frequency"] != null)
                            AddElement("Frequency", physicalRam.Speed.ToString(), doc, memory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalMemory Frequency: {physicalRam.BankLabel}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["MemorySlots"]["MemorySlot"]["DataWidth"] != null)
                            AddElement("DataWidth", physicalRam.DataWidth.ToString(), doc, memory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalMemory DataWidth: {physicalRam.BankLabel}");
                    }
                    try
                    {
                        // FormFactorNames is used through its indexer. An unlisted form factor
                        // throws KeyNotFoundException and only this field is skipped.
                        // NULL_ENUM_VALUE maps to an empty string, and no element is written.
                        if (_profiles["Hardware"]["MemorySlots"]["MemorySlot"]["FormFactor"] != null)
                            AddElement("FormFactor", FormFactorNames[physicalRam.FormFactor], doc, memory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalMemory FormFactor: {physicalRam.BankLabel}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["MemorySlots"]["MemorySlot"]["DeviceLocator"] != null)
                            AddElement("DeviceLocator", physicalRam.DeviceLocator, doc, memory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalMemory DeviceLocator: {physicalRam.DeviceLocator}");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["MemorySlots"]["MemorySlot"]["Tag"] != null)
                            AddElement("Tag", physicalRam.Tag, doc, memory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding PhysicalMemory Tag: {physicalRam.Tag}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding PhysicalMemory");
            }
        }

        /// <summary>
        /// Writes one SharedFolder element per Win32_Share instance. Path comes from the wrapper's
        /// Path0 property, and Type is turned into text by GetShareTypeString.
        /// </summary>
        private void AddShares(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding Shares...");
            OnGettingSysInfo(new SysInfoEventArgs("SharedFolders", 0));
            XmlElement el = doc.CreateElement("SharedFolders");
            try
            {
                var shares = GetData<ROOT.CIMV2.Win32.Share>(scope);
                if (shares.Count == 0)
                    el.SetAttribute("Error", "1");
                rootEl.AppendChild(el);
                foreach (var share in shares)
                {
                    XmlElement sfolder = doc.CreateElement("SharedFolder");
                    sfolder.SetAttribute("id", "SharedFolders / " + share.Name);
                    sfolder.SetAttribute("title", share.Name);
                    el.AppendChild(sfolder);
                    try
                    {
                        if (_profiles["Software"]["OS"]["SharedFolders"]["SharedFolder"]["Name"] != null)
                            AddElement("Name", share.Name, doc, sfolder);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Share Name: {share.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["SharedFolders"]["SharedFolder"]["Caption"] != null)
                            AddElement("Caption", share.Caption, doc, sfolder);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Share Caption: {share.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["SharedFolders"]["SharedFolder"]["Path"] != null)
                            AddElement("Path", share.Path0, doc, sfolder);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Share Path: {share.Name}");
                    }

                    try
                    {
                        if (_profiles["Software"]["OS"]["SharedFolders"]["SharedFolder"]["Type"] != null)
                            AddElement("Type", GetShareTypeString(share.Type), doc, sfolder);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Share Type: {share.Name}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding Shares");
            }
        }

        /// <summary>
        /// Lists only local groups, because the LocalAccount=1 condition is passed through GetData
        /// into the WHERE clause. Each group is keyed by its SID.
        /// </summary>
        private void AddGroups(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding Groups...");
            OnGettingSysInfo(new SysInfoEventArgs("LocalGroups", 0));
            XmlElement el = doc.CreateElement("LocalGroups");
            try
            {
                var groups = GetData<ROOT.CIMV2.Win32.Group>(scope, "LocalAccount=1");
                // The element is appended before the emptiness check, so an empty result still
                // produces LocalGroups with Error 1.
                rootEl.AppendChild(el);
                if (groups == null || groups.Count == 0)
                {
                    Logger.Warn("No local groups found");
                    el.SetAttribute("Error", "1");
                    return;
                }
                foreach (var group in groups)
                {
                    XmlElement grp = doc.CreateElement("Group");
                    grp.SetAttribute("id", group.SID);
                    grp.SetAttribute("title", group.Name);
                    el.AppendChild(grp);
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalGroups"]["Group"]["Name"] != null)
                            AddElement("Name", group.Name, doc, grp);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Group Name: {group.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalGroups"]["Group"]["Description"] != null)
                            AddElement("Description", group.Description, doc, grp);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Group Description: {group.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalGroups"]["Group"]["Domain"] != null)
                            AddElement("Domain", group.Domain, doc, grp);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Group Domain: {group.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalGroups"]["Group"]["SID"] != null)
                            AddElement("SID", group.SID, doc, grp);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Group SID: {group.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalGroups"]["Group"]["Status"] != null)
                            AddElement("Status", group.Status, doc, grp);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Group Status: {group.SID}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding Groups");
            }
        }

        /// <summary>
        /// Writes local user accounts. The list is read from, or first stored into, the shared
        /// LocalUsers cache.
        /// </summary>
        private void AddUsers(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding Users...");
            OnGettingSysInfo(new SysInfoEventArgs("LocalUsers", 0));
            XmlElement el = doc.CreateElement("LocalUsers");
            // Appended before the try, so LocalUsers is present even if the query or a later step
            // throws.
            rootEl.AppendChild(el);
            try
            {
                // Within RetrieveAll the cache has just been cleared, so this query with the
                // local-only filter runs and sets what the later registry product lookups use to
                // match SIDs.
                if (LocalUsers == null)
                {
                    LocalUsers = GetData<ROOT.CIMV2.Win32.UserAccount>(scope, "LocalAccount=1");
                }

                if (LocalUsers == null || LocalUsers.Count == 0)
                {
                    Logger.Warn("No local users found");
                    el.SetAttribute("Error", "1");
                    return;
                }
                foreach (var account in LocalUsers)
                {
                    XmlElement user = doc.CreateElement("User");
                    user.SetAttribute("id", account.SID);
                    user.SetAttribute("title", account.Name);

                    el.AppendChild(user);
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["Name"] != null)
                            AddElement("Name", account.Name, doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User Name: {account.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["Description"] != null)
                            AddElement("Description", account.Description, doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User Description: {account.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["SID"] != null)
                            AddElement("SID", account.SID, doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User SID: {account.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["Status"] != null)
                            AddElement("Status", account.Status, doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User Status: {account.SID}");
                    }
                    try
                    {
                        // These flags are written with ToString; for a bool that gives True or
                        // False.
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["IsPassExpired"] != null)
                            AddElement("IsPassExpired", account.PasswordExpires.ToString(), doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User IsPassExpired: {account.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["IsPassRequired"] != null)
                            AddElement("IsPassRequired", account.PasswordRequired.ToString(), doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User IsPassRequierd: {account.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["IsAllowedToChangePass"] != null)
                            AddElement("IsAllowedToChangePass", account.PasswordChangeable.ToString(), doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User IsAllowedToChangePass: {account.SID}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["LocalUsers"]["User"]["Disabled"] != null)
                            AddElement("Disabled", account.Disabled.ToString(), doc, user);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding User Disabled: {account.SID}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding Users");
            }
        }

        /// <summary>
        /// Writes one EnvVariable element per Win32_Environment instance. The id uses Description
        /// and the title uses Name, and the value comes from VariableValue.
        /// </summary>
        private void AddVars(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding Vars...");
            OnGettingSysInfo(new SysInfoEventArgs("EnvVariables", 0));
            XmlElement el = doc.CreateElement("EnvVariables");
            try
            {
                var environment = GetData<ROOT.CIMV2.Win32.Environment0>(scope);
                if (environment.Count == 0)
                    el.SetAttribute("Error", "1");
                rootEl.AppendChild(el);
                foreach (var env in environment)
                {
                    XmlElement envVariable = doc.CreateElement("EnvVariable");
                    envVariable.SetAttribute("id", "EnvVariables / " + env.Description);
                    envVariable.SetAttribute("title", env.Name);
                    el.AppendChild(envVariable);
                    try
                    {
                        if (_profiles["Software"]["OS"]["EnvVariables"]["EnvVariable"]["Name"] != null)
                            AddElement("Name", env.Name, doc, envVariable);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Var Name: {env.Description}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["EnvVariables"]["EnvVariable"]["Value"] != null)
                            AddElement("Value", env.VariableValue, doc, envVariable);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Var Value: {env.Description}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["EnvVariables"]["EnvVariable"]["UserName"] != null)
                            AddElement("UserName", env.UserName, doc, envVariable);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Var UserName: {env.Description}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["EnvVariables"]["EnvVariable"]["Description"] != null)
                            AddElement("Description", env.Description, doc, envVariable);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Var Description: {env.Description}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding Vars");
            }
        }

        /// <summary>
        /// Writes one category of registry products. categoryName must be one of the seven keys
        /// built in GetProductsFromRegistryBranch and becomes the element name. productProfile is the
        /// profile node whose name and children shape each product element.
        /// </summary>
        private void AddProductParams(XmlDocument doc, XmlElement rootEl, string categoryName,
                                      XmlElement productProfile, ManagementScope scope = null)
        {
            Logger.Info("Adding ProductParams {0}...", categoryName);
            OnGettingSysInfo(new SysInfoEventArgs(categoryName, 0));
            XmlElement topEl = doc.CreateElement(categoryName);

            try
            {
                rootEl.AppendChild(topEl);
                // The first category requested in a run pays for the whole registry walk: the HKLM
                // 32-bit view, the 64-bit view on a 64-bit OS, and every HKEY_USERS subkey.
                if (InstalledSoftware == null)
                {
                    InstalledSoftware = GetProductsFromRegistry(scope);
                }

                // A category name outside the map throws KeyNotFoundException here. The outer
                // catch then leaves the appended element empty, without an Error attribute.
                if (InstalledSoftware[categoryName].Count == 0)
                {
                    topEl.SetAttribute("Error", "1");
                }
                // Sorts the cached list in place with ordinal comparison, so uppercase captions
                // come before lowercase ones: "Zeta" sorts before "alpha". Later reads of the same
                // category see this order.
                InstalledSoftware[categoryName].Sort((x, y) => string.Compare(x.Caption, y.Caption, StringComparison.Ordinal));
                foreach (var product in InstalledSoftware[categoryName])
                {
                    // Each product element is named after the profile child passed in (Update,
                    // Package, Hotfix, ServicePack or Product), and that node's children decide
                    // which fields are written. If the profile category has no such child,
                    // productProfile is null. The first product then ends the category at the outer
                    // catch.
                    XmlElement prd = doc.CreateElement(productProfile.Name);
                    // The id joins the category with the registry subkey name, for example
                    // "Hotfixes / KB1234567".
                    prd.SetAttribute("id", $"{categoryName} / {product.IdentifyingNumber}");
                    // Products whose caption became empty fall back to their subkey name as the
                    // title.
                    prd.SetAttribute("title", string.IsNullOrEmpty(product.Caption)
                        ? product.IdentifyingNumber
                        : product.Caption);
                    topEl.AppendChild(prd);
                    try
                    {
                        if (productProfile["Name"] != null)
                            AddElement("Name", product.Caption, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product Name: {product.IdentifyingNumber}");
                    }
                    try
                    {
                        if (productProfile["ReleaseType"] != null)
                            AddElement("ReleaseType", product.ReleaseType, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product ReleaseType: {product.IdentifyingNumber}");
                    }
                    try
                    {
                        if (productProfile["Version"] != null)
                            AddElement("Version", product.Version, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product Version: {product.IdentifyingNumber}");
                    }
                    try
                    {
                        // Path is written from InstallLocation, and Publisher further down from
                        // Vendor.
                        if (productProfile["Path"] != null)
                            AddElement("Path", product.InstallLocation, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product Path: {product.IdentifyingNumber}");
                    }
                    try
                    {
                        if (productProfile["InstallDate"] != null)
                            AddElement("InstallDate", product.InstallDate, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product InstallDate: {product.IdentifyingNumber}");
                    }
                    try
                    {
                        if (productProfile["Publisher"] != null)
                            AddElement("Publisher", product.Vendor, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product Publisher: {product.IdentifyingNumber}");
                    }
                    try
                    {
                        if (productProfile["IdentifyingNumber"] != null)
                            AddElement("IdentifyingNumber", product.IdentifyingNumber, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product IdentifyingNumber: {product.IdentifyingNumber}");
                    }
                    try
                    {
                        if (productProfile["User"] != null)
                            AddElement("User", product.User, doc, prd);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Product User: {product.IdentifyingNumber}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding ProductParams");
            }
        }

        /// <summary>
        /// Writes fields of the first Win32 operating system instance and of the first
        /// Win32_ComputerSystem instance straight into the OS element passed in. No wrapper element
        /// is created.
        /// </summary>
        private void AddOsParams(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding OsParams...");
            OnGettingSysInfo(new SysInfoEventArgs("OS", 0));
            
            try
            {
                var operatingSystems = GetData<ROOT.CIMV2.Win32.OperatingSystem0>(scope);
                // The Error attribute goes on the OS element itself. operatingSystems[0] then
                // throws into the outer catch, so no OS or domain fields are written. The
                // subsections added later by RetrieveAll still go into this element.
                if (operatingSystems.Count == 0)
                    rootEl.SetAttribute("Error", "2");
                var operatingSystem = operatingSystems[0];
                try
                {
                    if (_profiles["Software"]["OS"]["Name"] != null)
                        AddElement("Name", operatingSystem.Caption, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams Name");
                }
                try
                {
                    // Major and minor service pack versions are joined with a dot, so 1 and 0 give
                    // "1.0". The element is written even when both are zero.
                    if (_profiles["Software"]["OS"]["ServicePack"] != null)
                        AddElement("ServicePack", $"{operatingSystem.ServicePackMajorVersion}.{operatingSystem.ServicePackMinorVersion}", doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams ServicePack");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["Manufacturer"] != null)
                        AddElement("Manufacturer", operatingSystem.Manufacturer, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams Manufacturer");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["Version"] != null)
                        AddElement("Version", operatingSystem.Version, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams Version");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["Architecture"] != null)
                        AddElement("Architecture", operatingSystem.OSArchitecture, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams Architecture");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["ProductType"] != null)
                        AddElement("ProductType", operatingSystem.ProductType.ToString(), doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams ProductType");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["EncryptionLevel"] != null)
                        AddElement("EncryptionLevel", operatingSystem.EncryptionLevel.ToString(), doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams EncryptionLevel");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["SystemDirectory"] != null)
                        AddElement("SystemDirectory", operatingSystem.SystemDirectory, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams SystemDirectory");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["SystemDrive"] != null)
                        AddElement("SystemDrive", operatingSystem.SystemDrive, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams SystemDrive");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["CountryCode"] != null)
                        AddElement("CountryCode", operatingSystem.CountryCode, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams CountryCode");
                }
                try
                {
                    // svcVersion is read first and Version only when it comes back empty. Both
                    // reads happen even if the profile does not ask for IEVersion. A missing value
                    // is logged by GetRegValue and returned as an empty string.
                    var ieVersion = GetRegValue(scope, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion");
                    if (ieVersion.Length == 0)
                        ieVersion = GetRegValue(scope, @"SOFTWARE\Microsoft\Internet Explorer", "Version");
                    if (ieVersion.Length != 0 && _profiles["Software"]["OS"]["IEVersion"] != null)
                        AddElement("IEVersion", ieVersion, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams IEVersion");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["Organization"] != null)
                        AddElement("Organization", operatingSystem.Organization, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams Organization");
                }
                try
                {
                    // InstallDate is formatted with plain ToString, with no culture argument,
                    // unlike DriverDate.
                    if (_profiles["Software"]["OS"]["InstallDate"] != null)
                        AddElement("InstallDate", operatingSystem.InstallDate.ToString(), doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams InstallDate");
                }
                // This query sits outside the per-field try blocks. With no instances, [0] throws
                // into the outer catch: the three domain fields are skipped, while the fields
                // already written stay.
                var computerSystems = GetData<ROOT.CIMV2.Win32.ComputerSystem>(scope);
                var computerSystem = computerSystems[0];
                try
                {
                    if (_profiles["Software"]["OS"]["PartOfDomain"] != null)
                        AddElement("PartOfDomain", computerSystem.PartOfDomain.ToString(), doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams PathOfDomain");
                }
                try
                {
                    if (_profiles["Software"]["OS"]["DomainWorkGroup"] != null)
                        AddElement("DomainWorkGroup", computerSystem.Domain, doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams DomainWorkGroup");
                }
                try
                {
                    // DomainRoles is used through its indexer, under the same rules as
                    // AvailabilityNames: an unlisted role skips this field, and NULL_ENUM_VALUE
                    // writes nothing.
                    if (_profiles["Software"]["OS"]["DomainRole"] != null)
                        AddElement("DomainRole", DomainRoles[computerSystem.DomainRole], doc, rootEl);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding OsParams DomainRole");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding OsParams");
            }
        }

        /// <summary>
        /// Writes one CPU element per Win32_Processor instance. The id is "CPUs / " + DeviceID, for
        /// example "CPUs / CPU0". Unlike other sections, CPU elements get no title attribute.
        /// </summary>
        private void AddCpuParams(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding CpuParams...");
            OnGettingSysInfo(new SysInfoEventArgs("CPUs", 0));
            XmlElement el = doc.CreateElement("CPUs");
            try
            {
                var processors = GetData<ROOT.CIMV2.Win32.Processor>(scope);
                if (processors.Count == 0)
                    el.SetAttribute("Error", "2");
                rootEl.AppendChild(el);
                foreach (var processor in processors)
                {
                    XmlElement cpu = doc.CreateElement("CPU");
                    cpu.SetAttribute("id", "CPUs / " + processor.DeviceID);
                    el.AppendChild(cpu);
                    try
                    {
                        if (_profiles["Hardware"]["CPUs"]["CPU"]["Name"] != null)
                            AddElement("Name", processor.Name, doc, cpu);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "An error occured while adding CpuParams Name");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["CPUs"]["CPU"]["Description"] != null)
                            AddElement("Description", processor.Description, doc, cpu);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "An error occured while adding CpuParams Description");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["CPUs"]["CPU"]["Manufacturer"] != null)
                            AddElement("Manufacturer", processor.Manufacturer, doc, cpu);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "An error occured while adding CpuParams Manufacturer");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["CPUs"]["CPU"]["MaxClockSpeed"] != null)
                            AddElement("MaxClockSpeed", processor.MaxClockSpeed.ToString(), doc, cpu);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "An error occured while adding CpuParams MaxClockSpaeed");
                    }
                    try
                    {
                        if (_profiles["Hardware"]["CPUs"]["CPU"]["DeviceId"] != null)
                            AddElement("DeviceId", processor.DeviceID, doc, cpu);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "An error occured while adding CpuParams DeviceId");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding CpuParams");
            }
        }

        /// <summary>
        /// Writes one Service element per Win32_Service instance. The owner account is added only
        /// when the profile asks for it.
        /// </summary>
        private void AddServiceParams(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding ServiceParams...");
            OnGettingSysInfo(new SysInfoEventArgs("Services", 0));
            XmlElement servicesEl = doc.CreateElement("Services");
            try
            {
                var services = GetData<ROOT.CIMV2.Win32.Service>(scope);
                if (services.Count == 0)
                    servicesEl.SetAttribute("Error", "2");
                rootEl.AppendChild(servicesEl);
                foreach (var service in services)
                {
                    XmlElement serviceEl = doc.CreateElement("Service");
                    serviceEl.SetAttribute("id", "Services / " + service.Name);
                    serviceEl.SetAttribute("title", service.DisplayName);
                    servicesEl.AppendChild(serviceEl);
                    try
                    {
                        // Name is written for every service regardless of the profile, so each
                        // Service element carries at least its name when the name is not empty.
                        AddElement("Name", service.Name, doc, serviceEl);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Service Name: {service.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["Services"]["Service"]["DisplayName"] != null)
                            AddElement("DisplayName", service.DisplayName, doc, serviceEl);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Service DiplayName: {service.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["Services"]["Service"]["Description"] != null)
                            AddElement("Description", service.Description, doc, serviceEl);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Service Description: {service.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["Services"]["Service"]["Path"] != null)
                            AddElement("Path", service.PathName, doc, serviceEl);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Service Path: {service.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["Services"]["Service"]["StartType"] != null)
                            AddElement("StartType", service.StartMode, doc, serviceEl);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Service StartType: {service.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["Services"]["Service"]["ServiceType"] != null)
                            AddElement("ServiceType", service.ServiceType, doc, serviceEl);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Service ServiceType: {service.Name}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["Services"]["Service"]["State"] != null)
                            AddElement("State", service.State, doc, serviceEl);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding Service State: {service.Name}");
                    }
                    // Without an Account profile node, the loop moves on to the next service and
                    // skips the per-service GetSecurityDescriptor method call.
                    if (_profiles["Software"]["OS"]["Services"]["Service"]["Account"] == null)
                        continue;
                    try
                    {
                        // The WMI method returns 0 on success. Any other code means no Account
                        // element is written, and nothing is logged.
                        var errorCode = service.GetSecurityDescriptor(out var descriptor);
                        if (errorCode == 0)
                        {
                            var securityDescriptor = new ROOT.CIMV2.Win32.SecurityDescriptor(descriptor);
                            // The account name is read from the Name entry of the descriptor's
                            // Owner. A null or empty name writes nothing.
                            var account = (string)securityDescriptor.Owner["Name"];
                            if (!string.IsNullOrEmpty(account))
                                AddElement("Account", account, doc, serviceEl);
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures here are logged only at Debug level, unlike the Error level
                        // used by the other fields.
                        Logger.Debug(e, "Unable to get security descriptor from service object.");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while adding ServiceParams");
            }
        }

        /// <summary>
        /// Lists USB storage devices from the registry through StdRegProv. It enumerates the
        /// device-class subkeys under Enum\USBSTOR and then the instance subkeys under each class.
        /// An instance is kept only when its name occurs inside one of the active names returned by
        /// GetActiveUsbNames. Each kept device gets Id, and optionally Name (FriendlyName) and Type
        /// (Class).
        /// </summary>
        private void AddUsbDevices(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding UsbDevices...");
            OnGettingSysInfo(new SysInfoEventArgs("USBDevices", 0));
            XmlElement el = doc.CreateElement("USBDevices");
            // Appended first, so USBDevices exists even when every registry call fails.
            rootEl.AppendChild(el);

            ManagementClass provider;
            if (scope != null)
            {
                provider = new ManagementClass(scope, new ManagementPath(STD_REG_PROV), null);
            }
            else
            {
                provider = new ManagementClass(new ManagementPath(STD_REG_PROV), null);
            }

            try
            {
                // EnumKey returns the names of the subkeys in sNames. The same inputArgs object is
                // reused below with a different sSubKeyName for each device class.
                ManagementBaseObject inputArgs = provider.GetMethodParameters("EnumKey");
                inputArgs["sSubKeyName"] = @"SYSTEM\\CurrentControlSet\Enum\USBSTOR";
                ManagementBaseObject outputParams = provider.InvokeMethod("EnumKey", inputArgs, null);

                var usbNames = GetActiveUsbNames(scope);

                string[] keyNames = (string[])outputParams["sNames"];
                // No active USB disk names, or no class keys at all, gives Error 1 with no
                // children, and the method returns early.
                if (usbNames.Count == 0 || keyNames == null)
                {
                    el.SetAttribute("Error", "1");
                    return;
                }

                try
                {
                    // An exception inside this loop ends all the remaining class keys at the inner
                    // catch. The devices already appended stay.
                    foreach (string keyName in keyNames)
                    {
                        var key = @"SYSTEM\\CurrentControlSet\Enum\USBSTOR\" + keyName;
                        inputArgs["sSubKeyName"] = key;
                        var nameParams = provider.InvokeMethod("EnumKey", inputArgs, null);
                        if (nameParams == null)
                            continue;

                        string[] devNames = (string[])nameParams["sNames"];
                        foreach (string devName in devNames)
                        {
                            var devIsUsb = false;
                            foreach (var usbName in usbNames)
                            {
                                // A device counts as present when its instance key name is a
                                // substring of any active name. The first match ends the scan.
                                if (usbName.Contains(devName))
                                {
                                    devIsUsb = true;
                                    break;
                                }
                            }
                            if (!devIsUsb)
                                continue;

                            XmlElement deviceEl = doc.CreateElement("USBDevice");
                            deviceEl.SetAttribute("id", "USBDevices / " + devName);
                            deviceEl.SetAttribute("title", devName);

                            var curSubKey = key + "\\" + devName;

                            try
                            {
                                // Id is written whatever the profile says. The other two fields
                                // depend on profile nodes.
                                AddElement("Id", devName, doc, deviceEl);
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e, $"An error occured while adding UsbDevice Id: {devName}");
                            }
                            try
                            {
                                if (_profiles["Hardware"]["USBDevices"]["USBDevice"]["Name"] != null)
                                    AddElement("Name", GetRegValue(scope, curSubKey, "FriendlyName"), doc, deviceEl);
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e, $"An error occured while adding UsbDevice Name: {devName}");
                            }
                            try
                            {
                                if (_profiles["Hardware"]["USBDevices"]["USBDevice"]["Type"] != null)
                                    AddElement("Type", GetRegValue(scope, curSubKey, "Class"), doc, deviceEl);
                            }
                            catch (Exception e)
                            {
                                Logger.Error(e, $"An error occured while adding UsbDevice Type: {devName}");
                            }

                            // The device is appended only after its fields are added. Devices that
                            // fail the active-name check are never appended.
                            el.AppendChild(deviceEl);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "An error occured while adding UsbDevices");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while getting UsbDevices MethodParameters");
            }
            // This check also runs after an exception, so a section left without devices always
            // carries Error 1.
            if (!el.HasChildNodes)
                el.SetAttribute("Error", "1");
        }

        /// <summary>
        /// Lists server features through the ServerFeature WMI wrapper. It is called only when
        /// GetOsType reports "Server".
        /// </summary>
        private void AddServerFeaturesParams(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding ServerFeaturesParams...");
            OnGettingSysInfo(new SysInfoEventArgs("ServerFeatures", 0));

            XmlElement topEl = doc.CreateElement("ServerFeatures");
            try
            {
                rootEl.AppendChild(topEl);
                var serverFeatures = GetData<ServerFeature>(scope);
                // GetData swallows query failures, so a failed query arrives here as an empty list
                // and yields Error 1.
                if (serverFeatures.Count == 0)
                {
                    topEl.SetAttribute("Error", "1");
                    return;
                }
                foreach (var serverFeature in serverFeatures)
                {
                    var srvFeature = doc.CreateElement("ServerFeature");
                    // id, title and parentId are attributes. A reader can rebuild the feature
                    // hierarchy by linking parentId values to id values.
                    srvFeature.SetAttribute("id", serverFeature.Id);
                    srvFeature.SetAttribute("title", serverFeature.Name);
                    srvFeature.SetAttribute("parentId", serverFeature.ParentId);
                    topEl.AppendChild(srvFeature);

                    AddElement("Name", serverFeature.Name, doc, srvFeature);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while getting the Server Features information.");
                // Error 3 marks an exception while building elements, after the query itself
                // returned.
                topEl.SetAttribute("Error", "3");
            }
        }

        /// <summary>
        /// Writes one Update element per QuickFixEngineering instance. Both its id and its title
        /// are the HotFixId.
        /// </summary>
        private void AddQfe(XmlDocument doc, XmlElement rootEl, ManagementScope scope = null)
        {
            Logger.Info("Adding updates information from QuickFixEngineering...");
            OnGettingSysInfo(new SysInfoEventArgs("QuickFixEngineering", 0));

            XmlElement topEl = doc.CreateElement("QuickFixEngineering");
            try
            {
                rootEl.AppendChild(topEl);
                var updates = GetData<QuickFixEngineering>(scope);
                // As in AddServerFeaturesParams, a failed query comes back empty and is reported
                // as Error 1, and Error 3 is kept for exceptions raised here.
                if (updates.Count == 0)
                {
                    topEl.SetAttribute("Error", "1");
                    return;
                }
                foreach (var qfe in updates)
                {
                    var element = doc.CreateElement("Update");
                    element.SetAttribute("id", qfe.HotFixId);
                    element.SetAttribute("title", qfe.HotFixId);
                    topEl.AppendChild(element);
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["Caption"] != null)
                            AddElement("Caption", qfe.Caption, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update Caption: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["CSName"] != null)
                            AddElement("CSName", qfe.CsName, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update CsName: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["Description"] != null)
                            AddElement("Description", qfe.Description, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update Description: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["FixComments"] != null)
                            AddElement("FixComments", qfe.FixComments, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update FixComments: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["HotFixID"] != null)
                            AddElement("HotFixID", qfe.HotFixId, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update HotFixID: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["InstallDate"] != null)
                            AddElement("InstallDate", qfe.InstallDate, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update InstallDate: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["InstalledBy"] != null)
                            AddElement("InstalledBy", qfe.InstalledBy, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update InstalledBy: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["InstalledOn"] != null)
                            AddElement("InstalledOn", qfe.InstalledOn, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update InstalledOn: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["Name"] != null)
                            AddElement("Name", qfe.Name, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update Name: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["ServicePackInEffect"] != null)
                            AddElement("ServicePackInEffect", qfe.ServicePackInEffect, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update ServicePackInEffect: {qfe.HotFixId}");
                    }
                    try
                    {
                        if (_profiles["Software"]["OS"]["QuickFixEngineering"]["Update"]["Status"] != null)
                            AddElement("Status", qfe.Status, doc, element);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"An error occured while adding QFE Update Status: {qfe.HotFixId}");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured while getting the QuickFixEngineering information.");
                topEl.SetAttribute("Error", "3");
            }
        }

        /// <summary>
        /// Collects the string values under services\Disk\Enum that start with "USBSTOR".
        /// Exceptions are not caught here; AddUsbDevices catches them.
        /// </summary>
        private static List<string> GetActiveUsbNames(ManagementScope scope)
        {
            // Stays empty when EnumValues returns nothing, and AddUsbDevices then marks its
            // section with Error 1.
            var retVal = new List<string>();

            ManagementClass provider;
            if (scope != null)
            {
                provider = new ManagementClass(scope, new ManagementPath(STD_REG_PROV), null);
            }
            else
            {
                provider = new ManagementClass(new ManagementPath(STD_REG_PROV), null);
            }

            // EnumValues returns the value names in sNames and their registry types in Types, both
            // under services\Disk\Enum in the provider's default hive.
            ManagementBaseObject inputArgs = provider.GetMethodParameters("EnumValues");
            inputArgs["sSubKeyName"] = @"SYSTEM\\CurrentControlSet\services\Disk\Enum";
            ManagementBaseObject outputParams = provider.InvokeMethod("EnumValues", inputArgs, null);

            if (outputParams != null)
            {
                string[] valueNames = (string[])outputParams["sNames"];
                int[] types = (int[])outputParams["Types"];

                // valueNames and types are parallel arrays from EnumValues. Type 1 is REG_SZ, the
                // only type GetStringValue reads.
                for (int i = 0; i < types.Length; i++)
                {
                    if (types[i] == (int)Microsoft.Win32.RegistryValueKind.String)
                    {
                        // Each string value is fetched with a separate GetRegValue call, which
                        // builds its own provider object, so the cost is one extra WMI round trip
                        // per value.
                        var name = GetRegValue(scope, @"SYSTEM\\CurrentControlSet\services\Disk\Enum", valueNames[i]);
                        // Only entries starting with USBSTOR are kept. These are the strings
                        // AddUsbDevices searches for device instance names.
                        if (name.StartsWith("USBSTOR"))
                            retVal.Add(name);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds the seven product categories by walking, in order, the HKLM 32-bit view, then the
        /// HKLM 64-bit view on a 64-bit OS, then each subkey of HKEY_USERS. Each step's lists are
        /// merged into the result with Union under ProductComparer. Earlier entries keep their
        /// place, and later entries that ProductComparer treats as equal are dropped.
        /// </summary>
        private Dictionary<string, List<IProduct>> GetProductsFromRegistry(ManagementScope scope)
        {
            var retDictionary = GetProductsFromRegistryBranch(scope, Microsoft.Win32.RegistryHive.LocalMachine,
                @"\SOFTWARE\\Microsoft\Windows\CurrentVersion\Uninstall",
                @"\SOFTWARE\\Classes\Installer\Products",
                Microsoft.Win32.RegistryView.Registry32);

            // Exceptions from IsOs64Bit are not caught here, so they end AddProductParams at its
            // outer catch.
            if (IsOs64Bit(scope))
            {
                var ret64BitDictionary = GetProductsFromRegistryBranch(scope, Microsoft.Win32.RegistryHive.LocalMachine,
                    @"\SOFTWARE\\Microsoft\Windows\CurrentVersion\Uninstall",
                    @"\SOFTWARE\\Classes\Installer\Products",
                    Microsoft.Win32.RegistryView.Registry64);

                // The loop reads keys from a copy so it can assign back into retDictionary without
                // enumerating the collection it is changing. Both dictionaries always hold the
                // same seven keys, so ret64BitDictionary[key] is always found.
                foreach (var key in new Dictionary<string, List<IProduct>>(retDictionary).Keys)
                {
                    retDictionary[key] = retDictionary[key].Union(ret64BitDictionary[key], new Check.R.Crawlers.SystemInfoLib.Registry.ProductComparer()).ToList();
                }
            }

            // Subkey names of the HKEY_USERS root are substituted into the per-user paths. The
            // per-user installer path is Microsoft\Installer\Products, while HKLM uses
            // Classes\Installer\Products.
            var reg = new Check.R.Crawlers.SystemInfoLib.Registry.WmiRegKey(scope, Microsoft.Win32.RegistryHive.Users, @"\", Microsoft.Win32.RegistryView.Registry32);
            foreach (var subName in reg.GetSubKeyNames())
            {
                // Per-user branches are read only through the 32-bit registry view.
                var retUserDictionary = GetProductsFromRegistryBranch(scope, Microsoft.Win32.RegistryHive.Users,
                    $@"\{subName}\SOFTWARE\\Microsoft\Windows\CurrentVersion\Uninstall",
                    $@"\{subName}\SOFTWARE\\Microsoft\Installer\Products",
                    Microsoft.Win32.RegistryView.Registry32);

                foreach (var key in new Dictionary<string, List<IProduct>>(retDictionary).Keys)
                {
                    retDictionary[key] = retDictionary[key].Union(retUserDictionary[key], new Check.R.Crawlers.SystemInfoLib.Registry.ProductComparer()).ToList();
                }
            }

            return retDictionary;
        }

        /// <summary>
        /// Reads every subkey of registryBranch as a product and puts it into one category, checked
        /// in this order. A ReleaseType of security update, update rollup, hotfix or service pack
        /// decides first. Next, a ReleaseType of "update" or a KB number goes to OtherUpdates. Then
        /// SystemComponent 1 goes to AdditionalComponents. Finally, a top-level entry with an
        /// uninstall string goes to InstalledSoftware. Subkeys matching none of these, or without a
        /// DisplayName, are dropped.
        /// </summary>
        private Dictionary<string, List<IProduct>> GetProductsFromRegistryBranch(ManagementScope scope,
            Microsoft.Win32.RegistryHive hive, string registryBranch, string msiRegistryBranch, Microsoft.Win32.RegistryView regView = Microsoft.Win32.RegistryView.Registry32)
        {
            // All seven keys exist even when their lists are empty. The indexers in
            // AddProductParams and in the merge loops depend on this.
            var retDictionary = new Dictionary<string, List<IProduct>>
            {
                { "InstalledSoftware", new List<IProduct>() },
                { "SecurityUpdates", new List<IProduct>() },
                { "UpdateRollups", new List<IProduct>() },
                { "Hotfixes", new List<IProduct>() },
                { "ServicePacks", new List<IProduct>() },
                { "OtherUpdates", new List<IProduct>() },
                { "AdditionalComponents", new List<IProduct>() }
            };

            var reg = new Check.R.Crawlers.SystemInfoLib.Registry.WmiRegKey(scope, hive, registryBranch, regView);

            var msiReg = new Check.R.Crawlers.SystemInfoLib.Registry.WmiRegKey(scope, hive, msiRegistryBranch, regView);

            // Matches KB followed by at least six digits at the start, in any case. "kb123456"
            // matches, while "KB12345" has too few digits.
            var updRegEx = new Regex("^KB\\d{6,}", RegexOptions.IgnoreCase);

            foreach (var subKeyName in reg.GetSubKeyNames())
            {
                var subKey = reg.OpenSubKey(subKeyName);
                var product = new Check.R.Crawlers.SystemInfoLib.Registry.RegistryProduct();
                // The subkey name becomes IdentifyingNumber. For Windows Installer entries this is
                // the braced product code that is converted further below.
                product.IdentifyingNumber = subKeyName;
                foreach (var valueName in subKey.GetValueNames())
                {
                    // Value names are compared in lower case, so DisplayName and displayname are
                    // treated alike. Other value names are ignored.
                    switch (valueName.ToLower())
                    {
                        case "displayname":
                            product.Caption = subKey.GetValue(valueName).ToString();
                            break;
                        case "displayversion":
                            product.Version = subKey.GetValue(valueName).ToString();
                            break;
                        case "installlocation":
                            product.InstallLocation = subKey.GetValue(valueName).ToString();
                            break;
                        case "installdate":
                            product.InstallDate = subKey.GetValue(valueName).ToString();
                            break;
                        case "publisher":
                            product.Vendor = subKey.GetValue(valueName).ToString();
                            break;
                        case "uninstallstring":
                            product.UninstallString = subKey.GetValue(valueName).ToString();
                            break;
                        case "systemcomponent":
                            product.SystemComponent = subKey.GetValue(valueName).ToString();
                            break;
                        case "windowsinstaller":
                            product.WindowsInstaller = subKey.GetValue(valueName).ToString();
                            break;
                        case "parentkeyname":
                            product.ParentKeyName = subKey.GetValue(valueName).ToString();
                            break;
                        case "releasetype":
                            product.ReleaseType = subKey.GetValue(valueName).ToString();
                            break;
                    }
                }

                // Entries without a DisplayName are never stored, so every stored product has a
                // caption unless the installer lookup below replaces it.
                if (!string.IsNullOrEmpty(product.Caption))
                {
                    if (hive == Microsoft.Win32.RegistryHive.Users)
                    {
                        // If AddUsers has not filled the cache in this run, this query has no
                        // LocalAccount filter and caches every account WMI returns.
                        if (LocalUsers == null)
                        {
                            LocalUsers = GetData<ROOT.CIMV2.Win32.UserAccount>(scope);
                        }

                        // Takes the first path segment as the user SID. For example,
                        // "\S-1-5-18\SOFTWARE\..." gives "S-1-5-18". A segment with other
                        // characters, such as ".DEFAULT" with its dot, does not match, and every
                        // product in that branch is skipped.
                        var regex = new Regex("^\\\\([\\w-]+)\\\\", RegexOptions.IgnoreCase);
                        var userSidMatch = regex.Match(registryBranch);
                        if (!userSidMatch.Groups[1].Success)
                        {
                            continue;
                        }

                        // A SID with no matching account, such as a domain user while the cache
                        // holds only local accounts, leaves User unset, but the product is still
                        // stored.
                        var user = LocalUsers.FirstOrDefault(x => x.SID == userSidMatch.Groups[1].Value);
                        if (user != null)
                        {
                            product.User = user.Name;
                        }
                    }
                    if (!string.IsNullOrEmpty(product.ReleaseType) && product.ReleaseType.ToLower() == "security update")
                    {
                        retDictionary["SecurityUpdates"].Add(product);
                    }
                    else if (!string.IsNullOrEmpty(product.ReleaseType) && product.ReleaseType.ToLower() == "update rollup")
                    {
                        retDictionary["UpdateRollups"].Add(product);
                    }
                    else if (!string.IsNullOrEmpty(product.ReleaseType) && product.ReleaseType.ToLower() == "hotfix")
                    {
                        retDictionary["Hotfixes"].Add(product);
                    }
                    else if (!string.IsNullOrEmpty(product.ReleaseType) && product.ReleaseType.ToLower() == "service pack")
                    {
                        retDictionary["ServicePacks"].Add(product);
                    }
                    else if (!string.IsNullOrEmpty(product.ReleaseType) && product.ReleaseType.ToLower() == "update" ||
                        (!string.IsNullOrEmpty(product.IdentifyingNumber) && updRegEx.Match(product.IdentifyingNumber).Success) ||
                        (!string.IsNullOrEmpty(product.Caption) && updRegEx.Match(product.Caption).Success))
                    {
                        retDictionary["OtherUpdates"].Add(product);
                    }
                    else if (product.SystemComponent == "1")
                    {
                        retDictionary["AdditionalComponents"].Add(product);
                    }
                    else if (!string.IsNullOrEmpty(product.UninstallString) && string.IsNullOrEmpty(product.ParentKeyName))
                    {
                        // For Windows Installer entries the subkey name must be a braced product
                        // code. Any other name skips the product entirely, even though it
                        // qualified as installed software.
                        if (product.WindowsInstaller == "1")
                        {
                            var regex = new Regex(@"^\{([\w-]+)\}$", RegexOptions.IgnoreCase);
                            var uninstKeyNameMatch = regex.Match(subKeyName);

                            if (!uninstKeyNameMatch.Groups[1].Success)
                            {
                                continue;
                            }

                            // The product code, without its braces, is converted to the packed
                            // form used as the subkey name under the installer Products key.
                            var winInstKeyName = ConvertUKeyNameToWIKeyName(uninstKeyNameMatch.Groups[1].Value);
                            var msiKey = msiReg.OpenSubKey(winInstKeyName);

                            // Trying to get a caption from the subkey opened
                            product.Caption = msiKey != null && msiKey.GetValue("ProductName") != null
                                ? msiKey.GetValue("ProductName").ToString()
                                : product.Caption;
                        }
                        retDictionary["InstalledSoftware"].Add(product);
                    }
                }
            }

            return retDictionary;
        }

        /// <summary>
        /// Uses the AddressWidth of the first Win32_Processor instance, which WMI reports as the
        /// operating system's address width. With no processor instance the method returns true, so
        /// the 64-bit view is also read. Query errors are not caught here.
        /// </summary>
        private static bool IsOs64Bit(ManagementScope scope)
        {
            var query = new ObjectQuery("SELECT AddressWidth FROM Win32_Processor");
            ManagementObjectSearcher searcher;
            if (scope != null)
            {
                searcher = new ManagementObjectSearcher(scope, query);
            }
            else
            {
                searcher = new ManagementObjectSearcher(query);
            }

            ManagementObject mo = searcher.Get().Cast<ManagementObject>().FirstOrDefault();
            // AddressWidth comes back from WMI as a boxed ushort, which is why it is unboxed with
            // that exact type.
            return mo == null || (ushort)mo["AddressWidth"] == 64;
        }

        /// <summary>
        /// Converts a product code without braces into its packed installer form. The first three
        /// dash-separated groups are reversed whole, and each later group has its adjacent
        /// character pairs swapped. For example, "12345678-9ABC-DEF0-1234-56789ABCDEF0" becomes
        /// "87654321CBA90FED21436587A9CBED0F". Groups after the third must have even length,
        /// because j + 1 is read for each pair.
        /// </summary>
        private static string ConvertUKeyNameToWIKeyName(string uninstallKeyName)
        {
            var uKeyParts = uninstallKeyName.Split('-');
            var wiKeyName = string.Empty;

            for (var i = 0; i < uKeyParts.Length; i++)
            {
                if (i < 3)
                {
                    wiKeyName += ReverseString(uKeyParts[i]);
                }
                else
                {
                    var uKeyPart = uKeyParts[i].ToCharArray();
                    for (int j = 0; j < uKeyPart.Length; j += 2)
                    {
                        wiKeyName += uKeyPart[j + 1] + "" + uKeyPart[j];
                    }
                }
            }

            return wiKeyName;
        }

        /// <summary>
        /// Reverses a string char by char. For example, "9ABC" becomes "CBA9".
        /// </summary>
        private static string ReverseString(string s)
        {
            var charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Skips null or empty values, so every lookup in this class that yields an empty string
        /// leaves the element out instead of writing an empty one. Elements are appended in call
        /// order.
        /// </summary>
        private static void AddElement(string name, string value, XmlDocument doc, XmlElement el)
        {
            if (!string.IsNullOrEmpty(value))
            {
                var xmlElement = doc.CreateElement(name);
                xmlElement.InnerText = value;
                el.AppendChild(xmlElement);
            }
        }

        /// <summary>
        /// Maps a Win32_Share type code to its label. For example, 0x80000000 gives "Disk Drive
        /// Admin". Any other code gives an empty string, so no Type element is written.
        /// </summary>
        private static string GetShareTypeString(uint shareType)
        {
            // See https://docs.microsoft.com/en-us/windows/desktop/CIMWin32Prov/win32-share
            switch (shareType)
            {
                case STYPE_DISKTREE:
                    return "Disk Drive";
                case STYPE_PRINTQ:
                    return "Print Queue";
                case STYPE_DEVICE:
                    return "Device";
                case STYPE_IPC:
                    return "IPC";
                case STYPE_DISKTREE_TEMPORARY:
                    return "Disk Drive Admin";
                case STYPE_PRINTQ_TEMPORARY:
                    return "Print Queue Admin";
                case STYPE_DEVICE_TEMPORARY:
                    return "Device Admin";
                case STYPE_IPC_TEMPORARY:
                    return "IPC Admin";
            }
            return "";
        }

        /// <summary>
        /// Maps the string in the DirectX Version registry value to a release label. Some labels
        /// accept two spellings: "4.09.00.0904" and "4.09.0000.0904" both give "9.0c". An unmatched
        /// value, or the empty string GetRegValue returns on failure, gives an empty string.
        /// </summary>
        private static string GetDirectXVersion(ManagementScope scope)
        {
            switch (GetRegValue(scope, @"SOFTWARE\Microsoft\DirectX", "Version"))
            {
                case "4.02.0095":
                    return "1.0";

                case "4.03.00.1096":
                    return "2.0";

                case "4.04.0068":
                case "4.04.0069":
                    return "3.0";

                case "4.05.00.0155":
                case "4.05.01.1721":
                case "4.05.01.1998":
                    return "5.0";

                case "4.06.02.0436":
                    return "6.0";

                case "4.07.00.0700":
                    return "7.0";

                case "4.07.00.0716":
                    return "7.0a";

                case "4.08.00.0400":
                    return "8.0";

                case "4.08.01.0881":
                case "4.08.01.0810":
                    return "8.1";

                case "4.09.0000.0900":
                case "4.09.00.0900":
                    return "9.0";

                case "4.09.00.0901":
                case "4.09.0000.0901":
                    return "9.0a";

                case "4.09.00.0902":
                case "4.09.0000.0902":
                    return "9.0b";

                case "4.09.00.0904":
                case "4.09.0000.0904":
                    return "9.0c";
            }
            return "";
        }

        /// <summary>
        /// Reads one string value through StdRegProv's GetStringValue method. No hive is passed, so
        /// it reads from HKEY_LOCAL_MACHINE. Each call creates a new provider object.
        /// </summary>
        private static string GetRegValue(ManagementScope scope, string subKeyName, string valueName)
        {
            ManagementClass provider;
            if (scope != null)
            {
                provider = new ManagementClass(scope, new ManagementPath(STD_REG_PROV), null);
            }
            else
            {
                provider = new ManagementClass(new ManagementPath(STD_REG_PROV), null);
            }

            try
            {
                ManagementBaseObject inputArgs = provider.GetMethodParameters("GetStringValue");
                inputArgs["sSubKeyName"] = subKeyName;
                inputArgs["sValueName"] = valueName;
                ManagementBaseObject outputParams = provider.InvokeMethod("GetStringValue", inputArgs, null);

                // When the value is missing or is not a string, sValue is null and ToString
                // throws. The catch below logs that and returns an empty string, so callers cannot
                // tell a missing value from a failed call.
                return outputParams["sValue"].ToString();
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occured in GetRegValue.");
                return string.Empty;
            }
        }
    }
}
