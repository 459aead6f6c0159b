/*
 * Declares the IIS metabase admin COM interface and the uint enums its calls take as flags and
 * filters. Interop dispatches by vtable slot, so methods must stay in declared order, and
 * parameterless stubs only hold slots. A caller opens a key handle, reads keys or data under it,
 * then closes it. Data crosses the boundary through METADATA_RECORD or a raw buffer of
 * METADATA_GETALL_RECORD entries.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Scap.Probes.Collection.Misc
{
    /// <summary>
    /// InterfaceIsIUnknown puts AddKey straight after the IUnknown methods, and the GUID must equal
    /// the native interface ID or casting the COM object fails.
    /// </summary>
    [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
    Guid("70B51430-B6CA-11d0-B9B9-00A0C922E750")]
    internal interface IMSAdminBase
    {
        void AddKey(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath);

        void DeleteKey(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath);

        void DeleteChildKeys(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath);

        /// <summary>
        /// PreserveSig returns the raw HRESULT instead of throwing, so a caller can try index 0, 1,
        /// 2 and stop at the first nonzero result; pszMDName needs capacity for the name written
        /// back.
        /// </summary>
        [PreserveSig]
        int EnumKeys(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath,
                       StringBuilder pszMDName,
                       uint index);

        void CopyKey(IntPtr hMDSourceHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDSourcePath,
                                   IntPtr hMDDestHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDDestPath,
                                   bool bMDOverwriteFlag,
                                   bool bMDCopyFlag);


        void RenameKey(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath,
                                      [MarshalAs(UnmanagedType.LPWStr)] string pszMDNewName);

        void SetData(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath,
                            ref METADATA_RECORD pmdrMDData);

        /// <summary>
        /// Unlike EnumKeys, any failing HRESULT here is thrown as a COMException rather than
        /// returned.
        /// </summary>
        void GetData(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath,
                            [MarshalAs(UnmanagedType.Struct)]
                       ref METADATA_RECORD pmdrMDData,
                            out uint pdwMDRequiredDataLen);

        void DeleteData(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath,
                               uint dwMDIdentifier,
                               uint dwMDDataType);

        /// <summary>
        /// This stub keeps GetAllData and the later methods on their native slots; removing it
        /// shifts every following call.
        /// </summary>
        void EnumData();

        /// <summary>
        /// Fills the caller-owned buffer of size bytes with METADATA_GETALL_RECORD entries, and
        /// attributes, userType and dataType take the enum values below as uint.
        /// </summary>
        void GetAllData(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath,
            uint attributes,
            uint userType,
            uint dataType,
            out uint count,
            out uint set,
            uint size,
            IntPtr buffer,
            out uint required);


        void DeleteAllData();

        void CopyData();

        void GetDataPaths();

        /// <summary>
        /// The handle written to phMDNewHandle must later be passed to CloseKey.
        /// </summary>
        void OpenKey(IntPtr hMDHandle, [MarshalAs(UnmanagedType.LPWStr)] string pszMDPath,
                            uint dwMDAccessRequested,
                            uint dwMDTimeOut,
                            out IntPtr phMDNewHandle);

        void CloseKey(IntPtr hMDHandle);

        void ChangePermissions(IntPtr hMDHandle,
                                          uint dwMDTimeOut,
                                          uint dwMDAccessRequested);

        void SaveData();

        void GetHandleInfo();

        void GetSystemChangeNumber();

        void GetDataSetNumber();

        void SetLastChangeTime();

        void GetLastChangeTime();

        void KeyExchangePhase1();

        void KeyExchangePhase2();

        void Backup();

        void Restore();

        void EnumBackups();

        void DeleteBackup();

        void UnmarshalInterface();

        void GetServerGuid();
    }

    /// <summary>
    /// Each value is a single bit, so flags can be ORed together; INHERIT | PARTIAL_PATH gives 0x3.
    /// </summary>
    enum METADATA_ATTRIBUTES : uint
    {
        METADATA_NO_ATTRIBUTES = 0x00000000,
        METADATA_INHERIT = 0x00000001,
        METADATA_PARTIAL_PATH = 0x00000002,
        METADATA_SECURE = 0x00000004,
        METADATA_REFERENCE = 0x00000008,
        METADATA_VOLATILE = 0x00000010,
        METADATA_ISINHERITED = 0x00000020,
        METADATA_INSERT_PATH = 0x00000040,
        METADATA_LOCAL_MACHINE_ONLY = 0x00000080,
        METADATA_NON_SECURE_ONLY = 0x00000100,
    }

    enum METADATA_USER_TYPE : uint
    {
        ALL_METADATA = 0,
        IIS_MD_UT_SERVER = 1,
        IIS_MD_UT_FILE = 2,
        IIS_MD_UT_WAM = 100,
        ASP_MD_UT_APP = 101,
        IIS_MD_UT_END_RESERVED = 2000
    }

    /// <summary>
    /// Later members take consecutive implicit values: DWORD_METADATA is 1, MULTISZ_METADATA is 5
    /// and INVALID_END_METADATA is 6.
    /// </summary>
    enum METADATA_TYPES : uint
    {
        ALL_METADATA = 0,
        DWORD_METADATA,
        STRING_METADATA,
        BINARY_METADATA,
        EXPANDSZ_METADATA,
        MULTISZ_METADATA,
        INVALID_END_METADATA,
    }
}
