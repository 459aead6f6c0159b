using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Scap.Probes.Win32
{
    /// <summary>
    /// Facts about the local operating system.
    /// </summary>
    internal static class OSHelper
    {
        public static bool Is64Bit
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// Which IP Helper tables the system offers: the extended ones with owning process (Windows XP
        /// SP2, Server 2003 SP1 and later), the plain ones (older NT), none elsewhere.
        /// </summary>
        public static SupportVersionEnum SupportVersion
        {
            get
            {
                // Version.MajorRevision carries the service pack number.
                var os = Environment.OSVersion;
                var v = os.Version;
                if (os.Platform != PlatformID.Win32NT || v.Major < 5)
                    return SupportVersionEnum.NotSupported;
                if (v.Major > 5 || v.Minor == 1 && v.MajorRevision >= 2 || v.Minor >= 2 && v.MajorRevision >= 1)
                    return SupportVersionEnum.Extended;
                return SupportVersionEnum.Standard;
            }
        }

        /// <summary>
        /// Whether the process runs under WOW64 (a 32-bit process on a 64-bit system).
        /// </summary>
        public static bool Is32BitProcessOn64BitProcessor(IntPtr processHandle)
        {
            bool wow64;
            if (!NativeMethods.IsWow64Process(processHandle, out wow64))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return wow64;
        }
    }
}
