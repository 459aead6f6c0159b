/*
 * Implements IUserInfo for the local machine by forwarding each call unchanged to the matching
 * static helper in WindowsCommon, adding no caching, checks or state of its own.
 */
using System.Collections.Generic;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.User
{
    class LocalUserInfo : IUserInfo
    {
        public List<string> FindAllUsers()
        {
            return WindowsCommon.FindAllUsers();
        }

        public bool IsNameExists(string name)
        {
            return WindowsCommon.IsNameExists(name);
        }

        public bool IsUserEnabled(string userName)
        {
            return WindowsCommon.IsUserEnabled(userName);
        }

        public List<string> GetAllUserGroups(string userName)
        {
            return WindowsCommon.GetAllUserGroups(userName);
        }

        public uint? GetUserLastLogin(string userName)
        {
            return WindowsCommon.GetUserLastLogin(userName);
        }
    }
}
