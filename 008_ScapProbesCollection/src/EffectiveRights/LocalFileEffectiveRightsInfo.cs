/*
 * Implements IFileEffectiveRightsInfo for the local machine by forwarding every call to
 * WindowsCommon. Calls that take an object name pass the file object type.
 */
using System.Collections.Generic;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.EffectiveRights
{
    internal class LocalFileEffectiveRightsInfo : IFileEffectiveRightsInfo
    {
        public uint GetEffectivePermissionsAccessMask(string objectName, string sid)
        {
            // Convert.ToUInt32 checks the range, so a value outside the uint range throws
            // OverflowException instead of wrapping around.
            return System.Convert.ToUInt32(
                WindowsCommon.GetEffectivePermissionsAccessMask(SE_OBJECT_TYPE.SE_FILE_OBJECT, objectName, sid));
        }

        public List<string> GetAllSidsFromObject(string objectName)
        {
            return WindowsCommon.GetAllSidsFromObject(SE_OBJECT_TYPE.SE_FILE_OBJECT, objectName);
        }
        
        public List<SecurityPrincipal> FindAllSecurityPrincipalsInGroup(string groupName, bool includeGroup,bool resolveGroup)
        {
            return WindowsCommon.FindAllSecurityPrincipalsInGroup(groupName, includeGroup, resolveGroup);
        }

        public string GetFormattedNameFromSid(string sid)
        {
            return WindowsCommon.GetFormattedNameFromSID(sid);
        }

        public bool IsGroup(string name)
        {
            return WindowsCommon.IsGroup(name);
        }

        public bool IsSidExists(string sid)
        {
            return WindowsCommon.IsSidExists(sid);
        }
        
        public bool IsNameExists(string name)
        {
            return WindowsCommon.IsNameExists(name);
        }

        public string GetNameBySid(string sid)
        {
            return WindowsCommon.GetNameBySid(sid);
        }

        public string GetSidByName(string name)
        {
            return WindowsCommon.GetSidByName(name);
        }
    }
}
