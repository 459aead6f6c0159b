/*
 * Exposes host name, domain membership and domain role of the computer from one
 * Win32_ComputerSystem object; PartOfDomain reads false when WMI gives no value.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_ComputerSystem, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class ComputerSystem : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_ComputerSystem";

        public ComputerSystem(ManagementObject obj)
            : base(obj)
        {
        }

        public string DNSHostName => Get<string>("DNSHostName");
        public bool PartOfDomain => Get<bool>("PartOfDomain");
        public string Domain => Get<string>("Domain");
        public string Name => Get<string>("Name");
        public DomainRoleValues DomainRole => GetEnum("DomainRole", DomainRoleValues.NULL_ENUM_VALUE);

        public enum DomainRoleValues
        {
            Standalone_Workstation = 0,
            Member_Workstation = 1,
            Standalone_Server = 2,
            Member_Server = 3,
            Backup_Domain_Controller = 4,
            Primary_Domain_Controller = 5,
            /// <summary>
            /// Six marks a missing value because 0 already means Standalone_Workstation; relying on
            /// default(T) would make an absent role look like a standalone workstation.
            /// </summary>
            NULL_ENUM_VALUE = 6
        }
    }
}
