/*
 * Prepares, once per test collection, the environment the inventory tests read. It sets the
 * WMI_REPOSITORY variable to the repository XML beside the test sources and writes registry keys
 * under HKLM and HKEY_USERS. For each written path it records the topmost key it had to create,
 * along with the variable's earlier value. Dispose deletes those keys in reverse and puts the old
 * value back. EditedRepository lets a single test switch to a modified temporary copy and returns
 * a handle that switches back and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.Inventory
{
    /// <summary>
    /// WMI_REPOSITORY and HKLM are process- and machine-wide, so every test that sets them runs in
    /// this collection, alone.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class WmiRepositoryCollection : ICollectionFixture<WmiRepositoryFixture>
    {
        /// <summary>
        /// Test classes join with [Collection(WmiRepositoryCollection.Name)], and xUnit then
        /// creates one WmiRepositoryFixture shared by all of them.
        /// </summary>
        public const string Name = "WMI repository";
    }

    /// <summary>
    /// Points the WMI stand-in at Data/wmi-repository.xml and writes the registry keys the
    /// inventory reads (Uninstall entries, msi product names, a USB disk, the IE version) into
    /// Mono's registry. Dispose removes exactly the keys it created and restores the setting.
    /// </summary>
    public sealed class WmiRepositoryFixture : IDisposable
    {
        public const string Setting = "WMI_REPOSITORY";
        /// <summary>
        /// The HKEY_USERS subkey that receives the per-user Uninstall entry.
        /// </summary>
        public const string UserSid = "S-1-5-21-1004336348-1177238915-682003330-1001";
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value before it
        /// is overwritten. It may be null, and setting null back in Dispose removes the variable.
        /// </summary>
        private readonly string _oldSetting = Environment.GetEnvironmentVariable(Setting);
        /// <summary>
        /// Hive and relative path pairs, in the order the keys were created.
        /// </summary>
        private readonly List<Tuple<RegistryKey, string>> _created = new List<Tuple<RegistryKey, string>>();

        public WmiRepositoryFixture()
        {
            Environment.SetEnvironmentVariable(Setting, RepositoryPath());
            var lm = Registry.LocalMachine;
            // A GUID-named, WindowsInstaller=1 entry with an MsiExec uninstall string. The tests
            // expect its name to come out as "Example Suite" from the ProductName written next,
            // not as "Example Suite Setup".
            Write(lm, Uninstall + "{12345678-ABCD-EF01-2345-6789ABCDEF01}", "DisplayName=Example Suite Setup", "DisplayVersion=4.2.1",
                "Publisher=Example Software", @"InstallLocation=C:\Program Files\Example Suite", "InstallDate=20240105",
                "UninstallString=MsiExec.exe /X{12345678-ABCD-EF01-2345-6789ABCDEF01}", "WindowsInstaller=#1");
            Write(lm, @"SOFTWARE\Classes\Installer\Products\87654321DCBA10FE32547698BADCFE10", "ProductName=Example Suite");
            Write(lm, Uninstall + "ExampleTool", "DisplayName=Example Tool", "DisplayVersion=1.0", "Publisher=Example Tools",
                @"UninstallString=C:\Tools\uninst.exe");
            Write(lm, Uninstall + "KB5000001", "DisplayName=Security Update for Example (KB5000001)", "ReleaseType=Security Update", "ParentKeyName=ExampleTool");
            Write(lm, Uninstall + "KB5000002", "DisplayName=Update Rollup 1 for Example", "ReleaseType=Update Rollup");
            Write(lm, Uninstall + "KB5000003", "DisplayName=Hotfix for Example (KB5000003)", "ReleaseType=Hotfix");
            Write(lm, Uninstall + "ExampleSP1", "DisplayName=Example Service Pack 1", "ReleaseType=Service Pack");
            Write(lm, Uninstall + "KB1234567", "DisplayName=Example Update");
            Write(lm, Uninstall + "ExampleRuntime", "DisplayName=Example Runtime", "SystemComponent=#1", @"UninstallString=C:\Rt\uninst.exe");
            // This entry and the two that follow are the ones the tests expect in no category: a
            // child entry, an msi entry whose key is not a GUID, and one without DisplayName.
            Write(lm, Uninstall + "ExamplePatch", "DisplayName=Example Patch", @"UninstallString=C:\P\uninst.exe", "ParentKeyName=ExampleTool");
            Write(lm, Uninstall + "ExampleMsiNoGuid", "DisplayName=Example Odd Msi", @"UninstallString=C:\O\uninst.exe", "WindowsInstaller=#1");
            Write(lm, Uninstall + "ExampleNoName", "Publisher=Nobody");
            // Written under HKEY_USERS rather than HKLM.
            Write(Registry.Users, UserSid + @"\" + Uninstall + "UserApp", "DisplayName=Example User App", @"UninstallString=C:\U\uninst.exe");
            Write(lm, @"SYSTEM\CurrentControlSet\Enum\USBSTOR\Disk&Ven_Example&Prod_Flash&Rev_1.00\5&12345678&0",
                "FriendlyName=Example Flash USB Device", "Class=DiskDrive");
            // Disk\Enum lists the USBSTOR instance under value name "0", with a DWORD Count of 1.
            Write(lm, @"SYSTEM\CurrentControlSet\services\Disk\Enum", @"0=USBSTOR\Disk&Ven_Example&Prod_Flash&Rev_1.00\5&12345678&0", "Count=#1");
            Write(lm, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion=11.0.17763.0");
        }

        /// <summary>
        /// CallerFilePath fills source with this file's compile-time path, so the repository is
        /// found at ../Data/wmi-repository.xml relative to this source folder, whatever the working
        /// directory. That path must still exist when the tests run.
        /// </summary>
        public static string RepositoryPath([CallerFilePath] string source = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "Data", "wmi-repository.xml"));
        }

        /// <summary>
        /// Points the setting at an edited copy of the repository until disposed.
        /// </summary>
        public IDisposable EditedRepository(Action<XDocument> edit)
        {
            // Always starts from the unedited file, so edits from earlier tests never stack.
            var doc = XDocument.Load(RepositoryPath());
            edit(doc);
            // A new GUID per call keeps copies from different tests apart.
            var path = Path.Combine(Path.GetTempPath(), "wmi-repository-" + Guid.NewGuid() + ".xml");
            doc.Save(path);
            Environment.SetEnvironmentVariable(Setting, path);
            // The handle resets the setting to the unedited path, not to whatever value was set
            // before this call.
            return new Restore(() =>
            {
                Environment.SetEnvironmentVariable(Setting, RepositoryPath());
                File.Delete(path);
            });
        }

        /// <summary>
        /// Values are "name=text", or "name=#n" for a DWORD. The topmost key that did not exist
        /// is remembered for Dispose.
        /// </summary>
        private void Write(RegistryKey hive, string path, params string[] values)
        {
            // Checks each prefix from the first segment down. For "SOFTWARE\Microsoft\Internet
            // Explorer" it checks "SOFTWARE", then "SOFTWARE\Microsoft", and so on. It records the
            // first missing one and stops, because deleting that key's tree later also removes
            // everything CreateSubKey builds below it. If every prefix already exists, nothing is
            // recorded and the key survives Dispose.
            var parts = path.Split('\\');
            for (var i = 1; i <= parts.Length; i++)
            {
                var partial = string.Join(@"\", parts, 0, i);
                using (var existing = hive.OpenSubKey(partial))
                {
                    if (existing == null)
                    {
                        _created.Add(Tuple.Create(hive, partial));
                        break;
                    }
                }
            }
            // CreateSubKey creates every missing level and returns the key opened for writing.
            using (var key = hive.CreateSubKey(path))
            {
                foreach (var value in values)
                {
                    // The name is the text before the first '=', and the rest is the value, which
                    // may itself contain '='. A value with no '=' makes Substring throw.
                    var name = value.Substring(0, value.IndexOf('='));
                    var text = value.Substring(name.Length + 1);
                    if (text.StartsWith("#"))
                    {
                        // "#1" becomes DWORD 1. Text after '#' that is not an integer makes
                        // int.Parse throw.
                        key.SetValue(name, int.Parse(text.Substring(1)), RegistryValueKind.DWord);
                    }
                    else
                    {
                        key.SetValue(name, text, RegistryValueKind.String);
                    }
                }
            }
        }

        public void Dispose()
        {
            // Keys recorded later sit deeper than or beside earlier ones, so reverse order removes
            // children before their parents. Passing false tolerates a key that is already gone.
            for (var i = _created.Count - 1; i >= 0; i--)
            {
                _created[i].Item1.DeleteSubKeyTree(_created[i].Item2, false);
            }
            Environment.SetEnvironmentVariable(Setting, _oldSetting);
        }

        /// <summary>
        /// Runs the given action each time Dispose is called.
        /// </summary>
        private sealed class Restore : IDisposable
        {
            private readonly Action _action;

            public Restore(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                _action();
            }
        }
    }
}
