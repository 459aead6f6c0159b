/*
 * Exposes a BIOS object's Caption and Manufacturer as strings, looked up on each access from the
 * wrapped WMI object; either reads as null when WMI gives none.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_BIOS, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class BIOS : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_BIOS";

        public BIOS(ManagementObject obj)
            : base(obj)
        {
        }

        public string Caption => Get<string>("Caption");
        public string Manufacturer => Get<string>("Manufacturer");
    }
}
