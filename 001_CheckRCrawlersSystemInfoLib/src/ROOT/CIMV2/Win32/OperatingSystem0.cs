/*
 * Exposes the installed operating system's identity, service pack, architecture, product type,
 * locale fields and install date from one Win32_OperatingSystem object, with conversions done in
 * the base reader.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_OperatingSystem, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class OperatingSystem0 : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_OperatingSystem";

        public OperatingSystem0(ManagementObject obj)
            : base(obj)
        {
        }

        public string Caption => Get<string>("Caption");
        /// <summary>
        /// Major and minor read as 0 when WMI gives null, the same as an actual zero.
        /// </summary>
        public ushort ServicePackMajorVersion => Get<ushort>("ServicePackMajorVersion");
        public ushort ServicePackMinorVersion => Get<ushort>("ServicePackMinorVersion");
        public string Manufacturer => Get<string>("Manufacturer");
        public string Version => Get<string>("Version");
        public string OSArchitecture => Get<string>("OSArchitecture");
        public ProductTypeValues ProductType => GetEnum("ProductType", ProductTypeValues.NULL_ENUM_VALUE);
        public uint EncryptionLevel => Get<uint>("EncryptionLevel");
        public string SystemDirectory => Get<string>("SystemDirectory");
        public string SystemDrive => Get<string>("SystemDrive");
        public string CountryCode => Get<string>("CountryCode");
        public string Organization => Get<string>("Organization");
        /// <summary>
        /// Parsed from DMTF text into local time; empty or absent text gives DateTime.MinValue
        /// instead of throwing.
        /// </summary>
        public System.DateTime InstallDate => GetDate("InstallDate");

        public enum ProductTypeValues
        {
            Work_Station = 1,
            Domain_Controller = 2,
            Server = 3,
            /// <summary>
            /// A null or absent ProductType reads as 0, which no real type uses.
            /// </summary>
            NULL_ENUM_VALUE = 0
        }
    }
}
