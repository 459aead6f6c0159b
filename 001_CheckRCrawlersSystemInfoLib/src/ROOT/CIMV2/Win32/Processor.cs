/*
 * Exposes one processor's device ID, name, description, manufacturer and maximum clock speed from
 * a Win32_Processor object; MaxClockSpeed is in megahertz and reads 0 when WMI gives none.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_Processor, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class Processor : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_Processor";

        public Processor(ManagementObject obj)
            : base(obj)
        {
        }

        public string DeviceID => Get<string>("DeviceID");
        public string Name => Get<string>("Name");
        public string Description => Get<string>("Description");
        public string Manufacturer => Get<string>("Manufacturer");
        public uint MaxClockSpeed => Get<uint>("MaxClockSpeed");
    }
}
