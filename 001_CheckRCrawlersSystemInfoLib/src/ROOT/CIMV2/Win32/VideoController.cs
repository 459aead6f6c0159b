/*
 * Exposes one display adapter's device ID, names, memory, mode and driver details from a
 * Win32_VideoController object.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_VideoController, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class VideoController : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_VideoController";

        public VideoController(ManagementObject obj)
            : base(obj)
        {
        }

        public string PNPDeviceID => Get<string>("PNPDeviceID");
        public string Caption => Get<string>("Caption");
        public string VideoProcessor => Get<string>("VideoProcessor");
        /// <summary>
        /// AdapterRAM is a uint32 in bytes and reads 0 when absent.
        /// </summary>
        public uint AdapterRAM => Get<uint>("AdapterRAM");
        public string InstalledDisplayDrivers => Get<string>("InstalledDisplayDrivers");
        public string VideoModeDescription => Get<string>("VideoModeDescription");
        /// <summary>
        /// Turned from DMTF text into local time by GetDate; empty text gives DateTime.MinValue.
        /// </summary>
        public System.DateTime DriverDate => GetDate("DriverDate");
        public string DriverVersion => Get<string>("DriverVersion");
    }
}
