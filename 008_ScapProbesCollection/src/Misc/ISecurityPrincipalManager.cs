/*
 * Enumerates security principals and group members, checks names and group status, maps names to
 * SIDs and lists a principal's access tokens.
 */
using System.Collections.Generic;

namespace Scap.Probes.Collection.Misc
{
    interface ISecurityPrincipalManager
    {
        IEnumerable<SecurityPrincipal> GetAllSecurityPrincipals();

        IEnumerable<SecurityPrincipal> GetAllSecurityPrincipalsInGroup(string groupName, bool includeGroup, bool resolveGroup);

        bool IsNameExists(string name);

        bool IsGroup(string name);

        string GetSidByName(string name);

        IEnumerable<string> GetAccessTokens(SecurityPrincipal securityPrincipal);
    }
}
