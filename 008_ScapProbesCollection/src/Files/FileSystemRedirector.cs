using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Scap.Probes.Collection.Files
{
    internal class FileSystemRedirector : IFileSystemRedirector
    {
        /// <summary>
        /// Windows folders (relative to the Windows directory) that are excluded from file system redirection.
        /// </summary>
        /// <remarks>
        /// Note: do not terminate path with directory separator char
        /// </remarks>
        private static readonly string[] RedirectionIgnoredWindowsFolders = new[]
        {
            @"System32\CatRoot",
            @"System32\CatRoot2",
            @"System32\DriverStore",
            @"System32\Drivers\etc",
            @"System32\LogFiles",
            @"System32\spool"
        };

		/// <summary>
		/// Maps a path seen under the given view back to the physical folder it reaches; only paths
		/// under the Windows directory are changed.
		/// </summary>
		public string DirectPath(string path, FileSystemView originalView, string windowsDirectory, bool is64BitProcess)
        {
			if (!path.StartsWith(windowsDirectory, System.StringComparison.OrdinalIgnoreCase))
			{
				return path;
			}

			// System32 paths are returned as given here, before any SysWOW64 handling.
			var system32Folder = Path.Combine(windowsDirectory, "System32");
			if (path.StartsWith(system32Folder, System.StringComparison.OrdinalIgnoreCase))
			{
				return path;
			}

			var syswow64Folder = Path.Combine(windowsDirectory, "SysWOW64");
			// SysWOW64 reached through the 64-bit view is already the physical folder.
			if (path.StartsWith(syswow64Folder, System.StringComparison.OrdinalIgnoreCase) &&
				(originalView == FileSystemView.FileSystem64 ||
				(originalView == FileSystemView.Default && is64BitProcess)))
			{
				return path;
			}

			var syswow64RegeditPath = Path.Combine(syswow64Folder, "regedit.exe");
			// Under the 32-bit view SysWOW64\regedit.exe resolves to the Windows directory copy,
			// so this check must precede the general SysWOW64 rewrite below.
			if (path.Equals(syswow64RegeditPath, System.StringComparison.OrdinalIgnoreCase))
			{
				return Path.Combine(windowsDirectory, "regedit.exe");
			}

			var syswow64LastgoodFolder = Path.Combine(windowsDirectory, @"lastgood", "SysWOW64");
			// Under the 32-bit view SysWOW64 and lastgood\SysWOW64 stand for System32; for example
			// C:\Windows\SysWOW64\x.dll becomes C:\Windows\System32\x.dll.
			if ((path.StartsWith(syswow64Folder, System.StringComparison.OrdinalIgnoreCase) ||
				path.StartsWith(syswow64LastgoodFolder, System.StringComparison.OrdinalIgnoreCase)) &&
				(originalView == FileSystemView.FileSystem32 ||
				(originalView == FileSystemView.Default && !is64BitProcess)))
			{
				// Replaces every occurrence, case-insensitively, not just the folder segment.
				return Regex.Replace(path, @"SysWOW64", "System32", RegexOptions.IgnoreCase);
			}

			var sysnativeFolder = Path.Combine(windowsDirectory, "Sysnative");
			// Sysnative is the alias a 32-bit process uses for the native System32.
			if (path.StartsWith(sysnativeFolder, System.StringComparison.OrdinalIgnoreCase))
			{
				return Regex.Replace(path, @"Sysnative", "System32", RegexOptions.IgnoreCase);
			}
			return path;
		}

        /// <summary>
        /// Calculate redirected path (especially handling the ordered recursive redirections and exclusions).
        /// </summary>
        public string RedirectPath(string path, FileSystemView specifiedView, string windowsDirectory, bool is64BitProcess)
		{
			// path doesn't belong to windowsDirectory
			if (!path.StartsWith(windowsDirectory, System.StringComparison.OrdinalIgnoreCase))
			{
                return path;
			}

			// 64-bit process should have direct access to native 64-bit folder (System32)
			if (is64BitProcess && (specifiedView == FileSystemView.FileSystem64 || specifiedView == FileSystemView.Default))
			{
                return path;
			}
			// 32-bit process on 32-bit OS should have direct access to native 32-bit 
			// folder (System32 = SysWOW64 on 32-bit)
			if (!is64BitProcess && (specifiedView == FileSystemView.FileSystem32 || specifiedView == FileSystemView.Default))
			{
                return path;
			}

            // those folders and everything below them are special - they should not be recursively redirected
            // see http://msdn.microsoft.com/en-us/library/windows/desktop/aa384187.aspx
            var ignoredWindowsFolders = new System.Collections.Generic.HashSet<string>(
                RedirectionIgnoredWindowsFolders.Select(i => Path.Combine(windowsDirectory, i)),
                System.StringComparer.OrdinalIgnoreCase);
            if (ignoredWindowsFolders.Any(i => path.Equals(i, System.StringComparison.OrdinalIgnoreCase) ||
                path.StartsWith(i + @"\", System.StringComparison.OrdinalIgnoreCase)))
            {
                return path;
            }

			// 64-bit process to native 32-bit folder (SysWOW64 on 64-bit OS)
			if (is64BitProcess && specifiedView == FileSystemView.FileSystem32)
			{
				var syswow64RegeditPath = Path.Combine(windowsDirectory, "regedit.exe");
				if (path.Equals(syswow64RegeditPath, System.StringComparison.OrdinalIgnoreCase))
				{
					// exception: special file which does not recursively redirect
					return Path.Combine(windowsDirectory, @"SysWOW64", "regedit.exe");
				}

				// For example C:\Windows\System32\x.dll becomes C:\Windows\SysWOW64\x.dll; every
				// System32 occurrence in the path is replaced.
				return Regex.Replace(path, @"System32", "SysWOW64", RegexOptions.IgnoreCase);
			}

			// 32-bit process to native 64-bit folder
			if (!is64BitProcess && specifiedView == FileSystemView.FileSystem64)
			{
				// 32-bit process shouldn't have any direct 
				// link to the native 64-bit system folder (System32), but rather to a 
				// special reparse point - Sysnative
				return Regex.Replace(path, @"System32", "Sysnative", RegexOptions.IgnoreCase);
			}

			// unhandled combination of arguments
			throw new System.InvalidOperationException(string.Format(
				"Unhandled combination of arguments of {0}. Arguments: {1}; {2}; {3}; {4};",
				"RedirectPath",                     // {0}
				path,                               // {1}
				specifiedView.ToString(),           // {2}
				windowsDirectory,                   // {3}
				is64BitProcess));                   // {4}
        }
    }
}
