/*
 * Wraps one optical drive object: string properties pass through the base Get, and Availability is
 * turned from WMI's integer into AvailabilityValues by GetEnum.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_CDROMDrive, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class CDROMDrive : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_CDROMDrive";

        public CDROMDrive(ManagementObject obj)
            : base(obj)
        {
        }

        public string PNPDeviceID => Get<string>("PNPDeviceID");
        public string Name => Get<string>("Name");
        public string Caption => Get<string>("Caption");
        /// <summary>
        /// A null or missing Availability gives NULL_ENUM_VALUE (0), which no real status uses; a
        /// number outside the list, such as 22, becomes an unnamed enum value rather than failing.
        /// </summary>
        public AvailabilityValues Availability => GetEnum("Availability", AvailabilityValues.NULL_ENUM_VALUE);
        public string MediaType => Get<string>("MediaType");

        public enum AvailabilityValues
        {
            Other0 = 1,
            Unknown0 = 2,
            Running_Full_Power = 3,
            Warning = 4,
            In_Test = 5,
            Not_Applicable = 6,
            Power_Off = 7,
            Off_Line = 8,
            Off_Duty = 9,
            Degraded = 10,
            Not_Installed = 11,
            Install_Error = 12,
            Power_Save_Unknown = 13,
            Power_Save_Low_Power_Mode = 14,
            Power_Save_Standby = 15,
            Power_Cycle = 16,
            Power_Save_Warning = 17,
            Paused = 18,
            Not_Ready = 19,
            Not_Configured = 20,
            Quiesced = 21,
            /// <summary>
            /// Zero is kept as the no-value marker, so every defined status starts at 1.
            /// </summary>
            NULL_ENUM_VALUE = 0
        }
    }
}
