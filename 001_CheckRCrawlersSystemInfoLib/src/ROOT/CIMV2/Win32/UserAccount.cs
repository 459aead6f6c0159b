/*
 * Exposes one account's SID, name, description, status and password and disable flags from a
 * Win32_UserAccount object.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_UserAccount, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class UserAccount : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_UserAccount";

        public UserAccount(ManagementObject obj)
            : base(obj)
        {
        }

        public string SID => Get<string>("SID");
        public string Name => Get<string>("Name");
        public string Description => Get<string>("Description");
        public string Status => Get<string>("Status");
        /// <summary>
        /// Each flag reads false when WMI gives null or omits it, so false here can mean either the
        /// value or its absence.
        /// </summary>
        public bool PasswordExpires => Get<bool>("PasswordExpires");
        public bool PasswordRequired => Get<bool>("PasswordRequired");
        public bool PasswordChangeable => Get<bool>("PasswordChangeable");
        public bool Disabled => Get<bool>("Disabled");
    }
}
