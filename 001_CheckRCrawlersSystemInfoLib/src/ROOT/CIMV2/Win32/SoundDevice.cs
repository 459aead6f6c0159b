using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_SoundDevice; SysInfoRetriever only imports it.
    /// </summary>
    internal class SoundDevice : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_SoundDevice";

        public SoundDevice(ManagementObject obj)
            : base(obj)
        {
        }
    }
}
