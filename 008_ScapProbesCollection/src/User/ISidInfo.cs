/*
 * Declares lookups between security identifiers and account names: listing security principals,
 * optionally within one group, resolving names, SIDs and domains, and testing whether a name or
 * SID exists, is a group, is local or is enabled.
 */
using System.Collections.Generic;
using System.Management;
using Scap.Probes.Win32;
using NLog;

namespace Scap.Probes.Collection.User
{
    public interface ISidInfo
    {
        List<SecurityPrincipal> FindAllSecurityPrincipals();
        List<SecurityPrincipal> FindAllSecurityPrincipalsInGroup(string groupName, bool includeGroup, bool resolveGroup);
        string GetFormattedNameFromSID(string sid);
        string GetDomainFromName(string name);
        string GetSidByName(string name);
        bool IsNameExists(string name);
        bool IsSidExists(string sid);
        bool IsGroup(string name);
        bool IsSidLocal(string sid);
        bool IsSidEnabled(string sid);
    }
}
