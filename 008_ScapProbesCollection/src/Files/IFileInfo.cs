using System;

namespace Scap.Probes.Collection.Files
{
    /// <summary>
    /// File metadata abstraction that combines file-system attributes with version-resource fields.
    /// </summary>
    public interface IFileInfo
    {
        #region IFileInfo methods
        /// <summary>
        ///     Gets the full path of the directory or file.
        /// </summary>
        /// <returns>
        ///     A string containing the full path.
        /// </returns>
        /// <exception cref="System.IO.PathTooLongException">
        ///     The fully qualified path and file name is 260 or more characters.
        /// </exception>
        /// <exception cref="System.NotSupportedException">
        ///     The current System.IO.FileSystemInfo object is a System.IO.DirectoryInfo
        ///     object, and the name of the directory exceeds System.IO.Path.MaxDirectoryLength.
        ///     Note that the length of the full path can be less than 260 characters, but
        ///     still exceed the System.IO.Path.MaxDirectoryLength limit. For more information,
        ///     see How to: Use the 8.3 Naming Convention in Paths.
        /// </exception>
        string FullName { get; }

        /// <summary>
        ///     Gets the full directory path.
        /// </summary>
        /// <returns>
        ///     A string containing the full directory path.
        /// </returns>
        string DirectoryName { get; }

        /// <summary>
        ///     Gets the name of the directory or file.
        /// </summary>
        /// <returns>
        ///     A string containing the name.
        /// </returns>
        string Name { get; }

        /// <summary>
        /// The view supported by the Windows operating system. A single process can access the system files via multiple
        /// views, with each view being able to see differing content if the computer has a 64-bit architecture.
        /// See <see cref="FileSystemView"/>
        /// </summary>
        /// <returns>
        /// A <see cref="FileSystemView"/> value, default value is <see cref="FileSystemView.Default"/>.
        /// </returns>
        FileSystemView View { get; }

        /// <summary>
        /// Gets the size, in bytes, of the current file.
        /// </summary>
        /// <returns>
        /// The size of the current file in bytes.
        /// </returns>
        /// <exception cref="System.IO.IOException">
        /// The System.IO.FileSystemInfo.Refresh() method cannot update the state of the
        /// file or directory.
        /// </exception>
        long Length { get; }

        /// <summary>
        /// Gets the time the current file or directory was last accessed.
        /// </summary>
        /// <returns>
        /// The time that the current file or directory was last accessed.
        /// </returns>
        /// <exception cref="System.IO.IOException">
        /// The System.IO.FileSystemInfo.Refresh() method cannot update the state of the
        /// file or directory.
        /// </exception>
        /// <exception cref="System.PlatformNotSupportedException">
        /// This property is not supported on the current Windows operating system. Versions
        /// earlier than Windows Vista do not support this property.
        /// </exception>
        DateTime LastAccessTime { get; }

        /// <summary>
        /// Gets the creation time of the current file or directory.
        /// </summary>
        /// <returns>
        /// The creation date and time of the current System.IO.FileSystemInfo object.
        /// </returns>
        /// <exception cref="System.IO.IOException">
        /// The System.IO.FileSystemInfo.Refresh() method cannot update the state of the
        /// file or directory.
        /// </exception>
        /// <exception cref="System.PlatformNotSupportedException">
        /// This property is not supported on the current Windows operating system. Versions
        /// earlier than Windows Vista do not support this property.
        /// </exception>
        DateTime CreationTime { get; }


        /// <summary>
        /// Gets the time when the current file or directory was last written to.
        /// </summary>
        /// <returns>
        /// The time the current file was last written.
        /// </returns>
        /// <exception cref="System.IO.IOException">
        /// The System.IO.FileSystemInfo.Refresh() method cannot update the state of the
        /// file or directory.
        /// </exception>
        DateTime LastWriteTime { get; }

        #endregion


        #region from Windows FileVersionInfo
        /// <summary>
        /// Gets the name of the company that produced the file.
        /// </summary>
        string CompanyName { get; }

        /// <summary>
        /// Gets internal name of the file, if one exists.
        /// </summary>
        string InternalName { get; }

        /// <summary>
        /// Gets the specific language information of the file.
        /// </summary>
        string Language { get; }

        /// <summary>
        /// Gets original name of the file.
        /// </summary>
        string OriginalFilename { get; }

        /// <summary>
        /// Gets the name of the product the file is distributed with.
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Gets the version of the product the file is distributed with.
        /// </summary>
        string ProductVersion { get; }
        #endregion

        /// <summary>
        /// The owning account of the file, as reported by the implementation.
        /// </summary>
        string Owner { get; }

        /// <summary>
        /// The file version string.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// A checksum of the file, as computed by the implementation.
        /// </summary>
        string MsChecksum { get; }

        /// <summary>
        /// The file type string reported for the item.
        /// </summary>
        string Type { get; }


        /// <summary>
        /// The development class string reported for the file.
        /// </summary>
        string DevelopmentClass { get; }
    }
}
