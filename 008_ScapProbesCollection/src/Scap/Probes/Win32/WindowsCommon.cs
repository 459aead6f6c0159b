/*
 * Wraps Win32 account, security-descriptor, privilege and policy calls in static helpers that work
 * on SID strings and DOMAIN\name strings. Names and SIDs convert both ways through the private
 * LookupAccountName and LookupAccountSid helpers. The enumeration methods reuse those helpers to
 * turn raw Net API buffers into formatted names. FindAllSecurityPrincipals builds on all of this:
 * it merges well-known SIDs, local users, and local and global groups with their members into one
 * list, then adds fixed SIDs according to the OS version. The access-mask methods read descriptors
 * through GetNamedSecurityInfo, AuthZ or the registry ACL classes. Native buffers are released
 * inside the method that obtains them, except those from GetSidPtrFromString and String2LSAUS,
 * whose callers own the returned memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using NLog;

namespace Scap.Probes.Win32
{
    internal class WindowsCommon
    {
        /// <summary>
        /// Shared by the static methods for warnings that do not stop the operation, such as a
        /// failed name lookup that has a fallback, or a temporary file that cannot be deleted.
        /// </summary>
        protected static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// SID string of the all-services group; GetSidByName, GetNameBySid and
        /// GetFormattedNameFromSID answer for it from these constants without any native lookup.
        /// </summary>
        public const string ALL_SERVICE_SID = "S-1-5-80-0";

        /// <summary>
        /// Returned by GetFormattedNameFromSID for ALL_SERVICE_SID, and used as the name in the
        /// fallback branch of FindAllSecurityPrincipals.
        /// </summary>
        public const string ALL_SERVICE_FORMATTED_NAME = @"NT SERVICE\ALL SERVICES";

        /// <summary>
        /// Account part on its own; GetNameBySid returns it for ALL_SERVICE_SID, and
        /// GetDomainFromName maps this exact name to ALL_SERVICE_DOMAIN.
        /// </summary>
        public const string ALL_SERVICE_NAME = @"ALL SERVICES";

        /// <summary>
        /// Domain part; GetSidByName maps this exact, case-sensitive string to ALL_SERVICE_SID.
        /// </summary>
        public const string ALL_SERVICE_DOMAIN = @"NT SERVICE";

        /// <summary>
        /// Added as a group by FindAllSecurityPrincipals when the OS major version is above 5 and
        /// no entry with this SID exists yet; its name comes from a native lookup, with no fallback
        /// name.
        /// </summary>
        public const string WDI_SERVICE_HOST = "S-1-5-80-3139157870-2983391045-3678747466-658725712-1809340420";

        /// <summary>
        /// Added as a group at the end of FindAllSecurityPrincipals on every OS version, unless an
        /// entry with this SID is already present.
        /// </summary>
        public const string BUILTIN_SID = "S-1-5-32";

        /// <summary>
        /// Added as a group on versions at or above Win8Server2012Version, with a fixed fallback
        /// name if the lookup throws.
        /// </summary>
        public const string VIRTUAL_MACHINE_SID = "S-1-5-83-0";

        /// <summary>
        /// Added as a group on versions at or above Win10Version1803, unless it is already present.
        /// </summary>
        public const string DEVICE_OWNERS_SID = "S-1-5-32-583";

        /// <summary>
        /// Compared with Environment.OSVersion.Version. This value has no build part (its build is
        /// -1), so every 6.2.x version, such as 6.2.9200, compares greater or equal.
        /// </summary>
        public static readonly Version Win8Server2012Version = new Version(6, 2);

        /// <summary>
        /// Includes a build number, so 10.0.17133 is below it, while 10.0.17134 and every later
        /// build pass the &gt;= test.
        /// </summary>
        public static readonly Version Win10Version1803 = new Version(10, 0, 17134);

        /// <summary>
        /// Resolves an account name, bare or DOMAIN\name, to its SID string.
        /// </summary>
        public static string GetSidByName(string name)
        {
            // Only this exact domain string is special-cased; every other name, including NT
            // SERVICE\ALL SERVICES, goes through LookupAccountName.
            if (name == ALL_SERVICE_DOMAIN)
            {
                return ALL_SERVICE_SID;
            }

            // Converts the binary SID from GetSIDBytesFromName into its S-1-... string form; an
            // unknown name makes GetSIDBytesFromName throw Win32Exception, and that exception
            // propagates.
            return new SecurityIdentifier(GetSIDBytesFromName(name), 0).ToString();
        }

        /// <summary>
        /// Returns only the account part of the lookup and discards the domain, so a domain user
        /// comes back as bob rather than CORP\bob; GetFormattedNameFromSID gives the prefixed form.
        /// </summary>
        public static string GetNameBySid(string sid)
        {
            // All structure is NT SERVICE<username>, Service Isolation Host.
            // But recognized as local.
            if (sid == ALL_SERVICE_SID)
            {
                return ALL_SERVICE_NAME;
            }

            String domain;
            String accountName;
            // ConvertStringSidToSid allocates the binary SID, and it is released with FreeHGlobal
            // after the lookup; a malformed SID string throws before anything is allocated.
            var sidPtr = GetSidPtrFromString(sid);
            GetDomainAndNameFromSIDPtr(sidPtr, out domain, out accountName);
            Marshal.FreeHGlobal(sidPtr);

            return accountName;
        }

        /// <summary>
        /// Groups and the three special service names are checked by SID lookup, and every other
        /// account through NetUserGetInfo; any exception yields false instead of propagating.
        /// </summary>
        public static bool IsNameExists(string name)
        {
            IntPtr userInfo = IntPtr.Zero;
            try
            {
                // IsGroup runs first and throws for a name LookupAccountName cannot resolve; the
                // catch turns that into false.
                if (IsGroup(name) || String.Compare(name, "SYSTEM", true) == 0 ||
                    String.Compare(name, "система", true) == 0 ||
                    String.Compare(name, "NETWORK SERVICE", true) == 0)
                {
                    return GetSIDBytesFromName(name).Length > 0;
                }

                // Info level 23 serves only as an existence probe here: a zero status means the
                // account was found. The domain prefix is stripped first, so CORP\bob is probed as
                // bob on the local machine, since the server argument is null.
                return NativeMethods.NetUserGetInfo(null, GetUnFormattedName(name), 23, out userInfo) == 0;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Runs on every path, including the early return and the catch, when userInfo may
                // still be IntPtr.Zero.
                NativeMethods.NetApiBufferFree(userInfo);
            }
        }

        /// <summary>
        /// A SID counts as existing when LookupAccountSid returns a non-empty domain or account
        /// name; a malformed string or a failed lookup throws inside the try and is reported as
        /// false.
        /// </summary>
        public static bool IsSidExists(string sid)
        {
            var sidPtr = IntPtr.Zero;
            try
            {
                String domain;
                String accountName;
                sidPtr = GetSidPtrFromString(sid);
                GetDomainAndNameFromSIDPtr(sidPtr, out domain, out accountName);

                return !String.IsNullOrEmpty(domain) || !String.IsNullOrEmpty(accountName);
            }
            catch
            {
                return false;
            }
            finally
            {
                // sidPtr stays IntPtr.Zero if ConvertStringSidToSid threw, so the finally frees
                // either the converted SID or a zero pointer.
                Marshal.FreeHGlobal(sidPtr);
            }
        }

        /// <summary>
        /// A SID is local when the lookup gives no domain, or a domain equal to the machine name
        /// compared case-insensitively. For example, MYPC\bob on host mypc is local, while CORP\bob
        /// and NT AUTHORITY accounts are not. A lookup failure returns false, so GetAllUserGroups
        /// treats an unresolvable SID as a domain account.
        /// </summary>
        public static bool IsSidLocal(string sid)
        {
            var sidPtr = IntPtr.Zero;
            try
            {
                String domain;
                String accountName;
                sidPtr = GetSidPtrFromString(sid);
                GetDomainAndNameFromSIDPtr(sidPtr, out domain, out accountName);

                return String.IsNullOrEmpty(domain) || String.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(sidPtr);
            }
        }

        /// <summary>
        /// Uses the same lookup as GetNameBySid but returns the display form from GetFormattedName,
        /// for example CORP\bob, or Administrators for BUILTIN\Administrators.
        /// </summary>
        public static string GetFormattedNameFromSID(string sid)
        {
            if (sid == ALL_SERVICE_SID)
            {
                return ALL_SERVICE_FORMATTED_NAME;
            }

            var sidPtr = GetSidPtrFromString(sid);
            var name = GetFormattedName(sidPtr);
            Marshal.FreeHGlobal(sidPtr);

            return name;
        }

        /// <summary>
        /// Returns the text before the first backslash when there is one, so CORP\bob gives CORP;
        /// otherwise it resolves the name to a SID and back to read the domain the system reports.
        /// </summary>
        public static string GetDomainFromName(string name)
        {
            if (name.Contains(@"\"))
            {
                return name.Substring(0, name.IndexOf(@"\"));
            }

            // All structure is NT SERVICE<username>, Service Isolation Host.
            // But recognized as local.
            if (name == ALL_SERVICE_NAME)
            {
                return ALL_SERVICE_DOMAIN;
            }

            // The SID bytes are copied into unmanaged memory because GetDomainAndNameFromSIDPtr
            // takes a pointer. The block is freed after the lookup, and an unknown name throws
            // from GetSIDBytesFromName before anything is allocated.
            var sidBytes = GetSIDBytesFromName(name);
            var sidPtr = Marshal.AllocHGlobal(sidBytes.Length);
            Marshal.Copy(sidBytes, 0, sidPtr, sidBytes.Length);

            String localDomain;
            String accountName;
            GetDomainAndNameFromSIDPtr(sidPtr, out localDomain, out accountName);
            Marshal.FreeHGlobal(sidPtr);

            return localDomain;
        }

        /// <summary>Checks whether the specified account name is a group</summary>
        public static bool IsGroup(string name)
        {
            // The first call passes a null SID buffer and zero lengths, so LookupAccountName only
            // reports the sizes it needs; this call is expected to fail, and its result is
            // ignored.
            int sidBytesLength = 0;
            var domainName = new StringBuilder();
            int domainLength = 0;
            int sidType = 0;
            NativeMethods.LookupAccountName(null, name, null, ref sidBytesLength, domainName, ref domainLength, ref sidType);
            // The buffers are sized from the first call. For an unknown name both lengths stay 0,
            // and the second call then fails with a nonzero error, which throws.
            domainName = new StringBuilder(domainLength);
            byte[] sidBytes = new byte[sidBytesLength];

            if (!NativeMethods.LookupAccountName(null, name, sidBytes, ref sidBytesLength, domainName, ref domainLength, ref sidType))
            {
                int lastWin32Error = Marshal.GetLastWin32Error();
                if (lastWin32Error != 0)
                {
                    throw new Win32Exception(lastWin32Error);
                }
            }

            // Alias, well-known group and group SID types count as groups; users and every other
            // SID type return false.
            switch (sidType)
            {
                case (int)SID_NAME_USE.SidTypeAlias:
                case (int)SID_NAME_USE.SidTypeWellKnownGroup:
                case (int)SID_NAME_USE.SidTypeGroup:
                    // If these names come back with a group SID type, they are still reported as
                    // non-groups, so callers treat them as users. FindAllSecurityPrincipalsInGroup
                    // applies the same exception.
                    if (String.Compare(name, "SYSTEM", true) == 0 ||
                        String.Compare(name, "система", true) == 0)
                    {
                        return false;
                    }

                    if (String.Compare(name, "NETWORK SERVICE", true) == 0)
                    {
                        return false;
                    }

                    return true;
            }

            return false;
        }

        /// <summary>
        /// Collects a user's group names. For a non-local account it first takes the global groups
        /// from NetUserGetGroups; in every case it then adds the local groups from
        /// NetUserGetLocalGroups. The two lists are concatenated without removing duplicates, and
        /// any nonzero status throws Win32Exception.
        /// </summary>
        public static List<String> GetAllUserGroups(String userName)
        {
            var result = new List<String>();

            int entriesRead;
            int totalEntries;
            IntPtr lookupResult;

            // Domain user.
            if (
                !IsSidLocal(GetSidByName(userName)))
            {
                // Level 0 with a preferred maximum of 1024 bytes; only the entriesRead entries
                // returned by this single call are read.
                int returnType = NativeMethods.NetUserGetGroups(null, GetUnFormattedName(userName), 0, out lookupResult,
                    1024u, out entriesRead, out totalEntries);

                if (returnType != 0)
                {
                    throw new Win32Exception(returnType);
                }

                if (entriesRead > 0)
                {
                    var groupInfos = new LOCALGROUP_USERS_INFO_0[entriesRead];

                    var item = lookupResult;

                    for (var i = 0; i < entriesRead; i++)
                    {
                        groupInfos[i] = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(item, typeof(LOCALGROUP_USERS_INFO_0));
                        // Advances by the marshalled size of one struct, so the pointer walks the
                        // returned array entry by entry.
                        item += Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));

                        result.Add(groupInfos[i].groupname);
                    }
                }

                // Freed only on this branch, after the names have been copied into managed
                // strings.
                NativeMethods.NetApiBufferFree(lookupResult);
            }

            int level = 0;

            // Output all groups association.
            int returnValue = NativeMethods.NetUserGetLocalGroups(null, userName, level, 0, out lookupResult,
                1024, out entriesRead, out totalEntries);

            // If user not found - exit.
            if (returnValue != 0)
            {
                throw new Win32Exception(returnValue);
            }

            if (entriesRead > 0)
            {
                var groupInfos = new LOCALGROUP_USERS_INFO_0[entriesRead];

                var item = lookupResult;

                for (var i = 0; i < entriesRead; i++)
                {
                    groupInfos[i] = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(item, typeof(LOCALGROUP_USERS_INFO_0));
                    item += Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));

                    result.Add(groupInfos[i].groupname);
                }
            }

            // Freed after a zero status even when no entries were read.
            NativeMethods.NetApiBufferFree(lookupResult);

            return result;
        }

        /// <summary>
        /// Lists local user accounts as formatted names. Return 234 is handled as a partial page:
        /// the entries read are kept, the buffer is freed and the call repeated from the resume
        /// handle. Return 0 ends the loop, and any other code throws.
        /// </summary>
        public static List<String> FindAllUsers()
        {
            var result = new List<String>();
            // The resume handle is an unmanaged int set to 0, so NetUserEnum starts at the first
            // account and writes its position back for the next call.
            var resumeHandle = Marshal.AllocHGlobal(sizeof(int));
            Marshal.WriteInt32(resumeHandle, 0);

            while (true)
            {
                int entriesRead;
                int totalEntries;
                IntPtr lookupResult;

                // Level 0 returns USER_INFO_0 records, and -1 leaves the buffer size to the API.
                var returnType = NativeMethods.NetUserEnum(null, 0, 2, out lookupResult, -1, out entriesRead,
                    out totalEntries, resumeHandle);

                switch (returnType)
                {
                    case 0:
                    case 234:
                        var item = lookupResult;

                        for (var i = 0; i < entriesRead; i++)
                        {
                            var userInfo = (USER_INFO_0)Marshal.PtrToStructure(item, typeof(USER_INFO_0));
                            item += Marshal.SizeOf(typeof(USER_INFO_0));

                            // Each user name is resolved to a SID and back, so the list holds
                            // display names such as MYPC\bob; a name that cannot be resolved
                            // throws out of the loop.
                            result.Add(GetFormattedName(userInfo.usri0_name));
                        }

                        NativeMethods.NetApiBufferFree(lookupResult);

                        // Code 234 loops to fetch the next page using the updated resume handle;
                        // only on 0 is the handle freed and the list returned.
                        if (returnType == 234)
                        {
                            continue;
                        }

                        Marshal.FreeHGlobal(resumeHandle);
                        return result;

                    default:
                        Marshal.FreeHGlobal(resumeHandle);
                        throw new Win32Exception(returnType);
                }
            }
        }

        public static List<String> FindAllGroups()
        {
            var result = new List<String>();

            int entriesRead;
            int totalEntries;
            IntPtr lookupResult;

            // Local groups come from a single NetLocalGroupEnum call with no resume handle, so
            // only the entries of that call are added.
            var returnType = NativeMethods.NetLocalGroupEnum(null, 0, out lookupResult, -1,
                out entriesRead, out totalEntries, IntPtr.Zero);

            if (0 != returnType)
            {
                throw new Win32Exception(returnType);
            }

            var item = lookupResult;

            for (var i = 0; i < entriesRead; i++)
            {
                var groupInfo = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(item, typeof(LOCALGROUP_USERS_INFO_0));
                item += Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0));
                // Null names are skipped. Each kept name is turned into its display form, so
                // Administrators stays bare because its domain is BUILTIN.
                if (groupInfo.groupname != null)
                {
                    result.Add(GetFormattedName(groupInfo.groupname));
                }
            }

            NativeMethods.NetApiBufferFree(lookupResult);

            // Global groups are read page by page; this resume handle is pointer-sized and zeroed
            // before the first NetGroupEnum call.
            var resumeHandle = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(resumeHandle, IntPtr.Zero);
            while (true)
            {
                var globalReturnType = NativeMethods.NetGroupEnum(null, 0, out lookupResult, -1,
                    out entriesRead, out totalEntries, resumeHandle);

                // 234 is accepted here as a partial page and the call is repeated from the resume
                // handle. Other codes throw.
                if (globalReturnType != 234 && globalReturnType != 0)
                {
                    Marshal.FreeHGlobal(resumeHandle);
                    throw new Win32Exception(globalReturnType);
                }

                var globalItem = lookupResult;

                for (var i = 0; i < entriesRead; i++)
                {
                    var groupInfo = (GROUP_INFO_0)Marshal.PtrToStructure(globalItem, typeof(GROUP_INFO_0));
                    globalItem += Marshal.SizeOf(typeof(GROUP_INFO_0));
                    // Global names already present from the local pass are not added again;
                    // GetFormattedName runs twice per entry, once for the check and once for the
                    // add.
                    if (!result.Contains(GetFormattedName(groupInfo.grpi0_name)))
                    {
                        result.Add(GetFormattedName(groupInfo.grpi0_name));
                    }
                }

                // On 234 the page buffer is freed here before looping; on 0 the loop breaks and
                // the last buffer is freed after it, so each successful page is freed once.
                if (globalReturnType == 234)
                {
                    NativeMethods.NetApiBufferFree(lookupResult);
                    continue;
                }

                break;

            }

            NativeMethods.NetApiBufferFree(lookupResult);
            Marshal.FreeHGlobal(resumeHandle);

            return result;
        }

        /// <summary>
        /// Lists a group's members as SecurityPrincipal entries, first through NetGroupGetUsers and
        /// then through NetLocalGroupGetMembers. includeGroup adds nested groups themselves, and
        /// resolveGroup recurses into them with resolveGroup always true. SIDs are checked against
        /// the list before each single add, but recursive results are appended as returned, so
        /// FindAllSecurityPrincipals filters by SID again when it merges them.
        /// </summary>
        public static List<SecurityPrincipal> FindAllSecurityPrincipalsInGroup(String groupName, bool includeGroup, bool resolveGroup)
        {
            var result = new List<SecurityPrincipal>();

            // Both Net calls take the bare group name, so CORP\Admins is queried as Admins.
            groupName = GetUnFormattedName(groupName);

            IntPtr lookupResult;
            int entriesRead;
            int totalEntries;
            NativeMethods.NetGroupGetUsers(
                null,
                groupName,
                0,
                out lookupResult,
                -1,
                out entriesRead,
                out totalEntries,
                IntPtr.Zero);

            var user = lookupResult;

            for (int i = 0; i < totalEntries; i++)
            {
                var userInfo = (USER_INFO_0)Marshal.PtrToStructure(user, typeof(USER_INFO_0));
                user += Marshal.SizeOf(typeof(USER_INFO_0));

                // Both the display name and the SID here come from name lookups on the returned
                // user name; an unresolvable name throws.
                String name = GetFormattedName(userInfo.usri0_name);
                String sid = GetSidByName(userInfo.usri0_name);

                // IsGroup receives the formatted name, and an exception from its lookup leaves
                // this method.
                if (IsGroup(name))
                {
                    // To avoid multiple group entries
                    if (includeGroup && !result.Any(r => r.Sid == sid))
                    {
                        result.Add(
                            new SecurityPrincipal()
                            {
                                IsUser = false,
                                Name = name,
                                Sid = sid
                            });
                    }

                    if (resolveGroup)
                    {
                        result.AddRange(FindAllSecurityPrincipalsInGroup(name, includeGroup, true));
                    }
                }
                else
                {
                    if (!result.Any(r => r.Sid == sid))
                    {
                        result.Add(
                            new SecurityPrincipal()
                            {
                                IsUser = true,
                                Name = name,
                                Sid = sid
                            });
                    }
                }
            }

            NativeMethods.NetApiBufferFree(lookupResult);

            // Level 1 returns LOCALGROUP_MEMBERS_INFO_1 records, which carry a binary SID and a
            // SID usage code, so names and SIDs here come from the SID pointer rather than from a
            // name lookup.
            NativeMethods.NetLocalGroupGetMembers(
                null,
                groupName,
                1,
                out lookupResult,
                -1,
                out entriesRead,
                out totalEntries,
                IntPtr.Zero);

            var item = lookupResult;

            for (int i = 0; i < entriesRead; i++)
            {
                var groupInfo = (LOCALGROUP_MEMBERS_INFO_1)Marshal.PtrToStructure(item, typeof(LOCALGROUP_MEMBERS_INFO_1));
                item += Marshal.SizeOf(typeof(LOCALGROUP_MEMBERS_INFO_1));

                // User
                if (groupInfo.lgrmi1_sidusage == 1)
                {
                    String name = GetFormattedName(groupInfo.lgrmi1_sid);
                    String sid = GetSidString(groupInfo.lgrmi1_sid);

                    if (!result.Any(r => r.Sid == sid))
                    {
                        result.Add(
                            new SecurityPrincipal()
                            {
                                IsUser = true,
                                Name = name,
                                Sid = sid
                            });
                    }
                }

                // Group
                if (groupInfo.lgrmi1_sidusage == 2)
                {
                    String name = GetFormattedName(groupInfo.lgrmi1_sid);
                    String sid = GetSidString(groupInfo.lgrmi1_sid);

                    // To avoid multiple group entries
                    if (includeGroup && !result.Any(r => r.Sid == sid))
                    {
                        result.Add(
                            new SecurityPrincipal()
                            {
                                IsUser = false,
                                Name = name,
                                Sid = sid
                            });
                    }

                    if (resolveGroup)
                    {
                        result.AddRange(FindAllSecurityPrincipalsInGroup(name, includeGroup, true));
                    }
                }

                // Wellknown Group
                if (groupInfo.lgrmi1_sidusage == 5)
                {
                    String name = GetFormattedName(groupInfo.lgrmi1_sid);
                    String sid = GetSidString(groupInfo.lgrmi1_sid);

                    // SYSTEM and NETWORK SERVICE are wellknown groups but have to be recognized as users
                    if (String.Compare(name, "SYSTEM", true) != 0 &&
                        String.Compare(name, "система", true) != 0 &&
                        String.Compare(name, "NETWORK SERVICE", true) != 0)
                    {
                        // To avoid multiple group entries
                        if (includeGroup && !result.Any(r => r.Sid == sid))
                        {
                            result.Add(
                            new SecurityPrincipal()
                            {
                                IsUser = false,
                                Name = name,
                                Sid = sid
                            });
                        }

                        if (resolveGroup)
                        {
                            // Recursion passes the formatted name, which the recursive call strips
                            // back to the bare name before its Net calls.
                            result.AddRange(FindAllSecurityPrincipalsInGroup(name, includeGroup, true));
                        }
                    }
                    else
                    {
                        if (!result.Any(r => r.Sid == sid))
                        {
                            result.Add(
                                new SecurityPrincipal()
                                {
                                    IsUser = true,
                                    Name = name,
                                    Sid = sid
                                });
                        }
                    }
                }
            }

            NativeMethods.NetApiBufferFree(lookupResult);

            return result;
        }

        public static List<SecurityPrincipal> FindAllSecurityPrincipals()
        {
            // Builds the list in a fixed order: well-known user SIDs, well-known group SIDs, local
            // users, then local and global groups with their members, and finally fixed SIDs
            // chosen by OS version. Each stage skips entries already present, using its own check,
            // either by SID or by name.
            var result = new List<SecurityPrincipal>();

            var users = new[]
            {
                WellKnownSidType.AnonymousSid,
                WellKnownSidType.LocalServiceSid,
                WellKnownSidType.ServiceSid,
                WellKnownSidType.LocalSystemSid,
                WellKnownSidType.NetworkServiceSid,
                WellKnownSidType.NetworkSid,
                WellKnownSidType.InteractiveSid,
            };

            foreach (var user in users)
            {
                // Each listed type is built without a domain SID; Translate throws
                // IdentityNotMappedException if the SID maps to no account, and nothing catches
                // that here.
                var sid = new SecurityIdentifier(user, null);
                var name = sid.Translate(typeof(NTAccount)).ToString();
                if (!result.Any(r => r.Sid == sid.ToString()))
                {
                    // User names are stored without their domain, so NT AUTHORITY\SYSTEM becomes
                    // SYSTEM, while the groups below keep the full translated name.
                    result.Add(new SecurityPrincipal()
                    {
                        Sid = sid.ToString(),
                        Name = GetUnFormattedName(name),
                        IsUser = true
                    });
                }
            }

            var groups = new[]
            {
                WellKnownSidType.AuthenticatedUserSid,
                WellKnownSidType.EnterpriseControllersSid,
                WellKnownSidType.ProxySid,
                WellKnownSidType.BatchSid,
                WellKnownSidType.DialupSid,
                WellKnownSidType.CreatorGroupSid,
                WellKnownSidType.CreatorGroupServerSid,
                WellKnownSidType.CreatorOwnerServerSid,
                WellKnownSidType.CreatorOwnerSid,
                WellKnownSidType.WorldSid,
                WellKnownSidType.TerminalServerSid,
            };

            // Really short version.
            // Some GPO are enabled for group in settings.
            foreach (var group in groups)
            {
                var sid = new SecurityIdentifier(group, null);
                var name = sid.Translate(typeof(NTAccount)).ToString();
                if (!result.Any(r => r.Sid == sid.ToString()))
                {
                    result.Add(new SecurityPrincipal()
                    {
                        Sid = sid.ToString(),
                        Name = name,
                        IsUser = false
                    });
                }
            }

            // Add users
            foreach (var user in FindAllUsers().Where(user => !result.Any(r => r.IsUser && r.Name == user)))
            {
                result.Add(new SecurityPrincipal()
                {
                    IsUser = true,
                    Name = user,
                    Sid = GetSidByName(user)
                });
            }

            // Extended version
            foreach (var groupName in FindAllGroups())
            {
                // Group names from FindAllGroups are matched by name against existing group
                // entries. The members are then filtered by SID, which also drops any duplicates
                // the recursive member listing returns.
                if (!result.Any(sp => !sp.IsUser && sp.Name == groupName))
                {
                    result.Add(
                        new SecurityPrincipal()
                        {
                            IsUser = false,
                            Name = groupName,
                            Sid = GetSidByName(groupName)
                        });
                }

                foreach (var securityPrincipal in FindAllSecurityPrincipalsInGroup(groupName, true, true).Where(securityPrincipal => !result.Any(sp => sp.Sid == securityPrincipal.Sid)))
                {
                    result.Add(securityPrincipal);
                }
            }

            // Each fixed SID below is added only when no entry already has it. The first two fall
            // back to hard-coded names if the lookup throws, while the last three let lookup
            // exceptions propagate.
            if (Environment.OSVersion.Version.Major > 5 && !result.Any(sp => sp.Sid == ALL_SERVICE_SID))
            {
                try
                {
                    result.Add(new SecurityPrincipal()
                    {
                        IsUser = false,
                        Name = GetFormattedNameFromSID(ALL_SERVICE_SID),
                        Sid = ALL_SERVICE_SID
                    });
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, $@"Error obtaining formatted name from {ALL_SERVICE_SID} sid. Using manual resolving in {ALL_SERVICE_FORMATTED_NAME} name.");
                    result.Add(new SecurityPrincipal()
                    {
                        IsUser = false,
                        Name = ALL_SERVICE_FORMATTED_NAME,
                        Sid = ALL_SERVICE_SID
                    });
                }
            }

            if (Environment.OSVersion.Version >= Win8Server2012Version && !result.Any(sp => sp.Sid == VIRTUAL_MACHINE_SID))
            {
                try
                {
                    result.Add(new SecurityPrincipal()
                    {
                        IsUser = false,
                        Name = GetFormattedNameFromSID(VIRTUAL_MACHINE_SID),
                        Sid = VIRTUAL_MACHINE_SID
                    });
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, $@"Error obtaining formatted name from {VIRTUAL_MACHINE_SID} sid. Using manual resolving in NT VIRTUAL MACHINE\Virtual Machines name.");
                    result.Add(new SecurityPrincipal()
                    {
                        IsUser = false,
                        Name = @"NT VIRTUAL MACHINE\Virtual Machines",
                        Sid = VIRTUAL_MACHINE_SID
                    });
                }
            }

            if (Environment.OSVersion.Version.Major > 5 && !result.Any(sp => sp.Sid == WDI_SERVICE_HOST))
            {
                result.Add(new SecurityPrincipal()
                {
                    IsUser = false,
                    Name = GetFormattedNameFromSID(WDI_SERVICE_HOST),
                    Sid = WDI_SERVICE_HOST
                });
            }

            if (Environment.OSVersion.Version >= Win10Version1803 && !result.Any(sp => sp.Sid == DEVICE_OWNERS_SID))
            {
                result.Add(new SecurityPrincipal()
                {
                    IsUser = false,
                    Name = GetFormattedNameFromSID(DEVICE_OWNERS_SID),
                    Sid = DEVICE_OWNERS_SID
                });
            }

            // Added on every OS version; the display name comes from GetFormattedName, which drops
            // a BUILTIN or NT AUTHORITY domain.
            if (!result.Any(sp => sp.Sid == BUILTIN_SID))
            {
                result.Add(new SecurityPrincipal()
                {
                    IsUser = false,
                    Name = GetFormattedNameFromSID(BUILTIN_SID),
                    Sid = BUILTIN_SID
                });
            }

            return result;
        }

        /// <summary>
        /// Get effective access rights on objectName for SID. 
        /// </summary>
        public static int GetEffectivePermissionsAccessMask(SE_OBJECT_TYPE objectType, String objectName, String sid)
        {
            // Requesting MAXIMUM_ALLOWED makes AuthzAccessCheck report every right the SID would
            // be granted, rather than a yes or no for a single right.
            const int MAXIMUM_ALLOWED = 0x02000000;

            var inputSid = GetSidPtrFromString(sid);
            var reply = new AUTHZ_ACCESS_REPLY(); //  Create a sid access check reply and pass it as a result to AuthZAccessCheck
            var request = new AUTHZ_ACCESS_REQUEST()
            {
                DesiredAccess = MAXIMUM_ALLOWED
            };

            IntPtr resourceManager = IntPtr.Zero; // Register with AuthZ
            IntPtr authContext = IntPtr.Zero; // AuthZ Context Info JIT handle
            IntPtr securityDescriptor = IntPtr.Zero;

            try
            {
                //Obtain the security descriptors
                IntPtr group;
                IntPtr owner;
                IntPtr dacl;
                IntPtr keepIt;
                // Owner, group and DACL are requested for the access check. The SACL slot is an
                // unused out value, and only securityDescriptor is freed later, since the other
                // pointers lie inside it.
                var error = NativeMethods.GetNamedSecurityInfo(objectName, objectType, SECURITY_INFORMATION.OWNER_SECURITY_INFORMATION | SECURITY_INFORMATION.GROUP_SECURITY_INFORMATION | SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,
                    out owner, out group, out dacl, out keepIt, out securityDescriptor);

                if (error != 0)
                {
                    throw new Win32Exception(error);
                }

                if (!NativeMethods.IsValidSecurityDescriptor(securityDescriptor))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                //  Initialize a resource manager    
                if (!NativeMethods.AuthzInitializeResourceManager(1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, String.Empty, out resourceManager))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                //  Create an AuthZ Context
                if (!NativeMethods.AuthzInitializeContextFromSid(2, inputSid, resourceManager, IntPtr.Zero, new LUID(), IntPtr.Zero, out authContext))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Access check
                reply.Error = Marshal.AllocHGlobal(4);
                reply.GrantedAccessMask = Marshal.AllocHGlobal(4);
                reply.ResultListLength = 1;

                IntPtr buffer;
                if (!NativeMethods.AuthzAccessCheck(0, authContext, ref request, IntPtr.Zero, securityDescriptor, null, 0, ref reply, out buffer))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Returns the raw 32-bit granted mask written by the check.
                return Marshal.ReadInt32(reply.GrantedAccessMask);
            }
            finally
            {
                // Cleanup
                if (reply.GrantedAccessMask != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(reply.GrantedAccessMask);
                }
                if (reply.Error != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(reply.Error);
                }
                // Both come from LocalAlloc, which FreeHGlobal releases.
                Marshal.FreeHGlobal(securityDescriptor);
                Marshal.FreeHGlobal(inputSid);
                // The context is freed before the resource manager it was created from. A failed
                // free throws from the finally, which replaces any exception already leaving the
                // try.
                if (authContext != IntPtr.Zero)
                {
                    if (!NativeMethods.AuthzFreeContext(authContext))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                if (resourceManager != IntPtr.Zero)
                {
                    if (!NativeMethods.AuthzFreeResourceManager(resourceManager))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
            }
        }

        /// <summary>
        /// Combines the explicit and inherited rules whose identity string equals the SID exactly;
        /// rules for groups the SID belongs to are not consulted.
        /// </summary>
        public static int GetEffectivePermissionsAccessMask(RegistryKey key, String sid)
        {
            AuthorizationRuleCollection rules = key.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));

            RegistryRights deniedMask = 0;
            RegistryRights allowedMask = 0;

            var filteredRules = rules.Cast<RegistryAccessRule>()
                .Where(ar => ar.IdentityReference.Value == sid).ToList();

            // Not found, meaning empty access mask
            if (filteredRules.Count == 0)
            {
                return 0;
            }

            foreach (var rule in filteredRules)
            {
                if (rule.AccessControlType == AccessControlType.Deny)
                {
                    deniedMask |= rule.RegistryRights;
                }
                else
                {
                    allowedMask |= rule.RegistryRights;
                }
            }

            //Include deny mask
            var effectiveRights = (int)allowedMask | (int)deniedMask;

            //And exclude deny mask
            return effectiveRights ^ (int)deniedMask;
        }

        /// <summary>
        /// Standard protected and unprotected SACL APIs for auditing
        /// </summary>
        public static void GetAuditedPermissionsAccessMasks(SE_OBJECT_TYPE objectType, String objectName, String inputSid,
            out int successfulAuditMask, out int failedAuditMask)
        {
            // Reading a SACL needs SeSecurityPrivilege on the process token, so the privilege is
            // enabled first; a false return throws before any lookup.
            if (!EnablePrivilege("SeSecurityPrivilege"))
            {
                throw new Exception("The SeSecurityPrivilege could not be enabled");
            }

            successfulAuditMask = 0;
            failedAuditMask = 0;

            IntPtr ppSecurityDescriptor = IntPtr.Zero;
            IntPtr ppsidOwner = IntPtr.Zero;
            IntPtr ppsidGroup = IntPtr.Zero;
            IntPtr ppDacl = IntPtr.Zero;
            IntPtr ppSacl = IntPtr.Zero;

            try
            {
                // Only the SACL is requested; the owner, group and DACL out values are not used.
                var error = NativeMethods.GetNamedSecurityInfo(objectName, objectType, SECURITY_INFORMATION.SACL_SECURITY_INFORMATION | SECURITY_INFORMATION.UNPROTECTED_SACL_SECURITY_INFORMATION | SECURITY_INFORMATION.PROTECTED_SACL_SECURITY_INFORMATION,
                    out ppsidOwner, out ppsidGroup, out ppDacl, out ppSacl, out ppSecurityDescriptor);

                if (error != 0)
                {
                    throw new Win32Exception(error);
                }

                int ulcExplicitcount;
                IntPtr entries;
                // GetExplicitEntriesFromAcl expands the SACL into an EXPLICIT_ACCESS array that
                // the caller frees; a count of zero leaves both masks at 0.
                error = NativeMethods.GetExplicitEntriesFromAcl(ppSacl, out ulcExplicitcount, out entries);
                if (error != 0)
                {
                    throw new Win32Exception(error);
                }

                var item = entries;
                for (var i = 0; i < ulcExplicitcount; i++)
                {
                    var explicitAccess = (EXPLICIT_ACCESS)Marshal.PtrToStructure(item, typeof(EXPLICIT_ACCESS));

                    // The trustee's ptstrName is read as a binary SID pointer and converted to
                    // string form for the comparison.
                    var sid = GetSidString(explicitAccess.Trustee.ptstrName);

                    if (inputSid == sid)
                    {
                        if (explicitAccess.grfAccessMode ==
                            ACCESS_MODE.SET_AUDIT_SUCCESS)
                        {
                            // This is a plain assignment, so when several matching entries share a
                            // mode, the last one read wins.
                            successfulAuditMask = (int)explicitAccess.grfAccessPermissions;
                        }
                        if (explicitAccess.grfAccessMode ==
                            ACCESS_MODE.SET_AUDIT_FAILURE)
                        {
                            failedAuditMask = (int)explicitAccess.grfAccessPermissions;
                        }
                    }
                    item += Marshal.SizeOf(typeof(EXPLICIT_ACCESS));
                }

                // Freed on the success path after the loop, once all needed values have been
                // copied into managed variables.
                Marshal.FreeHGlobal(entries);
            }
            finally
            {
                // The owner, group, DACL and SACL pointers lie inside the descriptor, which comes
                // from LocalAlloc; FreeHGlobal releases it and them.
                if (ppSecurityDescriptor != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ppSecurityDescriptor);
                }
            }
        }

        public static void GetAuditedPermissionsAccessMasks(RegistryKey key, String sid, out int successfulAuditMask, out int failedAuditMask)
        {
            // Reads the explicit and inherited audit rules from the Audit section, then keeps
            // those whose identity string equals the SID.
            AuthorizationRuleCollection rules = key.GetAccessControl(AccessControlSections.Audit).GetAuditRules(true, true, typeof(SecurityIdentifier));

            RegistryRights failedMask = 0;
            RegistryRights successMask = 0;
            RegistryRights noneMask = 0;

            var filteredRules = rules.Cast<RegistryAuditRule>()
                .Where(ar => ar.IdentityReference.Value == sid).ToList();

            // Not found, meaning empty audit masks
            if (filteredRules.Count == 0)
            {
                successfulAuditMask = 0;
                failedAuditMask = 0;
                return;
            }

            var allValues = Enum.GetValues(typeof(AuditFlags)); // 0, 1, 2
            // For example, one rule with Success and rights 0x1, plus one with Success|Failure and
            // rights 0x2, give a success mask of 0x3 and a failure mask of 0x2.
            foreach (var rule in filteredRules)
            {
                var closureRule = rule;
                // http://stackoverflow.com/questions/16011993/appropriate-way-for-checking-enum-has-any-value-of-that-enum
                foreach (var value in allValues.Cast<AuditFlags>().Where(value => (closureRule.AuditFlags & value) == value))
                {
                    switch (value)
                    {
                        case AuditFlags.Failure:
                            failedMask |= rule.RegistryRights;
                            break;
                        case AuditFlags.Success:
                            successMask |= rule.RegistryRights;
                            break;
                        case AuditFlags.None:
                            noneMask |= rule.RegistryRights;
                            break;
                    }
                }
            }

            // Do not consider "None" rights
            successfulAuditMask = (int)successMask;
            failedAuditMask = (int)failedMask;
        }

        /// <summary>
        /// Get SIDs from the security descriptors (converted to standard string representation)
        /// </summary>
        public static List<String> GetAllSidsFromObject(SE_OBJECT_TYPE objectType, String objectName)
        {
            // Returns the owner, group and DACL trustee SIDs in that order, each once; the SACL is
            // not requested.
            var result = new List<String>();
            IntPtr securityDescriptor;
            IntPtr owner;
            IntPtr group;
            IntPtr dacl;
            IntPtr sacl;

            var error =
                NativeMethods.GetNamedSecurityInfo(objectName, objectType, SECURITY_INFORMATION.OWNER_SECURITY_INFORMATION | SECURITY_INFORMATION.GROUP_SECURITY_INFORMATION | SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,
                    out owner, out group, out dacl, out sacl, out securityDescriptor);
            if (error != 0)
            {
                throw new Win32Exception(error);
            }

            // Owner
            if (owner != IntPtr.Zero)
            {
                result.Add(GetSidString(owner));
            }

            // Group
            if (group != IntPtr.Zero)
            {
                var sid = GetSidString(group);
                if (!result.Contains(sid))
                {
                    result.Add(sid);
                }
            }

            // Dacl
            if (dacl != IntPtr.Zero)
            {
                // GetSIDsFromDACL removes duplicates within the DACL, and SIDs already listed as
                // owner or group are skipped here.
                foreach (var sid in GetSIDsFromDACL(dacl).Where(sid => !result.Contains(sid)))
                {
                    result.Add(sid);
                }
            }

            // owner, group and dacl point into this descriptor, so every SID string is built
            // before it is freed.
            Marshal.FreeHGlobal(securityDescriptor);

            return result;
        }

        /// <summary>
        /// Set of success or fail boolean flags
        /// </summary>
        public static String ConvertPermissionsToString(bool success, bool failure)
        {
            // Both flags together take precedence: (true, false) gives AUDIT_SUCCESS, and (false,
            // false) gives AUDIT_NONE.
            if (success && failure)
            {
                return "AUDIT_SUCCESS_FAILURE";
            }
            if (success)
            {
                return "AUDIT_SUCCESS";
            }
            if (failure)
            {
                return "AUDIT_FAILURE";
            }
            return "AUDIT_NONE";
        }

        /// <summary>
        /// Gets User Account Control flags from userAccountControl and checks
        /// 
        /// UF_ACC_DISABLE- 2
        /// UF_ACCOUNTDISABLE- 2
        /// </summary>
        public static bool IsUserEnabled(String userName)
        {
            IntPtr userInfo;
            // The struct is copied out with PtrToStructure before the buffer is freed, so the flag
            // test below reads managed memory.
            var result = NativeMethods.NetUserGetInfo(null, GetUnFormattedName(userName), 23, out userInfo);
            if (result != 0)
            {
                throw new Win32Exception(result);
            }
            var usri = (USER_INFO_23)Marshal.PtrToStructure(userInfo, typeof(USER_INFO_23));

            NativeMethods.NetApiBufferFree(userInfo);

            // For example, flags 0x202 have the 2 bit set, so the account reads as disabled, while
            // 0x200 reads as enabled.
            return !Convert.ToBoolean(usri.usri23_flags & 2);
        }

        /// <summary>
        /// Returns time since 1-Jan-1970 00:00.00 UTC
        /// </summary>
        public static UInt32 GetUserLastLogin(String userName)
        {
            IntPtr userInfo;
            // Level 2 yields a USER_INFO_2 record; an unknown user gives a nonzero status, which
            // throws.
            var result = NativeMethods.NetUserGetInfo(null, GetUnFormattedName(userName), 2, out userInfo);
            if (result != 0)
            {
                throw new Win32Exception(result);
            }
            var usri = (USER_INFO_2)Marshal.PtrToStructure(userInfo, typeof(USER_INFO_2));

            NativeMethods.NetApiBufferFree(userInfo);

            return usri.usri2_last_logon;
        }

        public static String ConvertHiveForWindowsObjectName(String hive)
        {
            // Maps full hive names to the prefixes used in GetNamedSecurityInfo registry object
            // names, such as MACHINE in MACHINE\SOFTWARE. The match is case-sensitive, so
            // abbreviations like HKLM throw.
            switch (hive)
            {
                case "HKEY_LOCAL_MACHINE":
                    return "MACHINE";
                case "HKEY_USERS":
                    return "USERS";
                case "HKEY_CURRENT_USER":
                    return "CURRENT_USER";
                case "HKEY_CURRENT_CONFIG":
                    return "CURRENT_CONFIG";
                case "HKEY_CLASSES_ROOT":
                    return "CLASSES_ROOT";
                default:
                    throw new Exception(String.Format(@"Wrong hive ""{0}""", hive));
            }
        }

        /// <summary>
        /// Retrieves the name of a domain controller (DC) in the specified domain.
        /// </summary>
        public static String GetDomainControllerName(String domainName)
        {
            String controllerName = null;
            // A null or empty domain skips the call and returns null; a nonzero status also gives
            // null, so both cases look the same to callers.
            if (!String.IsNullOrEmpty(domainName) && NativeMethods.NetGetAnyDCName(null, domainName, out controllerName) != 0)
            {
                // The DC IP could not be resolved. No domain controller or
                // their network is not reachable.
                controllerName = null;
            }

            return controllerName;
        }

        public static String GetValueFromSecEdit(String sectionName, String parameterName)
        {
            // GetTempFileName creates an empty file, secedit writes the exported policy into it,
            // and the finally deletes it whether or not parsing succeeds.
            var filename = Path.GetTempFileName();

            // SecEdit.exe need admin rights to run, otherwise will throw/appear to hang.
            using (var process = new Process())
            {
                process.StartInfo.FileName = "secedit.exe";
                process.StartInfo.Arguments = @"/export /cfg """ + filename + @""" /quiet";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                // Waits with no timeout, and the exit code is not read; if the export did not
                // happen, parsing the file reports a missing section or key.
                process.WaitForExit();
            }

            try
            {
                // Section lookup is case-sensitive because Sections uses the default comparer,
                // while key lookup within a section ignores case; a missing section or key throws
                // KeyNotFoundException.
                return IniFile.Load(filename).Sections[sectionName][parameterName];
            }
            finally
            {
                // A delete failure is only logged, so it does not replace the returned value or an
                // exception raised by parsing.
                try
                {
                    File.Delete(filename);
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, @"Unable to delete temporary file """ + filename + @""".");
                }
            }
        }

        /// <summary>
        /// Enables the named privilege on the current process token. Returns false if the token
        /// cannot be opened, the name is unknown, the adjust call fails or the token does not hold
        /// the privilege. The token handle is closed on every path.
        /// </summary>
        public static bool EnablePrivilege(String privilege)
        {
            const UInt32 TOKEN_ADJUST_PRIVILEGES = 32;
            const UInt32 TOKEN_QUERY = 8;
            const UInt32 SE_PRIVILEGE_ENABLED = 2;
            const int ERROR_NOT_ALL_ASSIGNED = 1300;

            IntPtr token;
            if (!NativeMethods.OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
            {
                return false;
            }

            TOKEN_PRIVILEGES tokenPrivileges;
            tokenPrivileges.PrivilegeCount = 1;
            tokenPrivileges.Privileges = new LUID_AND_ATTRIBUTES[1]
            {
                new LUID_AND_ATTRIBUTES()
                {
                    Attributes = SE_PRIVILEGE_ENABLED
                }
            };
            if (!NativeMethods.LookupPrivilegeValue(null, privilege, out tokenPrivileges.Privileges[0].Luid))
            {
                NativeMethods.CloseHandle(token);
                return false;
            }

            // AdjustTokenPrivileges can return true even when the token lacks the privilege,
            // setting the last error to ERROR_NOT_ALL_ASSIGNED instead, so the error code is
            // checked on success too.
            if (!NativeMethods.AdjustTokenPrivileges(token, false, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero) ||
                Marshal.GetLastWin32Error() == ERROR_NOT_ALL_ASSIGNED)
            {
                NativeMethods.CloseHandle(token);
                return false;
            }

            NativeMethods.CloseHandle(token);
            return true;
        }

        /// <summary>
        /// As an iterator, this body runs only once enumeration starts, and the finally runs when
        /// enumeration ends or the enumerator is disposed, which includes a foreach that breaks
        /// early. A null or empty address means the local machine, reached as \\ followed by the
        /// machine name.
        /// </summary>
        public static IEnumerable<string> ReadPrivilege(string connectionAddress, string privilege)
        {
            const int POLICY_VIEW_LOCAL_INFORMATION = 0x00000001;
            const int POLICY_LOOKUP_NAMES = 0x00000800;

            var localName = !String.IsNullOrEmpty(connectionAddress) ? connectionAddress : Environment.MachineName;

            // Convert to Windows type
            var fullHostName = WindowsCommon.String2LSAUS(@"\\" + localName);
            var privilegeName = WindowsCommon.String2LSAUS(privilege);

            var policyHandle = IntPtr.Zero;
            var enumerationBuffer = IntPtr.Zero;
            int entriesRead = 0;

            try
            {
                #region LSA Open Policy
                LSA_OBJECT_ATTRIBUTES objAttrs = new LSA_OBJECT_ATTRIBUTES();

                // LsaOpenPolicy returns an NTSTATUS, which is converted to a Win32 code before the
                // zero test and the exception.
                int result = NativeMethods.LsaNtStatusToWinError(
                    NativeMethods.LsaOpenPolicy(ref fullHostName, ref objAttrs, POLICY_VIEW_LOCAL_INFORMATION |
                                                                                POLICY_LOOKUP_NAMES,
                                                                                out policyHandle));

                if (result != 0)
                {
                    throw new Win32Exception(result);
                }
                #endregion

                uint resultNt = NativeMethods.LsaEnumerateAccountsWithUserRight(policyHandle, new LSA_UNICODE_STRING[1] { privilegeName }, out enumerationBuffer, out entriesRead);

                if (resultNt != 0)
                {
                    var winResult = NativeMethods.LsaNtStatusToWinError(resultNt);
                    // Code 259 ends the sequence with no items instead of throwing; every other
                    // nonzero code throws.
                    if (winResult == 259)
                    {
                        yield break;
                    }
                    else
                    {
                        throw new Win32Exception(winResult);
                    }
                }

                var item = enumerationBuffer;

                for (int i = 0; i < entriesRead; i++)
                {
                    LSA_ENUMERATION_INFORMATION lsaInfo =
                        (LSA_ENUMERATION_INFORMATION)Marshal.PtrToStructure(item,
                        typeof(LSA_ENUMERATION_INFORMATION));
                    item += Marshal.SizeOf(typeof(LSA_ENUMERATION_INFORMATION));

                    String sidString;
                    // Each SID is converted to a string while the LSA buffer is still alive, since
                    // that buffer is freed only in the finally.
                    if (!NativeMethods.ConvertSidToStringSid(lsaInfo.PSid, out sidString))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }

                    yield return sidString;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(fullHostName.Buffer);
                Marshal.FreeHGlobal(privilegeName.Buffer);

                if (enumerationBuffer != IntPtr.Zero)
                {
                    NativeMethods.LsaFreeMemory(enumerationBuffer);
                }

                if (policyHandle != IntPtr.Zero)
                {
                    // A failed close is only logged, so it does not mask the outcome of the
                    // enumeration.
                    var result = NativeMethods.LsaClose(policyHandle);

                    if (result != 0)
                    {
                        Logger.Warn(new Win32Exception(NativeMethods.LsaNtStatusToWinError(result)), "Unable to close policy handle for " + privilege + " on " + (!String.IsNullOrEmpty(connectionAddress) ? connectionAddress : "local"));
                    }
                }
            }
        }

        private static void GetDomainAndNameFromSIDPtr(IntPtr sid, out String domain, out String accountName)
        {
            const int ERROR_INSUFFICIENT_BUFFER = 122;

            // Starts with default-capacity builders. When LookupAccountSid reports
            // ERROR_INSUFFICIENT_BUFFER, it has written the required lengths into nameLen and
            // domainLen, so the builders grow and the call is repeated once. For example, a
            // 20-character account name fails the first call and succeeds with capacity 21.
            var accountNameSb = new StringBuilder();
            var nameLen = (uint)accountNameSb.Capacity;
            var domainSb = new StringBuilder();
            var domainLen = (uint)domainSb.Capacity;
            SID_NAME_USE sidUse;
            int err = 0;

            if (!NativeMethods.LookupAccountSid(null, sid, accountNameSb, ref nameLen, domainSb, ref domainLen, out sidUse))
            {
                err = Marshal.GetLastWin32Error();
                if (err == ERROR_INSUFFICIENT_BUFFER)
                {
                    accountNameSb.EnsureCapacity((int)nameLen);
                    domainSb.EnsureCapacity((int)domainLen);

                    err = 0;

                    if (!NativeMethods.LookupAccountSid(null, sid, accountNameSb, ref nameLen, domainSb, ref domainLen, out sidUse))
                    {
                        err = Marshal.GetLastWin32Error();
                    }
                }
            }

            // Any other failure of the first call, or a failure of the second, throws; IsSidExists
            // and IsSidLocal depend on this to return false.
            if (err != 0)
            {
                throw new Win32Exception(err);
            }

            domain = domainSb.ToString();
            accountName = accountNameSb.ToString();
        }

        private static IEnumerable<String> GetSIDsFromDACL(IntPtr dacl)
        {
            var result = new List<String>();

            var aclInformation = new ACL_SIZE_INFORMATION();

            // AceCount starts at 0 in the new struct, so if nothing is filled in, the loop does
            // not run and the result is empty.
            NativeMethods.GetAclInformation(dacl, ref aclInformation, (uint)Marshal.SizeOf(typeof(ACL_SIZE_INFORMATION)), ACL_INFORMATION_CLASS.AclSizeInformation);

            for (var j = 0; j < aclInformation.AceCount; j++)
            {
                IntPtr pAce;
                NativeMethods.GetAce(dacl, j, out pAce);

                // Every ACE's SID is read at the SidStart offset of ACCESS_ALLOWED_ACE, where
                // access-allowed and access-denied ACEs both keep their SID after the header and
                // mask.
                var sid = GetSidString((IntPtr)((long)pAce + (long)Marshal.OffsetOf(typeof(ACCESS_ALLOWED_ACE), "SidStart")));

                if (!result.Contains(sid))
                {
                    result.Add(sid);
                }

            }
            return result;
        }

        /// <summary>
        /// Returns the binary SID from given user name
        /// </summary>
        private static byte[] GetSIDBytesFromName(string name)
        {
            int sidBytesLength = 0;
            var domainName = new StringBuilder();
            int domainLength = 0;
            int sidType = 0;

            // Size probe: with a null buffer the call fails but writes the SID and domain lengths;
            // for an unknown name both stay 0.
            NativeMethods.LookupAccountName(null, name, null, ref sidBytesLength, domainName, ref domainLength, ref sidType);

            domainName = new StringBuilder(domainLength);

            var sidBytes = new Byte[sidBytesLength];

            int err;
            // A failure whose last error is 0 falls through and returns the buffer as sized,
            // possibly empty, which IsNameExists reads as not found.
            if (!NativeMethods.LookupAccountName(null, name, sidBytes, ref sidBytesLength, domainName, ref domainLength, ref sidType))
            {
                err = Marshal.GetLastWin32Error();

                if (err != 0)
                {
                    throw new Win32Exception(err);
                }
            }
            return sidBytes;
        }

        /// <summary>
        /// Returns String notation from sid as IntPtr
        /// </summary>
        private static String GetSidString(IntPtr sid)
        {
            string stringSid;
            // Failure throws with the last Win32 error.
            if (!NativeMethods.ConvertSidToStringSid(sid, out stringSid))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return stringSid;
        }

        /// <summary>
        /// Returns SID IntPtr from String notation
        /// </summary>
        public static IntPtr GetSidPtrFromString(string sid)
        {
            // The returned pointer belongs to the caller; each caller in this class frees it with
            // FreeHGlobal, matching the LocalAlloc allocation behind ConvertStringSidToSid.
            IntPtr outSid;
            if (!NativeMethods.ConvertStringSidToSid(sid, out outSid))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return outSid;
        }

        /// <summary>
        /// Resolves and forms user name by SID.
        /// </summary>
        private static String GetFormattedName(Byte[] sid)
        {
            // Copies the managed SID bytes into unmanaged memory for the pointer overload, and
            // frees the copy afterwards.
            var sidPtr = Marshal.AllocHGlobal(sid.Length);
            Marshal.Copy(sid, 0, sidPtr, sid.Length);
            var name = GetFormattedName(sidPtr);
            Marshal.FreeHGlobal(sidPtr);
            return name;
        }

        /// <summary>
        /// Resolves and forms user name by SID IntPtr object.
        /// </summary>
        private static String GetFormattedName(IntPtr sid)
        {
            String domain;
            String account;
            GetDomainAndNameFromSIDPtr(sid, out domain, out account);

            // Domain specified, therefore add Domain\
            if (domain == "NT AUTHORITY" || domain == "BUILTIN" || domain == String.Empty)
            {
                return account;
            }

            return domain + @"\" + account;
        }

        private static String GetFormattedName(String name)
        {
            // Do not process already formatted names
            if (name.Contains(@"\"))
            {
                return name;
            }

            // A name without a backslash is resolved to a SID and formatted, so bob on MYPC
            // becomes MYPC\bob; an unknown name throws.
            return GetFormattedName(GetSIDBytesFromName(name));
        }

        /// <summary>
        /// Removes domain name prefix from user name.
        /// </summary>
        private static String GetUnFormattedName(String name)
        {
            // Do not process names without a domain prefix
            if (!name.Contains(@"\"))
            {
                return name;
            }

            // Cuts at the first backslash: CORP\bob gives bob, and a\b\c gives b\c.
            return name.Substring(name.IndexOf(@"\") + 1);
        }

        /// <summary>
        /// Convert a string into an LSA_UNICODE_STRING structure.
        /// </summary>
        /// <param name="myString">The string you want to convert.</param>
        /// <returns>The converted LSA_UNICODE_STRING structure.</returns>
        public static LSA_UNICODE_STRING String2LSAUS(string myString)
        {
            LSA_UNICODE_STRING lsaus = new LSA_UNICODE_STRING();
            // The caller owns Buffer and must release it with FreeHGlobal. Lengths are in bytes:
            // "abc" gives Length 6 and MaximumLength 8, the extra 2 covering the terminator. From
            // 32767 characters on, the ushort cast of MaximumLength wraps.
            lsaus.Buffer = Marshal.StringToHGlobalUni(myString);
            lsaus.Length = (ushort)(myString.Length * 2);
            lsaus.MaximumLength = (ushort)((myString.Length + 1) * 2);
            return lsaus;
        }

        /// <summary>
        /// Convert an LSA_UNICODE_STRING structure to a string.
        /// </summary>
        /// <param name="lsaus">The LSA_UNICODE_STRING structure you wish to convert.</param>
        /// <returns>The converted string.</returns>
        static public string LSAUS2String(LSA_UNICODE_STRING lsaus)
        {
            // Length is in bytes, so it is halved to get a character count; the result is
            // lowercased, so SeDebugPrivilege comes back as sedebugprivilege.
            char[] cvt = new char[lsaus.Length / 2];
            Marshal.Copy(lsaus.Buffer, cvt, 0, lsaus.Length / 2);

            return new String(cvt).ToLower();
        }

        /// <summary>
        /// Minimal INI reader for the secedit export: sections start at bracketed headers, lines
        /// hold key=value pairs, and lines starting with ';' are ignored.
        /// </summary>
        private class IniFile
        {
            public IDictionary<String, IniSection> Sections { get; private set; }

            public static IniFile Load(string filename)
            {
                var iniFile = new IniFile()
                {
                    Sections = new Dictionary<String, IniSection>()
                };

                // Keys that appear before the first header go into a section whose name is the
                // empty string.
                var currentSection = new IniSection(String.Empty);
                iniFile.Sections.Add(currentSection.Name, currentSection);

                foreach (var strLine in File.ReadAllLines(filename))
                {
                    var line = strLine.Trim();
                    // The emptiness test and the first-character test use the untrimmed line,
                    // while header and key parsing use the trimmed one, so a header with leading
                    // spaces falls into the key=value branch.
                    if (strLine.Length == 0)
                    {
                        continue;
                    }

                    switch (strLine[0])
                    {
                        case ';':
                            break;
                        case '[':
                            // The text between the first and last characters becomes the name, so
                            // [System Access] gives System Access; a repeated header makes
                            // Dictionary.Add throw ArgumentException.
                            currentSection = new IniSection(line.Substring(1, line.Length - 2));
                            iniFile.Sections.Add(currentSection.Name, currentSection);
                            break;
                        default:
                            // Only the first two parts of the split are used, so a=b=c stores b
                            // under a, and a line with no '=' is dropped; a key repeated within
                            // one section throws from Add.
                            var splitLine = line.Split('=');
                            if (splitLine.Length > 1)
                            {
                                currentSection.Add(splitLine[0].Trim(), splitLine[1].Trim());
                            }
                            break;
                    }
                }

                return iniFile;
            }
        }

        private class IniSection : Dictionary<String, String>
        {
            /// <summary>
            /// Keys compare ordinally ignoring case, so MinimumPasswordAge and minimumpasswordage
            /// find the same value.
            /// </summary>
            public IniSection(String name) : base(System.StringComparer.OrdinalIgnoreCase)
            {
                this.Name = name;
            }

            public String Name { get; private set; }
        }
    }
}
