/*
 * Collects the Win32 services and drivers of the local machine for service items. GetServiceInfo
 * opens the service control manager and then the named service. It fetches the configuration and
 * description through Query's two-call buffer pattern and the status into a fixed struct. It then
 * turns the numbers into the OVAL names of the lookup arrays: start type and state by index,
 * service type and accepted controls by bit. Every native buffer and handle is released in
 * finally, whether the call returns or throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Misc
{
    /// <summary>
    /// The services of the local machine, read from the service control manager (advapi32).
    /// </summary>
    internal class LocalServiceInfo : IServiceInfo
    {
        /// <summary>
        /// Only the rights the three queries need: connect on the manager, and query config and
        /// status on the service.
        /// </summary>
        private const uint ScManagerConnect = 0x0001;
        private const uint ServiceQueryConfig = 0x0001;
        private const uint ServiceQueryStatus = 0x0004;
        /// <summary>
        /// Info level for QueryServiceConfig2 that returns a SERVICE_DESCRIPTION.
        /// </summary>
        private const uint ServiceConfigDescription = 1;
        private const int ScStatusProcessInfo = 0;
        private const int ErrorServiceDoesNotExist = 1060;

        /// <summary>
        /// Indexed by dwStartType, 0 to 4; a larger value gives null.
        /// </summary>
        private static readonly string[] StartTypes =
            { "SERVICE_BOOT_START", "SERVICE_SYSTEM_START", "SERVICE_AUTO_START", "SERVICE_DEMAND_START", "SERVICE_DISABLED" };

        /// <summary>
        /// Indexed by dwCurrentState, which starts at 1, hence the null first slot: 4 gives
        /// SERVICE_RUNNING.
        /// </summary>
        private static readonly string[] States =
        {
            null, "SERVICE_STOPPED", "SERVICE_START_PENDING", "SERVICE_STOP_PENDING", "SERVICE_RUNNING", "SERVICE_CONTINUE_PENDING",
            "SERVICE_PAUSE_PENDING", "SERVICE_PAUSED"
        };

        // The names of the bits, lowest bit first; null for bits OVAL does not name.
        private static readonly string[] TypeBits =
        {
            "SERVICE_KERNEL_DRIVER", "SERVICE_FILE_SYSTEM_DRIVER", null, null, "SERVICE_WIN32_OWN_PROCESS", "SERVICE_WIN32_SHARE_PROCESS",
            null, null, "SERVICE_INTERACTIVE_PROCESS"
        };

        private static readonly string[] ControlBits =
        {
            "SERVICE_ACCEPT_STOP", "SERVICE_ACCEPT_PAUSE_CONTINUE", "SERVICE_ACCEPT_SHUTDOWN", "SERVICE_ACCEPT_PARAMCHANGE",
            "SERVICE_ACCEPT_NETBINDCHANGE", "SERVICE_ACCEPT_HARDWAREPROFILECHANGE", "SERVICE_ACCEPT_POWEREVENT",
            "SERVICE_ACCEPT_SESSIONCHANGE", "SERVICE_ACCEPT_PRESHUTDOWN", "SERVICE_ACCEPT_TIMECHANGE", "SERVICE_ACCEPT_TRIGGEREVENT"
        };

        private delegate bool QueryFunc(IntPtr buffer, int size, out int needed);

        /// <summary>
        /// The names of the Win32 services and the drivers.
        /// </summary>
        public string[] GetServicesList()
        {
            // The names are copied out before each controller is disposed.
            var services = ServiceController.GetServices().Concat(ServiceController.GetDevices()).ToList();
            var names = services.Select(s => s.ServiceName).ToArray();
            services.ForEach(s => s.Dispose());
            return names;
        }

        /// <summary>
        /// Null when there is no such service.
        /// </summary>
        public ServiceInfoData GetServiceInfo(string svc)
        {
            var scManager = NativeMethods.OpenSCManager(null, null, ScManagerConnect);
            if (scManager == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            var service = IntPtr.Zero;
            var config = IntPtr.Zero;
            var description = IntPtr.Zero;
            try
            {
                service = NativeMethods.OpenService(scManager, svc, ServiceQueryConfig | ServiceQueryStatus);
                if (service == IntPtr.Zero)
                {
                    // Read straight after OpenService so no other call replaces it; only a missing
                    // service gives null, and other failures throw.
                    var error = Marshal.GetLastWin32Error();
                    if (error == ErrorServiceDoesNotExist)
                        return null;
                    throw new Win32Exception(error);
                }

                config = Query((IntPtr b, int s, out int n) => NativeMethods.QueryServiceConfig(service, b, s, out n));
                description = Query((IntPtr b, int s, out int n) => NativeMethods.QueryServiceConfig2(service, ServiceConfigDescription, b, s, out n));
                var status = new SERVICE_STATUS_PROCESS();
                int needed;
                if (!NativeMethods.QueryServiceStatusEx(service, ScStatusProcessInfo, ref status, Marshal.SizeOf(status), out needed))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                // PtrToStructure copies the structure's strings into managed strings, so they stay
                // valid after finally frees config.
                var cfg = (QUERY_SERVICE_CONFIG)Marshal.PtrToStructure(config, typeof(QUERY_SERVICE_CONFIG));
                return new ServiceInfoData
                {
                    ServiceName = svc,
                    DisplayName = cfg.lpDisplayName,
                    // SERVICE_DESCRIPTION holds one string pointer, null when there is no description.
                    Description = Marshal.PtrToStringUni(Marshal.ReadIntPtr(description)),
                    Type = BitNames(cfg.dwServiceType, TypeBits),
                    StartType = cfg.dwStartType < StartTypes.Length ? StartTypes[cfg.dwStartType] : null,
                    CurrentState = status.dwCurrentState < States.Length ? States[status.dwCurrentState] : null,
                    Controls = BitNames(status.dwControlsAccepted, ControlBits),
                    StartName = cfg.lpServiceStartName,
                    Path = cfg.lpBinaryPathName,
                    Pid = (int)status.dwProcessId,
                    // SERVICE_RUNS_IN_SYSTEM_PROCESS
                    ServiceFlag = (status.dwServiceFlags & 1) != 0,
                    Dependencies = string.Join(",", ReadMultiString(cfg.lpDependencies))
                };
            }
            finally
            {
                // FreeHGlobal ignores IntPtr.Zero, so this also holds when OpenService failed
                // before any buffer existed.
                Marshal.FreeHGlobal(config);
                Marshal.FreeHGlobal(description);
                if (service != IntPtr.Zero)
                    NativeMethods.CloseServiceHandle(service);
                NativeMethods.CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// Calls a query once for the size and once for the data; the caller frees the buffer.
        /// </summary>
        private static IntPtr Query(QueryFunc query)
        {
            int needed;
            // With no buffer the first call fails and its result is ignored; only the size it
            // writes to needed is kept.
            query(IntPtr.Zero, 0, out needed);
            // At least one pointer wide, the amount the description read takes.
            var buffer = Marshal.AllocHGlobal(Math.Max(needed, IntPtr.Size));
            if (!query(buffer, needed, out needed))
            {
                // Taken before FreeHGlobal, so the thrown error is the query's own.
                var error = Marshal.GetLastWin32Error();
                Marshal.FreeHGlobal(buffer);
                throw new Win32Exception(error);
            }
            return buffer;
        }

        private static string BitNames(uint value, string[] names)
        {
            // The index Where passes is the bit number; bits with a null name or beyond the array
            // are dropped. For TypeBits, 0x110 sets bits 4 and 8 and gives
            // "SERVICE_WIN32_OWN_PROCESS,SERVICE_INTERACTIVE_PROCESS"; 0 gives an empty string.
            return string.Join(",", names.Where((name, bit) => name != null && (value & (1u << bit)) != 0));
        }

        private static IEnumerable<string> ReadMultiString(IntPtr ptr)
        {
            // A double-null-terminated list: NUL-ended strings up to an empty one. A zero pointer
            // yields nothing, so Dependencies becomes an empty string.
            for (var p = ptr; p != IntPtr.Zero;)
            {
                var s = Marshal.PtrToStringUni(p);
                if (string.IsNullOrEmpty(s))
                    yield break;
                yield return s;
                // Skips the string and its terminator in UTF-16 bytes: "RpcSs" moves 12 bytes.
                p += (s.Length + 1) * 2;
            }
        }
    }
}
