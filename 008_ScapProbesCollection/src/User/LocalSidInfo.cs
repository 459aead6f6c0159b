using System.Collections.Generic;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.User
{
    /// <summary>
    /// Local ISidInfo that delegates every call to WindowsCommon on this machine; the remote
    /// counterpart is loaded from the target's remoting assembly.
    /// </summary>
    class LocalSidInfo : ISidInfo
    {
        /// <summary>
        /// Returns all users and groups
        /// </summary>
        /// <returns>List of SecurityPrincipal</returns>
        public List<SecurityPrincipal> FindAllSecurityPrincipals()
        {
            return WindowsCommon.FindAllSecurityPrincipals();
        }

        /// <summary>
        /// Returns users or groups in group
        /// </summary>
        /// <returns>List of users or groups in group</returns>
        public List<SecurityPrincipal> FindAllSecurityPrincipalsInGroup(string groupName, bool includeGroup, bool resolveGroup)
        {
            return WindowsCommon.FindAllSecurityPrincipalsInGroup(groupName, includeGroup, resolveGroup);
        }

        /// <summary>
        /// Returns "domain\name" by sid.
        /// </summary>
        public string GetFormattedNameFromSID(string sid)
        {
            return WindowsCommon.GetFormattedNameFromSID(sid);
        }

        /// <summary>
        /// Returns name of domain by name
        /// </summary>
        /// <param name="name">user or group name</param>
        /// <returns>name of domain</returns>
        public string GetDomainFromName(string name)
        {
            return WindowsCommon.GetDomainFromName(name);
        }

        /// <summary>
        /// Returns user or group sid by name.
        /// </summary>
        public string GetSidByName(string name)
        {
            return WindowsCommon.GetSidByName(name);
        }

        /// <summary>
        /// Check whether user of group with name exists on the system
        /// </summary>
        /// <param name="name">user or group name.</param>
        /// <returns>True if name exists</returns>
        public bool IsNameExists(string name)
        {
            return WindowsCommon.IsNameExists(name);
        }

        /// <summary>
        /// Check whether user or group with sid exists on the system
        /// </summary>
        public bool IsSidExists(string sid)
        {
            return WindowsCommon.IsSidExists(sid);
        }

        /// <summary>
        /// Check whether name is group
        /// </summary>
        /// <returns>True if group</returns>
        public bool IsGroup(string name)
        {
            return WindowsCommon.IsGroup(name);
        }

        /// <summary>
        /// Check whether sid is local.
        /// </summary>
        public bool IsSidLocal(string sid)
        {
            return WindowsCommon.IsSidLocal(sid);
        }

        /// <summary>
        /// A SID is resolved to its account name first, so enabled state comes from the user lookup
        /// by name.
        /// </summary>
        public bool IsSidEnabled(string sid)
        {
            return WindowsCommon.IsUserEnabled(WindowsCommon.GetNameBySid(sid));
        }
    }
}
