using System;
using System.ComponentModel;
using Microsoft.Win32;
using NLog;
using Scap.Bridge.Targets;

namespace Scap.Probes.Win32
{
    /// <summary>
    /// A registry hive file mounted under a root key (RegLoadKey) until disposed (RegUnLoadKey).
    /// </summary>
    internal sealed class RegKeyLoader : IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IntPtr _root;
        private readonly string _mountName;

        private RegKeyLoader(IntPtr root, string mountName)
        {
            _root = root;
            _mountName = mountName;
        }

        /// <summary>
        /// Mounts the hive file as root\mountName on the local machine (target null); this needs the
        /// backup and restore privileges, which are enabled on the process token.
        /// </summary>
        public static IDisposable Load(ScapTarget target, string hiveFile, RegistryHive root, string mountName)
        {
            if (target != null)
                throw new NotSupportedException("A hive file can be loaded on the local machine only.");

            WindowsCommon.EnablePrivilege("SeBackupPrivilege");
            WindowsCommon.EnablePrivilege("SeRestorePrivilege");
            // RegistryHive values are the predefined HKEY handles, sign-extended on 64 bit.
            var rootKey = new IntPtr((int)root);
            var error = NativeMethods.RegLoadKey(rootKey, mountName, hiveFile);
            if (error != 0)
                throw new Win32Exception(error);
            return new RegKeyLoader(rootKey, mountName);
        }

        public void Dispose()
        {
            var error = NativeMethods.RegUnLoadKey(_root, _mountName);
            if (error != 0)
                Logger.Warn(new Win32Exception(error), "Unable to unload the hive mounted as \"" + _mountName + "\".");
        }
    }
}
