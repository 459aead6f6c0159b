/*
 * Exposes one physical disk's identity strings and its size from a Win32_DiskDrive object, each
 * read from the wrapped object on access.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_DiskDrive, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class DiskDrive : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_DiskDrive";

        public DiskDrive(ManagementObject obj)
            : base(obj)
        {
        }

        public string PNPDeviceID => Get<string>("PNPDeviceID");
        public string Model => Get<string>("Model");
        public string Caption => Get<string>("Caption");
        public string InterfaceType => Get<string>("InterfaceType");
        public string Manufacturer => Get<string>("Manufacturer");
        public string SerialNumber => Get<string>("SerialNumber");
        /// <summary>
        /// Size is in bytes; a null or absent value reads as 0, so a zero here does not prove an
        /// empty disk.
        /// </summary>
        public ulong Size => Get<ulong>("Size");
    }
}
