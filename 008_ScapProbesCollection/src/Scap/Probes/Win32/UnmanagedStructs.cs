using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace Scap.Probes.Win32
{
    #region Enums

    /// <summary>
    /// Values are the predefined root key handles of the registry API.
    /// </summary>
    enum HKey : uint
    {
        LocalMachine = 0x80000002u,
        Users = 0x80000003u,
    }

    /// <summary>
    /// These bits are ORed together in the address table row type field, so test with a bitwise
    /// AND.
    /// </summary>
    [Flags]
    enum IPAddressType : ushort
    {
        MIB_IPADDR_PRIMARY=0x0001,
        MIB_IPADDR_DYNAMIC=0x0004,
        MIB_IPADDR_DISCONNECTED=0x0008,
        MIB_IPADDR_DELETED=0x0040,
        MIB_IPADDR_TRANSIENT=0x0080
    }

    /// <summary>
    /// Specifies whether the structure member is a trustee name, a security identifier (SID),
    /// or a binary reference to an AUTHZ_CLIENT_CONTEXT structure.
    /// </summary>
    internal enum TRUSTEE_FORM
    {
        /// <summary>
        /// Order matters: the native API reads these as the integers 0, 1, 2, 3 and 4.
        /// </summary>
        TRUSTEE_IS_SID,
        TRUSTEE_IS_NAME,
        TRUSTEE_BAD_FORM,
        /// <summary>
        /// In Windows Server 2008 and Windows Vista, no support.
        /// </summary>
        TRUSTEE_IS_OBJECTS_AND_SID,
        /// <summary>
        /// In Windows Server 2008 and Windows Vista, no support.
        /// </summary>
        TRUSTEE_IS_OBJECTS_AND_NAME
    } ;

    /// <summary>
    /// NO_MULTIPLE_TRUSTEE must remain 0 so that a zeroed TRUSTEE reads as a single trustee.
    /// </summary>
    internal enum MULTIPLE_TRUSTEE_OPERATION
    {
        NO_MULTIPLE_TRUSTEE,
        /// <summary>
        /// In Windows Server 2008 and Windows Vista, no support.
        /// </summary>
        TRUSTEE_IS_IMPERSONATE
    } ;

    /// <summary>
    /// Each flag tells CreateProcess which STARTUPINFO fields to honour; a field whose flag is
    /// clear is ignored.
    /// </summary>
    [Flags]
    enum StartupFlags : uint
    {
        UseShowWindow = 1,
        UseSize = 2,
        UsePosition = 4,
        UseCountChars = 8,
        UseFillAttribute = 0x10,
        RunFullScreen = 0x20,
        ForceOnFeedback = 0x40,
        ForceOffFeedback = 0x80,
        UseStdHandles = 0x100,
        UseHotkey = 0x200,
    }

    /// <summary>
    /// Used with the DEP policy API. 3 combines Enable and DisableAtlThunkEmulation.
    /// </summary>
    enum DepFlags : uint
    {
        Disable = 0,
        Enable = 0x00000001,
        DisableAtlThunkEmulation = 0x00000002
    }

    /// <summary>
    /// Bits returned by GetVolumeInformation; one volume usually reports several at once.
    /// </summary>
    [FlagsAttribute]
    internal enum FileSystemFeature : uint
    {
        /// <summary>
        /// The file system supports case-sensitive file names.
        /// </summary>
        CaseSensitiveSearch = 1,

        /// <summary>
        /// The file system preserves the case of file names when it places a name on disk.
        /// </summary>
        CasePreservedNames = 2,

        /// <summary>
        /// The file system supports Unicode in file names as they appear on disk.
        /// </summary>
        UnicodeOnDisk = 4,

        /// <summary>
        /// The file system preserves and enforces ACLs. For example, NTFS preserves and enforces ACLs, 
        /// and FAT does not.
        /// </summary>
        PersistentAcls = 8,

        /// <summary>
        /// The file system supports file-based compression.
        /// </summary>
        FileCompression = 0x10,

        /// <summary>
        /// The file system supports disk quotas.
        /// </summary>
        VolumeQuotas = 0x20,

        /// <summary>
        /// The file system supports sparse files.
        /// </summary>
        SupportsSparseFiles = 0x40,

        /// <summary>
        /// The file system supports reparse points.
        /// </summary>
        SupportsReparsePoints = 0x80,

        /// <summary>
        /// The file system supports remote storage.
        /// </summary>
        SupportsRemoteStorage = 0x100,

        /// <summary>
        /// The specified volume is a compressed volume, for example, a DoubleSpace volume.
        /// </summary>
        VolumeIsCompressed = 0x8000,

        /// <summary>
        /// The file system supports object identifiers.
        /// </summary>
        SupportsObjectIDs = 0x10000,

        /// <summary>
        /// The file system supports the Encrypted File System (EFS).
        /// </summary>
        SupportsEncryption = 0x20000,

        /// <summary>
        /// The file system supports named streams.
        /// </summary>
        NamedStreams = 0x40000,

        /// <summary>
        /// The specified volume is read-only.
        /// </summary>
        ReadOnlyVolume = 0x80000,

        SequentialWriteOnce = 0x00100000,

        /// <summary>
        /// The file system supports transaction processing. This includes atomic transactions, 
        /// nested transactions, and transacted operations.
        /// </summary>
        SupportsTransactions = 0x200000,
        FileSupportsHardLinks = 0x00400000,
        FileSupportsExtendedAttributes = 0x00800000,
        FileSupportsOpenByFileId = 0x01000000,
        FileSupportsUsnJournal = 0x02000000
    }

    /// <summary>
    /// Bits of the Flags field in the process parameters block. 0x1 means the string pointers are
    /// absolute rather than offsets.
    /// </summary>
    [Flags]
    internal enum RtlUserProcessFlags : uint
    {
        ParamsNormalized = 0x00000001,
        ProfileUser=0x00000002,
        ProfileKernel=0x00000004,
        ProfileServer=0x00000008,
        Reserve1Mb=0x00000020,
        Reserve16Mb=0x00000040,
        CaseSensitive=0x00000080,
        DisableHeapDecommit=0x00000100, 
        DllRedirectionLocal=0x00001000, 
        AppManifestPresent=0x00002000,
        ImageKeyMissing=0x00004000,
        OptInProcess=0x00020000
    }

    /// <summary>
    /// Passed as the flags of AuthzInitializeContextFromSid; NONE keeps token group evaluation
    /// enabled.
    /// </summary>
    [Flags]
    internal enum AuthzContextFlags : int
    {
        NONE = 0x00000000,
        SKIP_TOKEN_GROUPS = 0x00000002,  // Authorization context skips token groups set.
        REQUIRE_S4U_LOGON = 0x00000004,  // Authorization context requires S4U logon.
        COMPUTE_PRIVILEGES = 0x00000008 // Authorization context computes privileges.
    }

    /// <summary>
    /// VALID_INIT_FLAGS equals NO_AUDIT | INITIALIZE_UNDER_IMPERSONATION, 0x1 | 0x2 = 0x3.
    /// </summary>
    [Flags]
    internal enum AuthzResourceManagerFlags : int
    {
        NONE = 0x00000000,  //No flags
        NO_AUDIT = 0x00000001,  //This flag must be specified when a resource manager that can authorize both user and 
        //device clients does not plan to generate security audit messages.
        INITIALIZE_UNDER_IMPERSONATION = 0x00000002, //call __AuthzInitializeResourceManager with 
        //AUTHZ_INITIALIZE_USE_CLIENT_TOKEN_FOR_IDENTITY to identify the client
        VALID_INIT_FLAGS = 0x00000003    // Valid flags
    }

    /// <summary>
    /// With NO_DEEP_COPY_SD the caller must keep the security descriptor alive while the access
    /// check result is still used.
    /// </summary>
    [FlagsAttribute]
    internal enum AuthzAccessCheckFlags : int
    {
        /// <summary>
        /// All flags are default.
        /// </summary>
        NONE = 0x0000,  //no flags
        /// <summary>
        /// Do not make a local copy of the specified security descriptor. 
        /// This local copy is used later to respond to the caller's other access checks.
        /// </summary>
        NO_DEEP_COPY_SD = 0x0001 //do not make a local copy of the specified security descriptor
    }

    /// <summary>
    /// Either audit bit requires audit instance information; NONE needs none.
    /// </summary>
    [FlagsAttribute]
    internal enum AuthzGenerateFlags : int
    {
        NONE = 0x00000000,
        SUCCESS_AUDIT = 0x00000001, // Perform success auditing. AuthzAccessCheck must be called with AUTHZ_AUDIT_INSTANCE_INFORMATION. This is the argument that contains the object name and other auditing parameters.
        FAILURE_AUDIT = 0x00000002  // Perform failure auditing. AuthzAccessCheck must be called with AUTHZ_AUDIT_INSTANCE_INFORMATION. This is the argument that contains the object name and other auditing parameters.
    }

    /// <summary>
    /// Guard, NoCache and WriteCombine are modifiers ORed onto one base value, for example
    /// ReadWrite | Guard = 0x104.
    /// </summary>
    [Flags]
    internal enum MemoryProtection : uint
    {
        AccessDenied = 0x00000000,  // No access.
        Execute = 0x00000010,       // Contents of the page can be executed.
        ExecuteRead = 0x00000020,   // Contents of the page can be executed and read.
        ExecuteReadWrite = 0x00000040,  // Contents of the page can be executed and read and written.
        ExecuteWriteCopy = 0x00000080,  // Contents of the page can be executed and read and written. If a write operation occurs, the OS provides a new page to the process.
        Guard = 0x00000100,             // Pages in the region are guard pages.
        NoCache = 0x00000200,           // Don't cache the contents.
        WriteCombine = 0x00000400,      // Write combined.

        // Original options
        NoAccess = 0x00000001,      // No access to the contents.
        ReadOnly = 0x00000002,      // Contents of the page can be read.
        ReadWrite = 0x00000004,     // Contents of the page can be read and written.
        WriteCopy = 0x00000008      // Contents of the page can be read and written. If a write operation occurs, the OS provides a new page.
    }

    /// <summary>
    /// Commit, Reserve and Free are the values VirtualQuery reports; the rest are allocation and
    /// free request flags.
    /// </summary>
    [Flags]
    internal enum MemoryState : uint
    {
        Commit = 0x00001000,
        Reserve = 0x00002000,
        Decommit = 0x00004000,
        Release = 0x00008000,
        Free = 0x00010000,
        Reset = 0x00080000,
        Physical = 0x00400000,
        LargePages = 0x20000000
    }

    /// <summary>
    /// Values match the Type field of MEMORY_BASIC_INFORMATION and are not combined.
    /// </summary>
    internal enum MemoryType
    {
        Image = 0x1000000,
        Mapped = 0x40000,
        Private = 0x20000
    }

    internal enum SupportVersionEnum
    {
        Unknown,
        Standard,
        Extended,
        NotSupported
    }

    /// <summary>
    /// PROTECTED_DACL_SECURITY_INFORMATION sets bit 31, so the enum must stay uint rather than int.
    /// </summary>
    [Flags]
    internal enum SECURITY_INFORMATION : uint
    {
        OWNER_SECURITY_INFORMATION = 0x00000001,
        GROUP_SECURITY_INFORMATION = 0x00000002,
        DACL_SECURITY_INFORMATION = 0x00000004,
        SACL_SECURITY_INFORMATION = 0x00000008,
        UNPROTECTED_SACL_SECURITY_INFORMATION = 0x10000000,
        UNPROTECTED_DACL_SECURITY_INFORMATION = 0x20000000,
        PROTECTED_SACL_SECURITY_INFORMATION = 0x40000000,
        PROTECTED_DACL_SECURITY_INFORMATION = 0x80000000,
        LABEL_SECURITY_INFORMATION = 0x00000010
    }

    /// <summary>
    /// Order must follow the string fields of the process parameters block, since the position
    /// selects the field.
    /// </summary>
    internal enum PebOffset
    {
        CurrentDirectoryPath,
        DllPath,
        ImagePathName,
        CommandLine,
        WindowTitle,
        DesktopName,
        ShellInfo,
        RuntimeData
    }

    /// <summary>
    /// Levels give depth in the object type hierarchy; the root GUID entry must be level 0.
    /// </summary>
    enum OBJECT_TYPE_LEVEL
    {
        ACCESS_OBJECT_GUID = 0,
        ACCESS_PROPERTY_SET_GUID = 1,
        ACCESS_PROPERTY_GUID = 2,
        ACCESS_MAX_LEVEL = 4
    }

    /// <summary>
    /// Position is the class number passed to the memory query call, so entries must not be
    /// reordered.
    /// </summary>
    enum MemoryInformationClass
    { 
        MemoryBasicInformation,
        MemoryWorkingSetInformation,
        MemoryMappedFilenameInformation, 
        MemoryRegionInformation, 
        MemoryWorkingSetExInformation
    }

    /// <summary>
    /// The Description text holds the native constant name for each GetDriveType result.
    /// </summary>
    internal enum Win32DriveType : uint
    {        
        [Description("DRIVE_UNKNOWN")]
        Unknown = 0,
        [Description("DRIVE_NO_ROOT_DIR")]
        Error = 1,
        [Description("DRIVE_REMOVABLE")]
        Removable = 2,
        [Description("DRIVE_FIXED")]
        Fixed = 3,
        [Description("DRIVE_REMOTE")]
        Remote = 4,
        [Description("DRIVE_CDROM")]
        CDROM = 5,
        [Description("DRIVE_RAMDISK")]
        RAMDisk = 6,
    }

    /// <summary>
    /// Numbering starts at 1 because 0 is not a valid information class for GetAclInformation.
    /// </summary>
    enum ACL_INFORMATION_CLASS
    {
        AclRevisionInformation = 1,
        AclSizeInformation
    }

    #endregion Enums

    #region Structures

    /// <summary>
    /// Identifies an object type element in a hierarchy of object types.
    /// </summary>
    internal struct OBJECT_TYPE_LIST
    {
        /// <summary>
        /// Fields follow the native layout: level, then a reserved field that must be zero, then a
        /// GUID pointer.
        /// </summary>
        OBJECT_TYPE_LEVEL Level;
        int Sbz;
        IntPtr ObjectType;
    }

    /// <summary>
    /// Specifies the access request used by the AuthzAccessCheck function.
    /// </summary>
    internal struct AUTHZ_ACCESS_REQUEST {
        /// <summary>
        /// Field order must match the native structure because it is marshalled sequentially.
        /// </summary>
        public int DesiredAccess;
        public Byte[] PrincipalSelfSid;
        public OBJECT_TYPE_LIST[] ObjectTypeList;
        public int ObjectTypeListLength;
        public System.IntPtr OptionalArguments;
    }

    /// <summary>
    /// Contains trustee information that is used by the EXPLICIT_ACCESS structure.
    /// </summary>
    internal struct TRUSTEE {
        /// <summary>
        /// Sequential layout; the two enum fields come before TrusteeForm, which selects how
        /// ptstrName is read.
        /// </summary>
        public IntPtr pMultipleTrustee;
        public MULTIPLE_TRUSTEE_OPERATION MultipleTrusteeOperation; //  MULTIPLE_TRUSTEE_OPERATION
        public TRUSTEE_FORM TrusteeForm;         //  TRUSTEE_FORM
        public TRUSTEE_TYPE TrusteeType;         //  TRUSTEE_TYPE
        /// <summary>
        /// Holds a SID pointer or a name string pointer, depending on TrusteeForm.
        /// </summary>
        public IntPtr ptstrName;
    } ;

    /// <summary>
    /// Contains access rights related to a specified trustee.
    /// </summary>
    internal struct EXPLICIT_ACCESS {
        public int grfAccessPermissions;
        public ACCESS_MODE grfAccessMode;
        public int grfInheritance;
        public TRUSTEE Trustee;
    }

    /// <summary>
    /// Contains the result information that is obtained when the AuthzAccessCheck function performs an access check.
    /// </summary>
    internal struct AUTHZ_ACCESS_REPLY
    {
        /// <summary>
        /// Each pointer refers to an array with ResultListLength entries that the caller allocates.
        /// </summary>
        public int ResultListLength;
        public IntPtr GrantedAccessMask;
        public IntPtr SaclEvaluationResults;
        public IntPtr Error;
    }

    // Redefine the _ACE_HEADER structure.
    internal struct ACE_HEADER
    {
        public Byte AceType;
        public Byte AceFlags;
        /// <summary>
        /// AceSize counts the whole ACE in bytes, header included, and is used to step to the next
        /// ACE.
        /// </summary>
        public short AceSize;
    }

    // Redefine the _ACCESS_ALLOWED_ACE structure.
    internal struct ACCESS_ALLOWED_ACE
    {
        public ACE_HEADER Header;
        public int Mask;
        /// <summary>
        /// Only the first four bytes of the SID; the rest follows in memory, so read it from this
        /// field's address.
        /// </summary>
        public int SidStart;
    }

    // Redefine the _ACL_SIZE_INFORMATION structure.
    internal struct ACL_SIZE_INFORMATION
    {
        /// <summary>
        /// AclBytesInUse plus AclBytesFree is the total ACL size.
        /// </summary>
        public UInt32 AceCount;
        public UInt32 AclBytesInUse;
        public UInt32 AclBytesFree;
    }

    /// <summary>
    /// Layout of the basic class of NtQueryInformationProcess; IntPtr fields let one definition fit
    /// 32 and 64 bit.
    /// </summary>
    internal struct PROCESS_BASIC_INFORMATION
    {
        public int ExitStatus;
        public IntPtr PebBaseAddress;
        public IntPtr AffinityMask;
        public int BasePriority;
        public IntPtr UniqueProcessId;
        public IntPtr InheritedFromUniqueProcessId;
    }

    /// <summary>
    /// Every field must stay in native order even when unused, since NetUserGetInfo level 2 buffers
    /// are read by offset.
    /// </summary>
    internal struct USER_INFO_2
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string usri2_name;
        
        string usri2_password;

        uint usri2_password_age;    

        uint usri2_priv;
        
        string usri2_home_dir;
        
        string usri2_comment;
        
        public uint usri2_flags;
        
        string usri2_script_path ;
        
        uint usri2_auth_flags;
        
        string usri2_full_name;
        
        string usri2_usr_comment;
        
        string usri2_parms ;
        
        string usri2_workstations;
        
        /// <summary>
        /// Seconds since 1 January 1970 UTC; 0 means no logon is recorded.
        /// </summary>
        public uint usri2_last_logon;
        
        uint usri2_last_logoff;
        
        uint usri2_acct_expires;
        
        uint usri2_max_storage;
        
        uint usri2_units_per_week;
        
        string usri2_logon_hours;
        
        uint usri2_bad_pw_count;
        
        uint usri2_num_logons;
        
        string usri2_logon_server;
        
        uint usri2_country_code;
        
        uint usri2_code_page;
    }

    internal struct LUID {
        /// <summary>
        /// Split into a 64-bit value of HighPart * 2^32 + LowPart.
        /// </summary>
        public uint LowPart;
        public int HighPart;
    }

    internal struct LUID_AND_ATTRIBUTES {
        public LUID Luid;
        public uint Attributes;
    }

    /// <summary>
    /// Doubly linked list node; Flink and Blink are addresses in the other process, not local
    /// pointers.
    /// </summary>
    internal struct ListEntry {
        public IntPtr Flink;
        public IntPtr Blink;
    }

    internal struct MEMORY_BASIC_INFORMATION {
        // Base address of the region of pages.
        public IntPtr BaseAddress;

        // Base address of a range of pages within the region.
        public IntPtr AllocationBase;

        // Memory protection when the region was initially allocated.
        public int AllocationProtect;

        // Size, in bytes, of the region.
        public IntPtr RegionSize;

        // State of the pages in the region.
        public int State;

        // Access protection of the pages in the region.
        public int Protect;

        // Type of pages in the region.
        public int Type;
    }

    internal struct DNS_RECORD
    {
        /// <summary>
        /// Next record in the list returned by DnsQuery, or zero at the end.
        /// </summary>
        public IntPtr pNext;
        public string pName;

        [MarshalAs(UnmanagedType.U2)]
        public UInt16 wType;

        [MarshalAs(UnmanagedType.U2)]
        public UInt16 wDataLength;
        public DNS_RECORD_FLAGS flags;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwTtl;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwReserved;

        /// <summary>
        /// DW and S both sit at offset 0, so they are two views of one 32-bit flags value.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DNS_RECORD_FLAGS
        {
            [field: FieldOffset(0)]
            [field: MarshalAs(UnmanagedType.U4)]
            public UInt32 DW;

            [field: FieldOffset(0)]
            [field: MarshalAs(UnmanagedType.U4)]
            public UInt32 S;
        }
    }

    internal struct DNS_A_DATA
    {
        /// <summary>
        /// IPv4 address in network byte order as stored in memory.
        /// </summary>
        public UInt32 IpAddress;
    }

    internal struct DnsCacheEntry
    {
        public IntPtr pNext;

        [MarshalAs(UnmanagedType.LPWStr)]
        public String pszName;

        public UInt16 wType;
        public UInt16 wDataLength;
        /// <summary>
        /// Width differs from the 32-bit flags of DNS_RECORD, so the size must match the cache API
        /// that fills this.
        /// </summary>
        public UInt64 dwFlags;
    }

    internal struct LSA_ENUMERATION_INFORMATION
    {
        /// <summary>
        /// Points into a buffer owned by the LSA enumeration call, so it is only valid until that
        /// buffer is freed.
        /// </summary>
        public IntPtr PSid;
    }

    #endregion Structures
}
