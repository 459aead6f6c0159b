/*
 * Exposes a volume's name, description, file system and volume serial number as strings from one
 * Win32_LogicalDisk object; a property WMI leaves null, or a select list omits, reads as null.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_LogicalDisk, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class LogicalDisk : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_LogicalDisk";

        public LogicalDisk(ManagementObject obj)
            : base(obj)
        {
        }

        public string Name => Get<string>("Name");
        public string Description => Get<string>("Description");
        public string FileSystem => Get<string>("FileSystem");
        public string VolumeSerialNumber => Get<string>("VolumeSerialNumber");
    }
}
