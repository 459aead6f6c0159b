using System;
using Microsoft.Win32;
using NLog;

namespace Check.R.Shared
{
    /// <summary>
    /// Authorization settings kept in the registry. Every value is optional; an absent or
    /// unreadable one is null.
    /// </summary>
    public static class RegistryRedCheckSecurityConfig
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The DWORD (or numeric string) values of the same names under the key.
        /// </summary>
        public class RegistryUserRolesResolverConfig
        {
            public int? UserAuthorizationCacheOptions { get; set; }
            public int? UserAuthorizationCacheLifetimeSec { get; set; }
            public int? UserAuthorizationGroupCacheRefreshAttempts { get; set; }
        }

        /// <summary>
        /// Reads the three values under fullKeyPath, a path that starts with the hive name, e.g.
        /// "HKEY_LOCAL_MACHINE\SOFTWARE\...". A missing key gives three nulls.
        /// </summary>
        public static RegistryUserRolesResolverConfig GetUserRolesResolverConfig(string fullKeyPath)
        {
            return new RegistryUserRolesResolverConfig
            {
                UserAuthorizationCacheOptions = ReadInt(fullKeyPath, nameof(RegistryUserRolesResolverConfig.UserAuthorizationCacheOptions)),
                UserAuthorizationCacheLifetimeSec = ReadInt(fullKeyPath, nameof(RegistryUserRolesResolverConfig.UserAuthorizationCacheLifetimeSec)),
                UserAuthorizationGroupCacheRefreshAttempts = ReadInt(fullKeyPath, nameof(RegistryUserRolesResolverConfig.UserAuthorizationGroupCacheRefreshAttempts))
            };
        }

        private static int? ReadInt(string fullKeyPath, string valueName)
        {
            try
            {
                var value = Registry.GetValue(fullKeyPath, valueName, null);
                if (value is int number)
                    return number;
                if (value != null && int.TryParse(value.ToString(), out number))
                    return number;
                if (value != null)
                    Logger.Warn("Registry value {0}\\{1} = \"{2}\" is not a number; ignored.", fullKeyPath, valueName, value);
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to read registry value {0}\\{1}.", fullKeyPath, valueName);
            }

            return null;
        }
    }
}
