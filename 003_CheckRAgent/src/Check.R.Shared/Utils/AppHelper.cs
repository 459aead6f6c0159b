using System;
using System.Reflection;

namespace Check.R.Shared.Utils
{
    public static class AppHelper
    {
        /// <summary>
        /// One line for the start-up log: OS version and bitness, machine name and runtime (with
        /// Mono's version when running on Mono).
        /// </summary>
        public static string GetOsInformation()
        {
            var mono = Type.GetType("Mono.Runtime")
                ?.GetMethod("GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static)
                ?.Invoke(null, null);

            return $"OS: {Environment.OSVersion} ({(Environment.Is64BitOperatingSystem ? 64 : 32)}-bit), " +
                   $"machine: {Environment.MachineName}, " +
                   $"CLR: {Environment.Version}{(mono != null ? $" (Mono {mono})" : string.Empty)}, " +
                   $"{(Environment.Is64BitProcess ? 64 : 32)}-bit process.";
        }
    }
}
