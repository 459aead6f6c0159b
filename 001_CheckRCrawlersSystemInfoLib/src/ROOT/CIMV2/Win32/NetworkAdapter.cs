/*
 * Exposes one network adapter's names, device ID, MAC address and connection status from a
 * Win32_NetworkAdapter object.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_NetworkAdapter, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class NetworkAdapter : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_NetworkAdapter";

        public NetworkAdapter(ManagementObject obj)
            : base(obj)
        {
        }

        public string Caption => Get<string>("Caption");
        /// <summary>
        /// Kept as the raw uint16 code, not an enum; a null or absent status reads as 0, the same
        /// as a real code 0.
        /// </summary>
        public ushort NetConnectionStatus => Get<ushort>("NetConnectionStatus");
        public string DeviceID => Get<string>("DeviceID");
        public string MACAddress => Get<string>("MACAddress");
        public string Name => Get<string>("Name");
        public string Manufacturer => Get<string>("Manufacturer");
    }
}
