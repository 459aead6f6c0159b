// Stand-in for System.Management (WMI) on Mono: scopes, paths and options. Only this machine is
// served; a scope on another server fails to connect.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.Management
{
    /// <summary>
    /// A namespace on a server, e.g. "root\cimv2" (the default) or @"\\localhost\ROOT\DEFAULT".
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope()
            : this(@"root\cimv2")
        {
        }

        public ManagementScope(string path)
            : this(path, null)
        {
        }

        public ManagementScope(string path, ConnectionOptions options)
        {
            Path = new ManagementPath(path, true);
            Options = options ?? new ConnectionOptions();
        }

        public ManagementPath Path { get; }

        public ConnectionOptions Options { get; }

        /// <summary>
        /// Succeeds for this machine ("", ".", "localhost", its name or a loopback address) and
        /// throws as an unreachable RPC server (0x800706BA) for any other.
        /// </summary>
        public void Connect()
        {
            var server = Path.Server;
            if (!(server == "" || server == "." || server == "127.0.0.1" || server == "::1"
                || string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
            }
        }
    }

    /// <summary>
    /// A WMI path: [\\server\]namespace[:class], or a bare class name such as "StdRegProv".
    /// </summary>
    public class ManagementPath
    {
        public ManagementPath(string path)
            : this(path, false)
        {
        }

        internal ManagementPath(string path, bool isNamespace)
        {
            Path = path ?? string.Empty;
            var rest = Path.Replace('/', '\\');
            Server = ".";
            if (rest.StartsWith(@"\\"))
            {
                var end = rest.IndexOf('\\', 2);
                Server = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2);
                rest = end < 0 ? string.Empty : rest.Substring(end + 1);
                isNamespace = true;
            }
            var colon = rest.IndexOf(':');
            if (colon >= 0)
            {
                NamespacePath = rest.Substring(0, colon);
                ClassName = rest.Substring(colon + 1).Split('.')[0];
            }
            else if (isNamespace || rest.Contains(@"\"))
            {
                NamespacePath = rest;
            }
            else
            {
                ClassName = rest;
            }
        }

        public string Path { get; }
        public string Server { get; }
        internal string NamespacePath { get; } = string.Empty;
        internal string ClassName { get; } = string.Empty;
    }

    public enum ImpersonationLevel
    {
        Default = 0,
        Anonymous = 1,
        Identify = 2,
        Impersonate = 3,
        Delegate = 4
    }

    public enum AuthenticationLevel
    {
        Unchanged = -1,
        Default = 0,
        None = 1,
        Connect = 2,
        Call = 3,
        Packet = 4,
        PacketIntegrity = 5,
        PacketPrivacy = 6
    }

    /// <summary>
    /// Connection settings. Credentials are kept but never used, since only this machine is
    /// served. Context carries __ProviderArchitecture (32 or 64), which picks the registry view
    /// StdRegProv reads.
    /// </summary>
    public class ConnectionOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public ImpersonationLevel Impersonation { get; set; } = ImpersonationLevel.Impersonate;
        public AuthenticationLevel Authentication { get; set; } = AuthenticationLevel.Unchanged;
        public bool EnablePrivileges { get; set; }
        public ManagementNamedValueCollection Context { get; private set; } = new ManagementNamedValueCollection();

        /// <summary>
        /// A copy with its own Context, so a caller may set a provider architecture without
        /// changing the original.
        /// </summary>
        public object Clone()
        {
            var copy = (ConnectionOptions)MemberwiseClone();
            copy.Context = new ManagementNamedValueCollection();
            foreach (var pair in Context.Values)
            {
                copy.Context.Add(pair.Key, pair.Value);
            }
            return copy;
        }
    }

    /// <summary>
    /// Named context values; Add replaces a value of the same name.
    /// </summary>
    public class ManagementNamedValueCollection
    {
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Add(string name, object value)
        {
            Values[name] = value;
        }

        public void RemoveAll()
        {
            Values.Clear();
        }
    }

    /// <summary>
    /// Accepted for signature compatibility; it changes nothing here.
    /// </summary>
    public class ObjectGetOptions
    {
    }

    /// <summary>
    /// Accepted for signature compatibility; it changes nothing here.
    /// </summary>
    public class InvokeMethodOptions
    {
    }
}
