/*
 * Walks the target's memory by pointers. The basic information gives the PEB, the PEB gives the
 * process parameters, and those give the environment block's address and size. The block is then
 * read whole and split into name=value pairs. ReadPointer reads pointers at this process's width,
 * so the offsets and sizes only fit a process of the same bitness.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Scap.Probes.Win32;

namespace Scap.Probes.Specific
{
    /// <summary>
    /// Reads the environment block of another process from its PEB (ntdll). The process must have
    /// this process's bitness and be opened with query and read rights.
    /// </summary>
    internal static class ProcessEnvironmentHelper
    {
        /// <summary>
        /// The variables of the process, names without case; the hidden "=C:" entries are left out.
        /// </summary>
        public static Dictionary<string, string> GetEnvironmentVariables(IntPtr processHandle)
        {
            PROCESS_BASIC_INFORMATION pbi;
            int returnLength;
            // Information class 0 is ProcessBasicInformation, which carries the PEB address.
            var status = NativeMethods.NtQueryInformationProcess(processHandle, 0, out pbi, Marshal.SizeOf(typeof(PROCESS_BASIC_INFORMATION)),
                out returnLength);
            if (status != 0)
                throw new InvalidOperationException(string.Format("NtQueryInformationProcess failed with status 0x{0:X8}.", status));

            var parameters = ReadPointer(processHandle, pbi.PebBaseAddress + Peb.ProcessParametersOffset);
            var environment = ReadPointer(processHandle, parameters + RtlUserProcessParameters.EnvironmentOffset);
            // The size field is read as a pointer-wide value and then cast to int for the read.
            var size = ReadPointer(processHandle, parameters + RtlUserProcessParameters.EnvironmentSizeOffset).ToInt64();

            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The block is UTF-16 text made of NUL-ended name=value strings.
            var block = Encoding.Unicode.GetString(Read(processHandle, environment, (int)size));
            foreach (var entry in block.Split('\0'))
            {
                var separator = entry.IndexOf('=', 1);
                // Entries that begin with '=' are dropped; a later duplicate name, compared
                // without case, replaces the earlier one.
                if (entry.Length > 0 && entry[0] != '=' && separator > 0)
                    result[entry.Substring(0, separator)] = entry.Substring(separator + 1);
            }
            return result;
        }

        private static IntPtr ReadPointer(IntPtr processHandle, IntPtr address)
        {
            var bytes = Read(processHandle, address, IntPtr.Size);
            return IntPtr.Size == 8 ? new IntPtr(BitConverter.ToInt64(bytes, 0)) : new IntPtr(BitConverter.ToInt32(bytes, 0));
        }

        private static byte[] Read(IntPtr processHandle, IntPtr address, int length)
        {
            var buffer = new byte[length];
            // Pinned so the collector cannot move the array while the read writes into it; it is
            // freed even when the read fails.
            var pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                IntPtr read;
                var status = NativeMethods.NtReadVirtualMemory(processHandle, address, pinned.AddrOfPinnedObject(), new IntPtr(length), out read);
                // A non-zero NTSTATUS throws, with the status shown in hex.
                if (status != 0)
                    throw new InvalidOperationException(string.Format("NtReadVirtualMemory failed with status 0x{0:X8}.", status));
            }
            finally
            {
                pinned.Free();
            }
            return buffer;
        }
    }
}
