using System;
using Microsoft.Win32;

namespace Scap.Probes.Collection.Registries
{
    /// <summary>
    /// Registry key abstraction. Callers own each key that OpenSubKey returns and must dispose it.
    /// </summary>
    public interface IRegKey : IDisposable
    {
        string Name { get; }

        RegistryView View { get; }

        /// <summary>
        /// Indicates whether the MachineInfo implementation supports 'notExpand' on the current platform
        /// </summary>
        bool NotExpandSupported { get; }

        bool NotExpand { get; }

        /// <summary>
        /// The result of opening a missing subkey depends on the implementation.
        /// </summary>
        IRegKey OpenSubKey(string keyName);

        string[] GetSubKeyNames();

        string[] GetValueNames();

        object GetValue(string valueName);

        RegistryValueKind GetValueKind(string valueName);

        /// <summary>
        /// Accepts either an account name or a SID string.
        /// </summary>
        ProbeRegistryRights GetAccessRights(string userOrSid);
    }
}
