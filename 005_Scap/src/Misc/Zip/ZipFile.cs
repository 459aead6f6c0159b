using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Scap.Misc.Zip
{
    /// <summary>
    /// A zip archive opened for reading over System.IO.Compression. The stream stays open; the
    /// caller owns it.
    /// </summary>
    internal sealed class ZipFile : IDisposable
    {
        private readonly ZipArchive _archive;
        private readonly ZipArchiveEntry _wanted;

        /// <summary>
        /// Opens the archive and looks up the entry the caller means to read (entryName).
        /// </summary>
        public ZipFile(Stream stream, string entryName)
        {
            _archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
            _wanted = Find(entryName);
        }

        /// <summary>
        /// The entry of that name, matched ignoring case, or null.
        /// </summary>
        public ZipArchiveEntry GetEntry(string name)
        {
            return _wanted != null && string.Equals(_wanted.FullName, name, StringComparison.OrdinalIgnoreCase) ? _wanted : Find(name);
        }

        /// <summary>
        /// The decompressed content of the entry.
        /// </summary>
        public Stream GetInputStream(ZipArchiveEntry entry)
        {
            return entry.Open();
        }

        public void Dispose()
        {
            _archive.Dispose();
        }

        private ZipArchiveEntry Find(string name)
        {
            return name == null ? null
                : _archive.GetEntry(name) ?? _archive.Entries.FirstOrDefault(e => string.Equals(e.FullName, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
