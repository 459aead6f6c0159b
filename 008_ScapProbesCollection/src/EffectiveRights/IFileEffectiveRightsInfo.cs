/*
 * Lookups the file effective-rights probers need: SID and name conversion, existence and group
 * checks, the SIDs listed on an object, and the access mask for one object and SID.
 */
using System.Collections.Generic;

namespace Scap.Probes.Collection.EffectiveRights
{
    interface IFileEffectiveRightsInfo
    {
        uint GetEffectivePermissionsAccessMask(string objectName, string sid);

        List<SecurityPrincipal> FindAllSecurityPrincipalsInGroup(string groupName, bool includeGroup, bool resolveGroup);

        string GetFormattedNameFromSid(string sid);

        bool IsGroup(string name);

        bool IsSidExists(string sid);

        bool IsNameExists(string name);

        string GetNameBySid(string sid);

        string GetSidByName(string name);

        List<string> GetAllSidsFromObject(string objectName);
    }
}
