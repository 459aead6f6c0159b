/*
 * Exposes a Win32_Group object's SID, name, description, domain and status as strings, each looked
 * up by case-insensitive property name per read and null when absent.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_Group, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class Group : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_Group";

        public Group(ManagementObject obj)
            : base(obj)
        {
        }

        public string SID => Get<string>("SID");
        public string Name => Get<string>("Name");
        public string Description => Get<string>("Description");
        public string Domain => Get<string>("Domain");
        public string Status => Get<string>("Status");
    }
}
