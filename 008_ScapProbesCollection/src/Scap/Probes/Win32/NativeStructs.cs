using System;
using System.Runtime.InteropServices;

namespace Scap.Probes.Win32
{
    #region Enums

    /// <summary>
    /// The kind of account LookupAccountName/LookupAccountSid report (values of the native enum).
    /// </summary>
    internal enum SID_NAME_USE
    {
        SidTypeGroup = 2,
        SidTypeAlias = 4,
        SidTypeWellKnownGroup = 5
    }

    /// <summary>
    /// The kind of object GetNamedSecurityInfo reads.
    /// </summary>
    internal enum SE_OBJECT_TYPE
    {
        SE_FILE_OBJECT = 1,
        SE_REGISTRY_KEY = 4
    }

    /// <summary>
    /// How an EXPLICIT_ACCESS entry applies its rights; the audit modes mark SACL entries.
    /// </summary>
    internal enum ACCESS_MODE
    {
        SET_AUDIT_SUCCESS = 5,
        SET_AUDIT_FAILURE = 6
    }

    /// <summary>
    /// The kind of account a TRUSTEE names (native TRUSTEE_TYPE numbers; none is named here).
    /// </summary>
    internal enum TRUSTEE_TYPE
    {
    }

    /// <summary>
    /// Access rights of an LSA policy handle.
    /// </summary>
    internal enum POLICY_RIGHTS
    {
        POLICY_VIEW_AUDIT_INFORMATION = 0x00000002
    }

    internal enum POLICY_INFORMATION_CLASS
    {
        PolicyAuditEventsInformation = 2
    }

    #endregion Enums

    #region Structures

    internal struct USER_MODALS_INFO_0
    {
        public uint usrmod0_min_passwd_len;
        public uint usrmod0_max_passwd_age;
        public uint usrmod0_min_passwd_age;
        public uint usrmod0_force_logoff;
        public uint usrmod0_password_hist_len;
    }

    internal struct USER_MODALS_INFO_3
    {
        public uint usrmod3_lockout_duration;
        public uint usrmod3_lockout_observation_window;
        public uint usrmod3_lockout_threshold;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct USER_INFO_0
    {
        public string usri0_name;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct USER_INFO_23
    {
        public string usri23_name;
        public string usri23_full_name;
        public string usri23_comment;
        public uint usri23_flags;
        public IntPtr usri23_user_sid;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LOCALGROUP_USERS_INFO_0
    {
        public string groupname;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct GROUP_INFO_0
    {
        public string grpi0_name;
    }

    /// <summary>
    /// lgrmi1_sidusage holds a SID_NAME_USE number (1 user, 2 group, 5 well-known group).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct LOCALGROUP_MEMBERS_INFO_1
    {
        public IntPtr lgrmi1_sid;
        public int lgrmi1_sidusage;
        public string lgrmi1_name;
    }

    internal struct LSA_OBJECT_ATTRIBUTES
    {
        public int Length;
        public IntPtr RootDirectory;
        public IntPtr ObjectName;
        public uint Attributes;
        public IntPtr SecurityDescriptor;
        public IntPtr SecurityQualityOfService;
    }

    /// <summary>
    /// Length and MaximumLength count bytes, not characters.
    /// </summary>
    internal struct LSA_UNICODE_STRING
    {
        public ushort Length;
        public ushort MaximumLength;
        public IntPtr Buffer;
    }

    /// <summary>
    /// Holds one privilege, the only count the callers use.
    /// </summary>
    internal struct TOKEN_PRIVILEGES
    {
        public uint PrivilegeCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public LUID_AND_ATTRIBUTES[] Privileges;
    }

    /// <summary>
    /// EventAuditingOptions points to MaximumAuditEventCount option words, one per category.
    /// </summary>
    internal struct POLICY_AUDIT_EVENTS_INFO
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool AuditingMode;
        public IntPtr EventAuditingOptions;
        public uint MaximumAuditEventCount;
    }

    /// <summary>
    /// Value is the native AuditingInformation: POLICY_AUDIT_EVENT_SUCCESS (1) | _FAILURE (2).
    /// </summary>
    internal struct AUDIT_POLICY_INFORMATION
    {
        public Guid AuditSubCategoryGuid;
        public uint Value;
        public Guid AuditCategoryGuid;
    }

    /// <summary>
    /// lpDependencies is a list of strings ended by an empty one, so it is read by hand.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct QUERY_SERVICE_CONFIG
    {
        public uint dwServiceType;
        public uint dwStartType;
        public uint dwErrorControl;
        public string lpBinaryPathName;
        public string lpLoadOrderGroup;
        public uint dwTagId;
        public IntPtr lpDependencies;
        public string lpServiceStartName;
        public string lpDisplayName;
    }

    internal struct SERVICE_STATUS_PROCESS
    {
        public uint dwServiceType;
        public uint dwCurrentState;
        public uint dwControlsAccepted;
        public uint dwWin32ExitCode;
        public uint dwServiceSpecificExitCode;
        public uint dwCheckPoint;
        public uint dwWaitHint;
        public uint dwProcessId;
        public uint dwServiceFlags;
    }

    /// <summary>
    /// UNICODE_STRING as read from another process: Buffer is an address in that process.
    /// </summary>
    internal struct UnicodeString
    {
        public ushort Length;
        public ushort MaximumLength;
        public IntPtr Buffer;
    }

    /// <summary>
    /// Offsets in the PEB, for a process of this process's bitness.
    /// </summary>
    internal static class Peb
    {
        public static readonly int ProcessParametersOffset = IntPtr.Size == 8 ? 0x20 : 0x10;
    }

    /// <summary>
    /// Offsets of the UNICODE_STRING fields (and the environment block pointer) in
    /// RTL_USER_PROCESS_PARAMETERS, for a process of this process's bitness.
    /// </summary>
    internal static class RtlUserProcessParameters
    {
        private static readonly bool X64 = IntPtr.Size == 8;

        public static readonly int CurrentDirectoryOffset = X64 ? 0x38 : 0x24;
        public static readonly int DllPathOffset = X64 ? 0x50 : 0x30;
        public static readonly int ImagePathNameOffset = X64 ? 0x60 : 0x38;
        public static readonly int CommandLineOffset = X64 ? 0x70 : 0x40;
        public static readonly int EnvironmentOffset = X64 ? 0x80 : 0x48;
        public static readonly int WindowTitleOffset = X64 ? 0xB0 : 0x70;
        public static readonly int DesktopInfoOffset = X64 ? 0xC0 : 0x78;
        public static readonly int ShellInfoOffset = X64 ? 0xD0 : 0x80;
        public static readonly int RuntimeDataOffset = X64 ? 0xE0 : 0x88;
        /// <summary>Size in bytes of the environment block (Windows Vista and later).</summary>
        public static readonly int EnvironmentSizeOffset = X64 ? 0x3F0 : 0x290;
    }

    #endregion Structures
}
