using System;
using System.Collections.Generic;

namespace Scap.Probes.Collection.Files
{
    /// <summary>
    /// File-system directory abstraction that lets probes enumerate folders without touching
    /// System.IO directly.
    /// </summary>
    public interface IDirectoryInfo
    {
        // Summary:
        //     Gets the full path of the directory or file.
        //
        // Returns:
        //     A string containing the full path.
        //
        // Exceptions:
        //   System.IO.PathTooLongException:
        //     The fully qualified path and file name is 260 or more characters.
        //
        //   System.NotSupportedException:
        //     The current System.IO.FileSystemInfo object is a System.IO.DirectoryInfo
        //     object, and the name of the directory exceeds System.IO.Path.MaxDirectoryLength.
        //     Note that the length of the full path can be less than 260 characters, but
        //     still exceed the System.IO.Path.MaxDirectoryLength limit. For more information,
        //     see How to: Use the 8.3 Naming Convention in Paths.
        string FullName { get; }
        // Summary:
        //     Gets a value indicating whether the directory exists.
        //
        // Returns:
        //     true if the directory exists; otherwise, false.
        bool Exists { get; }
        // Summary:
        //     The view supported by the Windows operating system. A single process can access
        //     the system files via multiple views, with each view being able to see differing
        //     content if the computer has a 64-bit architecture.
        //
        // Returns:
        //     A FileSystemView value, default value is FileSystemView.Default.
        FileSystemView View { get; }

        /// <summary>
        /// The parent directory. Its value at the root follows whatever the implementation returns.
        /// </summary>
        IDirectoryInfo Parent { get; }

        /// <summary>
        /// Returns only the immediate subdirectories.
        /// </summary>
        IDirectoryInfo[] GetDirectories();

        /// <summary>
        /// Enumerates the files directly in this directory.
        /// </summary>
        IEnumerable<IFileInfo> EnumerateFiles();

        /// <summary>
        /// Same as the overload without a pattern, but filtered by a wildcard pattern.
        /// </summary>
        IEnumerable<IFileInfo> EnumerateFiles(string searchPattern);
    }
}
