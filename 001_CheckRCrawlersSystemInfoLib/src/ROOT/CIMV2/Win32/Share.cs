/*
 * Exposes one share's name, caption, path and type from a Win32_Share object; Type stays the raw
 * uint code, 0 when absent.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_Share, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class Share : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_Share";

        public Share(ManagementObject obj)
            : base(obj)
        {
        }

        public string Name => Get<string>("Name");
        public string Caption => Get<string>("Caption");
        /// <summary>
        /// Named Path0 but reads the WMI property Path.
        /// </summary>
        public string Path0 => Get<string>("Path");
        public uint Type => Get<uint>("Type");
    }
}
