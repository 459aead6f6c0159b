/*
 * Declares the native entry points the probes call, grouped by DLL, and each caller must follow
 * that call's return convention. netapi32, GetNamedSecurityInfo, GetExplicitEntriesFromAcl and the
 * registry calls return an error code directly, and the LSA and ntdll calls return an NTSTATUS.
 * Every bool-returning call is declared with SetLastError, so Marshal.GetLastWin32Error gives the
 * cause. Buffers the system allocates go back through the matching free call: NetApiBufferFree,
 * LsaFreeMemory or AuditFree.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Scap.Probes.Win32
{
    /// <summary>
    /// P/Invoke declarations of the Windows APIs the probes call: netapi32, advapi32 (accounts,
    /// security descriptors, tokens, LSA, audit policy), authz, ntdll and kernel32. Where the DLL is
    /// missing (Mono on Linux) a call throws DllNotFoundException or EntryPointNotFoundException,
    /// which the probe framework reports as an error item.
    /// </summary>
    internal static class NativeMethods
    {
        private const string NetApi32 = "netapi32.dll";
        private const string AdvApi32 = "advapi32.dll";
        private const string Authz = "authz.dll";
        private const string NtDll = "ntdll.dll";
        private const string Kernel32 = "kernel32.dll";

        #region netapi32

        /// <summary>
        /// Returns a NET_API_STATUS, 0 on success; bufptr then holds a level-specific structure
        /// allocated by the system, to be released with NetApiBufferFree.
        /// </summary>
        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetUserModalsGet(string servername, int level, out IntPtr bufptr);

        [DllImport(NetApi32)]
        public static extern int NetApiBufferFree(IntPtr buffer);

        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetUserGetInfo(string servername, string username, int level, out IntPtr bufptr);

        /// <summary>
        /// entriesread is how many entries came back and totalentries how many exist, so fewer read
        /// than total means the buffer held only part. resumeHandle is a raw pointer: IntPtr.Zero
        /// starts an enumeration that cannot be continued.
        /// </summary>
        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetUserEnum(string servername, int level, int filter, out IntPtr bufptr, int prefmaxlen,
            out int entriesread, out int totalentries, IntPtr resumeHandle);

        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetUserGetGroups(string servername, string username, int level, out IntPtr bufptr, uint prefmaxlen,
            out int entriesread, out int totalentries);

        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetUserGetLocalGroups(string servername, string username, int level, int flags, out IntPtr bufptr,
            int prefmaxlen, out int entriesread, out int totalentries);

        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen,
            out int entriesread, out int totalentries, IntPtr resumeHandle);

        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetGroupEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen,
            out int entriesread, out int totalentries, IntPtr resumeHandle);

        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetGroupGetUsers(string servername, string groupname, int level, out IntPtr bufptr, int prefmaxlen,
            out int entriesread, out int totalentries, IntPtr resumeHandle);

        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetLocalGroupGetMembers(string servername, string localgroupname, int level, out IntPtr bufptr,
            int prefmaxlen, out int entriesread, out int totalentries, IntPtr resumeHandle);

        /// <summary>
        /// Gives the name of a domain controller of the domain, prefixed with two backslashes.
        /// </summary>
        [DllImport(NetApi32, CharSet = CharSet.Unicode)]
        public static extern int NetGetAnyDCName(string servername, string domainname, out string bufptr);

        #endregion

        #region advapi32: accounts, security descriptors, tokens, hives

        /// <summary>
        /// A call with too small sid and referencedDomainName buffers fails and writes the needed
        /// sizes into cbSid and cchReferencedDomainName, so a caller allocates and calls again.
        /// peUse receives the SID_NAME_USE as an int.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LookupAccountName(string systemName, string accountName, byte[] sid, ref int cbSid,
            StringBuilder referencedDomainName, ref int cchReferencedDomainName, ref int peUse);

        /// <summary>
        /// Same sizing rule as LookupAccountName, counted in characters; peUse tells user, group,
        /// alias and the like apart.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LookupAccountSid(string systemName, IntPtr sid, StringBuilder name, ref uint cchName,
            StringBuilder referencedDomainName, ref uint cchReferencedDomainName, out SID_NAME_USE peUse);

        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ConvertSidToStringSid(IntPtr sid, out string stringSid);

        /// <summary>
        /// The returned SID lives in memory the system allocated, not in a managed array.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ConvertStringSidToSid(string stringSid, out IntPtr sid);

        /// <summary>
        /// Returns a Win32 error code. The owner, group and ACL pointers point into
        /// securityDescriptor, so they are valid only as long as that buffer is.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode)]
        public static extern int GetNamedSecurityInfo(string objectName, SE_OBJECT_TYPE objectType, SECURITY_INFORMATION securityInfo,
            out IntPtr sidOwner, out IntPtr sidGroup, out IntPtr dacl, out IntPtr sacl, out IntPtr securityDescriptor);

        [DllImport(AdvApi32, SetLastError = true)]
        public static extern bool IsValidSecurityDescriptor(IntPtr securityDescriptor);

        /// <summary>
        /// Returns a Win32 error code; the list is an array of countOfExplicitEntries
        /// EXPLICIT_ACCESS entries.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode)]
        public static extern int GetExplicitEntriesFromAcl(IntPtr acl, out int countOfExplicitEntries, out IntPtr listOfExplicitEntries);

        /// <summary>
        /// With the size information class, AclCount gives the number of ACEs, which GetAce then
        /// reads by index from 0 to that count minus 1.
        /// </summary>
        [DllImport(AdvApi32, SetLastError = true)]
        public static extern bool GetAclInformation(IntPtr acl, ref ACL_SIZE_INFORMATION aclInformation, uint aclInformationLength,
            ACL_INFORMATION_CLASS aclInformationClass);

        [DllImport(AdvApi32, SetLastError = true)]
        public static extern bool GetAce(IntPtr acl, int aceIndex, out IntPtr ace);

        [DllImport(AdvApi32, SetLastError = true)]
        public static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LookupPrivilegeValue(string systemName, string name, out LUID luid);

        /// <summary>
        /// Succeeds even when a privilege could not be assigned, and Marshal.GetLastWin32Error then
        /// reports ERROR_NOT_ALL_ASSIGNED, so a true result alone does not prove the privilege is
        /// on.
        /// </summary>
        [DllImport(AdvApi32, SetLastError = true)]
        public static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState,
            uint bufferLength, IntPtr previousState, IntPtr returnLength);

        /// <summary>
        /// The token comes back in a SafeTokenHandle, which closes it when disposed or finalized.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LogonUser(string username, string domain, string password, int logonType, int logonProvider,
            out SafeTokenHandle token);

        /// <summary>
        /// Returns a Win32 error code; loading a hive file under a key needs the backup and restore
        /// privileges enabled in the caller's token, which AdjustTokenPrivileges can enable.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode)]
        public static extern int RegLoadKey(IntPtr key, string subKey, string file);

        [DllImport(AdvApi32, CharSet = CharSet.Unicode)]
        public static extern int RegUnLoadKey(IntPtr key, string subKey);

        #endregion

        #region advapi32: service control manager

        /// <summary>
        /// A null machineName opens the local manager and a null databaseName the active database;
        /// the handle goes back through CloseServiceHandle.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr scManager, string serviceName, uint desiredAccess);

        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool QueryServiceConfig(IntPtr service, IntPtr serviceConfig, int bufSize, out int bytesNeeded);

        /// <summary>
        /// infoLevel picks the SERVICE_CONFIG structure; sizing works as for QueryServiceConfig.
        /// </summary>
        [DllImport(AdvApi32, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool QueryServiceConfig2(IntPtr service, uint infoLevel, IntPtr buffer, int bufSize, out int bytesNeeded);

        /// <summary>
        /// SERVICE_STATUS_PROCESS has a fixed size, so one call with its Marshal.SizeOf is enough.
        /// </summary>
        [DllImport(AdvApi32, SetLastError = true)]
        public static extern bool QueryServiceStatusEx(IntPtr service, int infoLevel, ref SERVICE_STATUS_PROCESS buffer, int bufSize,
            out int bytesNeeded);

        [DllImport(AdvApi32, SetLastError = true)]
        public static extern bool CloseServiceHandle(IntPtr scObject);

        #endregion

        #region advapi32: LSA and audit policy

        /// <summary>
        /// Returns an NTSTATUS; LsaNtStatusToWinError turns a non-zero one into a Win32 error code.
        /// </summary>
        [DllImport(AdvApi32)]
        public static extern uint LsaOpenPolicy(ref LSA_UNICODE_STRING systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes,
            int desiredAccess, out IntPtr policyHandle);

        /// <summary>
        /// With systemName IntPtr.Zero: the local machine.
        /// </summary>
        [DllImport(AdvApi32)]
        public static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, int desiredAccess,
            out IntPtr policyHandle);

        [DllImport(AdvApi32)]
        public static extern int LsaNtStatusToWinError(uint status);

        /// <summary>
        /// The buffer is an array of countReturned entries, each holding a SID pointer, and is
        /// freed with LsaFreeMemory.
        /// </summary>
        [DllImport(AdvApi32)]
        public static extern uint LsaEnumerateAccountsWithUserRight(IntPtr policyHandle, LSA_UNICODE_STRING[] userRight,
            out IntPtr enumerationBuffer, out int countReturned);

        [DllImport(AdvApi32)]
        public static extern uint LsaQueryInformationPolicy(IntPtr policyHandle, POLICY_INFORMATION_CLASS informationClass,
            out IntPtr buffer);

        [DllImport(AdvApi32)]
        public static extern uint LsaFreeMemory(IntPtr buffer);

        [DllImport(AdvApi32)]
        public static extern uint LsaClose(IntPtr objectHandle);

        /// <summary>
        /// The Audit functions return a one-byte BOOLEAN, hence the U1 marshaling; the default
        /// four-byte bool would also take in bytes the function never set.
        /// </summary>
        [DllImport(AdvApi32, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AuditEnumerateCategories(out IntPtr auditCategoriesArray, out uint countReturned);

        /// <summary>
        /// retrieveAllSubCategories is a BOOLEAN: non-zero lists the subcategories of every category.
        /// </summary>
        [DllImport(AdvApi32, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AuditEnumerateSubCategories(ref Guid auditCategoryGuid, byte retrieveAllSubCategories,
            out IntPtr auditSubCategoriesArray, out uint countReturned);

        /// <summary>
        /// subCategoryGuids points to policyCount GUIDs; auditPolicy receives that many
        /// AUDIT_POLICY_INFORMATION entries, released with AuditFree.
        /// </summary>
        [DllImport(AdvApi32, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool AuditQuerySystemPolicy(IntPtr subCategoryGuids, uint policyCount, out IntPtr auditPolicy);

        [DllImport(AdvApi32)]
        public static extern void AuditFree(IntPtr buffer);

        #endregion

        #region authz

        /// <summary>
        /// Passing IntPtr.Zero for the three callbacks uses no dynamic groups and no callback
        /// access checks.
        /// </summary>
        [DllImport(Authz, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool AuthzInitializeResourceManager(int flags, IntPtr accessCheck, IntPtr computeDynamicGroups,
            IntPtr freeDynamicGroups, string resourceManagerName, out IntPtr resourceManager);

        /// <summary>
        /// Builds a client context from a SID alone, without a logon; the identifier LUID is passed
        /// by value.
        /// </summary>
        [DllImport(Authz, SetLastError = true)]
        public static extern bool AuthzInitializeContextFromSid(int flags, IntPtr userSid, IntPtr resourceManager, IntPtr expirationTime,
            LUID identifier, IntPtr dynamicGroupArgs, out IntPtr clientContext);

        /// <summary>
        /// The result is written into reply, whose granted-access and error arrays the caller must
        /// allocate, one slot for each result the request asks for.
        /// </summary>
        [DllImport(Authz, SetLastError = true)]
        public static extern bool AuthzAccessCheck(int flags, IntPtr clientContext, ref AUTHZ_ACCESS_REQUEST request, IntPtr auditEvent,
            IntPtr securityDescriptor, IntPtr[] optionalSecurityDescriptorArray, int optionalSecurityDescriptorCount,
            ref AUTHZ_ACCESS_REPLY reply, out IntPtr accessCheckResults);

        [DllImport(Authz, SetLastError = true)]
        public static extern bool AuthzFreeContext(IntPtr clientContext);

        [DllImport(Authz, SetLastError = true)]
        public static extern bool AuthzFreeResourceManager(IntPtr resourceManager);

        #endregion

        #region ntdll and kernel32

        /// <summary>
        /// Returns an NTSTATUS, 0 on success; the out structure is sized for this process's pointer
        /// width.
        /// </summary>
        [DllImport(NtDll)]
        public static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
            out PROCESS_BASIC_INFORMATION processInformation, int processInformationLength, out int returnLength);

        /// <summary>
        /// numberOfBytesToRead and numberOfBytesRead are SIZE_T, hence IntPtr; buffer must stay
        /// fixed in memory during the call.
        /// </summary>
        [DllImport(NtDll)]
        public static extern int NtReadVirtualMemory(IntPtr processHandle, IntPtr baseAddress, IntPtr buffer, IntPtr numberOfBytesToRead,
            out IntPtr numberOfBytesRead);

        /// <summary>
        /// flags receives the process's DEP settings; permanent is true when they cannot be changed
        /// for that process.
        /// </summary>
        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool GetProcessDEPPolicy(IntPtr process, out DepFlags flags, out bool permanent);

        /// <summary>
        /// wow64Process is true for a 32-bit process running on 64-bit Windows.
        /// </summary>
        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool IsWow64Process(IntPtr process, out bool wow64Process);

        [DllImport(Kernel32, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        #endregion
    }
}
