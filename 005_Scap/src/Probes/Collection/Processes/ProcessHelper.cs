/*
 * Gathers process details for the process probers, either by reading the target process's memory
 * or through WMI. NtQueryInformationProcess gives the parent pid and the PEB address. Command
 * line, image path and current directory are read by following the PEB to its process parameters
 * and then to a counted UTF-16 string, using ReadMemory overloads that end in NtReadVirtualMemory.
 * When the probe itself is 32-bit and Is32BitProcess is false for the target, command line and
 * image path are asked from WMI first, and the memory read is used if WMI throws. Native failures
 * surface as Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;
using System.Linq;
using Scap.Bridge.Extensions;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Processes {
    internal static class ProcessHelper {
        /// <summary>
        /// Information class 0 is ProcessBasicInformation, whose InheritedFromUniqueProcessId is
        /// the parent pid, narrowed here to int. A non-zero NTSTATUS throws with the status shown
        /// in hex.
        /// </summary>
        internal static int GetParentProcessID(IntPtr handle) {
            var pbi = new PROCESS_BASIC_INFORMATION();

            int retLen;
            var stat = NativeMethods.NtQueryInformationProcess(handle, 0, out pbi, Marshal.SizeOf(pbi), out retLen);
            if (stat != 0) //0 is STATUS_SUCCESS
            {
                throw new Win32Exception(stat, string.Format("NtQueryInformationProcess failed with status 0x{0:X8}.", stat));
            } else {
                return pbi.InheritedFromUniqueProcessId.ToInt32();
            }
        }

        internal static bool GetDEP(IntPtr handle) {
            DepFlags flags;
            bool permanent;
            NativeMethods.GetProcessDEPPolicy(handle, out flags, out permanent);
            // The Enable bit counts as on, whatever other flags are set. The return status of
            // GetProcessDEPPolicy is ignored, so a failed call reports whatever the flags hold.
            return (flags & DepFlags.Enable) != 0;
        }

        internal static string GetProcessNameFromWmi(int pid) {
            using (var searcher = new ManagementObjectSearcher("ROOT\\CIMV2",
                         string.Format("SELECT Name FROM Win32_Process Where ProcessId='{0}'", pid))) {
              // First throws InvalidOperationException when WMI returns no row, for example after
              // the process has exited, so callers get an exception rather than a null name.
              return (string) searcher.Get().Cast<ManagementObject>().First()["Name"];
            }
        }

        internal static string GetProcessCommandLine(IntPtr handle, int id) {
            // The direct PEB read is used whenever the probe is 64-bit or the target passes
            // Is32BitProcess. Only a 32-bit probe looking at a process that fails that check goes
            // through WMI.
            if (Is32BitProcess(handle) || Environment.Is64BitProcess) {
                return GetProcessCommandLine(handle);
            }

            try {
                using (var searcher = new ManagementObjectSearcher("ROOT\\CIMV2", "SELECT commandline FROM win32_process WHERE ProcessId = " + id.ToString()))
                using (var processList = searcher.Get()) {
                    var commandLine = string.Empty;
                    // If several rows come back the last one wins. No rows or a null column give
                    // an empty string, which callers treat as missing.
                    foreach (ManagementObject obj in processList) {
                        commandLine = obj["commandline"] != null ? obj["commandline"].ToString() : string.Empty;
                    }

                    return commandLine;
                }
            } catch (Exception) {
                // Any WMI failure falls back to the direct memory read, which can itself throw.
                return GetProcessCommandLine(handle);
            }
        }

        internal static string GetProcessImagePath(IntPtr handle, int id) {
            if (Is32BitProcess(handle) || Environment.Is64BitProcess) {
                return GetProcessImagePath(handle);
            }

            try {
                using (var searcher = new ManagementObjectSearcher("ROOT\\CIMV2", "SELECT ExecutablePath FROM win32_process WHERE ProcessId = " + id.ToString()))
                using (var processList = searcher.Get()) {
                    var executablePath = string.Empty;
                    foreach (ManagementObject obj in processList) {
                        // Same rules as the command-line query: the last row wins, and no row or a
                        // null column gives an empty string.
                        executablePath = obj["ExecutablePath"] != null ? obj["ExecutablePath"].ToString() : string.Empty;
                    }

                    return executablePath;
                }
            } catch (Exception) {
                return GetProcessImagePath(handle);
            }
        }

        private static string GetProcessCommandLine(IntPtr handle) {
            var pbi = new PROCESS_BASIC_INFORMATION();
            int retLen;
            var stat = NativeMethods.NtQueryInformationProcess(handle, 0, out pbi, Marshal.SizeOf(typeof (PROCESS_BASIC_INFORMATION)), out retLen);
            if (stat != 0) //0 is STATUS_SUCCESS
            {
                throw new Win32Exception(stat, string.Format("NtQueryInformationProcess failed with status 0x{0:X8}.", stat));
            }

            var commandLine = GetPebString(PebOffset.CommandLine, pbi.PebBaseAddress, handle);
            // GetPebString returns the raw UTF-16 text, and every embedded NUL character in it is
            // then replaced by a double quote.
            commandLine = commandLine.Replace("\0", "\"");
            return commandLine;
        }

        private static string GetProcessImagePath(IntPtr handle) {
            var pbi = new PROCESS_BASIC_INFORMATION();
            int retLen;
            var stat = NativeMethods.NtQueryInformationProcess(handle, 0, out pbi, Marshal.SizeOf(typeof (PROCESS_BASIC_INFORMATION)), out retLen);
            if (stat != 0) //0 is STATUS_SUCCESS
            {
                throw new Win32Exception(stat, string.Format("NtQueryInformationProcess failed with status 0x{0:X8}.", stat));
            }

            return GetPebString(PebOffset.ImagePathName, pbi.PebBaseAddress, handle);
        }

        internal static string GetProcessCurrentDir(IntPtr handle) {
            var pbi = new PROCESS_BASIC_INFORMATION();
            int retLen;
            var stat = NativeMethods.NtQueryInformationProcess(handle, 0, out pbi, Marshal.SizeOf(typeof (PROCESS_BASIC_INFORMATION)), out retLen);
            if (stat != 0) //0 is STATUS_SUCCESS
            {
                throw new Win32Exception(stat, string.Format("NtQueryInformationProcess failed with status 0x{0:X8}.", stat));
            }

            return GetPebString(PebOffset.CurrentDirectoryPath, pbi.PebBaseAddress, handle);
        }

        private static bool Is32BitProcess(IntPtr handle) {
            // True when the OS is 32-bit, or when OSHelper reports the handle's process as 32-bit
            // on a 64-bit processor.
            return !Environment.Is64BitOperatingSystem || OSHelper.Is32BitProcessOn64BitProcessor(handle);
        }

        //to be used to add the Offset to the IntPtr, properly accounting for the fact that we don't know whether we're dealing with a 32-bit or 64-bit app
        private static IntPtr IncrementPtr(IntPtr ptr, int value) {
            // The arithmetic follows the probe's own pointer width: ToInt32 on a 32-bit probe,
            // ToInt64 otherwise, e.g. 0x1000 plus 0x10 gives 0x1010.
            return IntPtr.Size == 4 ? new IntPtr(ptr.ToInt32() + value) : new IntPtr(ptr.ToInt64() + value);
        }

        /// <summary>
        /// Performs three reads in order, each one depending on the previous result: the parameters
        /// pointer from the PEB, the UNICODE_STRING header inside the parameters, and then the
        /// string bytes.
        /// </summary>
        private static unsafe string GetPebString(PebOffset offset, IntPtr pebBaseAddress, IntPtr handle) {
            //Let's read the Peb to get the ProcessParameters...
            var processParametersPtr = stackalloc byte[IntPtr.Size];
            // The slot is IntPtr.Size bytes, so the pointer is read with the probe's own pointer
            // width.
            ReadMemory(IncrementPtr(pebBaseAddress, Peb.ProcessParametersOffset), processParametersPtr,
                       IntPtr.Size, handle);

            var processParameters = *(IntPtr*) processParametersPtr;

            //...then, based on the "Offset" parameter calculate the offset of the structure to read...
            var stringOffset = GetPebOffset(offset);

            //...then grab that structure...
            UnicodeString unicodeString;
            ReadMemory(IncrementPtr(processParameters, stringOffset), &unicodeString, Marshal.SizeOf(typeof (UnicodeString)),
                       handle);

            //...and, finally, read the memory at that location.
            return System.Text.Encoding.Unicode.GetString(ReadMemory(unicodeString.Buffer, unicodeString.Length, handle),
                               index: 0, count: unicodeString.Length);
        }

        /// <summary>
        /// Maps each PebOffset value to its byte offset inside the process parameters block. Any
        /// value not listed throws ArgumentException.
        /// </summary>
        private static int GetPebOffset(PebOffset offset) {
            switch (offset) {
                case PebOffset.CommandLine:
                    return RtlUserProcessParameters.CommandLineOffset;
                case PebOffset.CurrentDirectoryPath:
                    return RtlUserProcessParameters.CurrentDirectoryOffset;
                case PebOffset.DesktopName:
                    return RtlUserProcessParameters.DesktopInfoOffset;
                case PebOffset.DllPath:
                    return RtlUserProcessParameters.DllPathOffset;
                case PebOffset.ImagePathName:
                    return RtlUserProcessParameters.ImagePathNameOffset;
                case PebOffset.RuntimeData:
                    return RtlUserProcessParameters.RuntimeDataOffset;
                case PebOffset.ShellInfo:
                    return RtlUserProcessParameters.ShellInfoOffset;
                case PebOffset.WindowTitle:
                    return RtlUserProcessParameters.WindowTitleOffset;
                default:
                    throw new ArgumentException("offset");
            }
        }

        private static byte[] ReadMemory(IntPtr baseAddress, int length, IntPtr handle) {
            // The array always has the requested length. A non-success read throws before the
            // array is returned.
            var b = new byte[length];
            ReadMemory(baseAddress, b, length, handle);
            return b;
        }

        private static unsafe int ReadMemory(IntPtr baseAddress, byte[] buffer, int length, IntPtr handle) {
            // fixed pins the array so the garbage collector cannot move it while the native call
            // writes into it.
            fixed (byte* b = buffer) {
                return ReadMemory(baseAddress, b, length, handle);
            }
        }

        private static unsafe int ReadMemory(IntPtr baseAddress, void* buffer, int length, IntPtr handle) {
            // Only wraps the raw pointer as an IntPtr for the final overload, which makes the
            // native call.
            return ReadMemory(baseAddress, new IntPtr(buffer), length, handle);
        }

        private static int ReadMemory(IntPtr baseAddress, IntPtr buffer, int length, IntPtr handle) {
            IntPtr bytesRead;
            var result = NativeMethods.NtReadVirtualMemory(handle, baseAddress, buffer, new IntPtr(length), out bytesRead);
            // Any NTSTATUS other than STATUS_SUCCESS, a partial copy among them, throws.
            if (result != 0) {
                throw new Win32Exception(result, string.Format("NtReadVirtualMemory failed with status 0x{0:X8}.", result));
            }
            // Returns the byte count that the native call reports as copied.
            return bytesRead.ToInt32();
        }
    }
}
