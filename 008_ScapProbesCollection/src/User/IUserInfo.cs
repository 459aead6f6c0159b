/*
 * Declares queries over user accounts: listing users and their groups, checking whether a name
 * exists or a user is enabled, and reading the last login.
 */
using System.Collections.Generic;

namespace Scap.Probes.Collection.User
{
    public interface IUserInfo
    {
        List<string> FindAllUsers();
        bool IsNameExists(string name);
        bool IsUserEnabled(string userName);
        List<string> GetAllUserGroups(string userName);

        uint? GetUserLastLogin(string userName);
    }
}
