/*
 * Reads properties of a remote Windows machine's Win32_OperatingSystem instance over WMI. Each
 * query builds a new scope on \\address\root\cimv2 with the target's credentials, selects one
 * property and returns it as text from the first instance, so every call opens its own connection.
 */
using System;
using System.Management;
using Scap.Bridge.Targets;

namespace Scap.Bridge
{
    /// <summary>
    /// Facts about a remote Windows target, read over WMI.
    /// </summary>
    public static class WmiAssistant
    {
        /// <summary>
        /// Connection options with the target's account (none: the current user).
        /// </summary>
        public static ConnectionOptions GetConnOptions(WinTarget target)
        {
            // The password is passed only with a user name, so a target with a password but no
            // user name connects as the current user. PacketPrivacy encrypts the WMI traffic.
            return new ConnectionOptions
            {
                Username = string.IsNullOrEmpty(target.UserName) ? null : target.UserName,
                Password = string.IsNullOrEmpty(target.UserName) ? null : target.Password,
                Impersonation = ImpersonationLevel.Impersonate,
                Authentication = AuthenticationLevel.PacketPrivacy
            };
        }

        public static bool IsRemoteOs64Bit(this WinTarget target)
        {
            // OSArchitecture is localized ("64-bit", "64-разрядная"), its number is not.
            return GetOsProperty(target, "OSArchitecture").Contains("64");
        }

        public static string GetWindowsDirectory(WinTarget target)
        {
            return GetOsProperty(target, "WindowsDirectory");
        }

        private static string GetOsProperty(WinTarget target, string property)
        {
            var scope = new ManagementScope(@"\\" + target.Address + @"\root\cimv2", GetConnOptions(target));
            using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT " + property + " FROM Win32_OperatingSystem")))
            {
                foreach (ManagementBaseObject os in searcher.Get())
                {
                    // A null property value becomes an empty string, for which IsRemoteOs64Bit
                    // then gives false.
                    return Convert.ToString(os[property]) ?? string.Empty;
                }
            }
            throw new InvalidOperationException("Win32_OperatingSystem of \"" + target.Address + "\" gave no instance.");
        }
    }
}
