/*
 * Exposes one memory module's slot labels, capacity, speed, width and form factor from a
 * Win32_PhysicalMemory object; numeric fields pass through Get and FormFactor through GetEnum.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_PhysicalMemory, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class PhysicalMemory : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_PhysicalMemory";

        public PhysicalMemory(ManagementObject obj)
            : base(obj)
        {
        }

        public string BankLabel => Get<string>("BankLabel");
        public string DeviceLocator => Get<string>("DeviceLocator");
        public string Tag => Get<string>("Tag");
        /// <summary>
        /// Capacity is in bytes; a null value reads as 0, as do Speed and DataWidth below, so zero
        /// can mean either an absent or a zero value.
        /// </summary>
        public ulong Capacity => Get<ulong>("Capacity");
        public uint Speed => Get<uint>("Speed");
        public ushort DataWidth => Get<ushort>("DataWidth");
        public FormFactorValues FormFactor => GetEnum("FormFactor", FormFactorValues.NULL_ENUM_VALUE);

        public enum FormFactorValues
        {
            Unknown0 = 0,
            Other0 = 1,
            SIP = 2,
            DIP = 3,
            ZIP = 4,
            SOJ = 5,
            Proprietary = 6,
            SIMM = 7,
            DIMM = 8,
            TSOP = 9,
            PGA = 10,
            RIMM = 11,
            SODIMM = 12,
            SRIMM = 13,
            SMD = 14,
            SSMP = 15,
            QFP = 16,
            TQFP = 17,
            SOIC = 18,
            LCC = 19,
            PLCC = 20,
            BGA = 21,
            FPBGA = 22,
            LGA = 23,
            FB_DIMM = 24,
            /// <summary>
            /// The no-value marker is 25 because 0 already means Unknown0; a null FormFactor
            /// therefore stays apart from a module that reports unknown.
            /// </summary>
            NULL_ENUM_VALUE = 25
        }
    }
}
