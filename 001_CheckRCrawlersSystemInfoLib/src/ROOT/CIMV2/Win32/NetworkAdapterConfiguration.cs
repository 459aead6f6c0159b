/*
 * Exposes one adapter configuration's IP settings from a Win32_NetworkAdapterConfiguration object;
 * the array properties come back as WMI's own string arrays.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_NetworkAdapterConfiguration, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class NetworkAdapterConfiguration : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_NetworkAdapterConfiguration";

        public NetworkAdapterConfiguration(ManagementObject obj)
            : base(obj)
        {
        }

        public string Caption => Get<string>("Caption");
        public bool IPEnabled => Get<bool>("IPEnabled");
        /// <summary>
        /// Each array property reads as null, not an empty array, when WMI gives no value, so
        /// callers must check before indexing or enumerating.
        /// </summary>
        public string[] IPAddress => Get<string[]>("IPAddress");
        public string[] IPSubnet => Get<string[]>("IPSubnet");
        public string[] DefaultIPGateway => Get<string[]>("DefaultIPGateway");
        public string[] DNSServerSearchOrder => Get<string[]>("DNSServerSearchOrder");
        public string MACAddress => Get<string>("MACAddress");
        public string DNSHostName => Get<string>("DNSHostName");
    }
}
