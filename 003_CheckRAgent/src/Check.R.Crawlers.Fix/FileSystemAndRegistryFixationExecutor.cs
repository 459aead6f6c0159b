/*
 * Builds a FixationResult from FixationParameters by hashing every file named by each path entry
 * and reading every value under each registry key. Fixate walks all path entries first, then all
 * keys. Each path entry gets one hasher from HasherFactory, and that hasher is shared by every
 * file found under the entry. A key path is split at its first backslash, and the hive part is
 * looked up in Hives. Registry data is turned into text by ToText, and digests by ToHex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Check.R.Crawlers.Fix.Hashing;
using Microsoft.Win32;
using NLog;

namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// Records file hashes and registry values as a baseline. Every failure (unknown algorithm,
    /// missing path or key, unreadable file) is written into the result entry, never thrown.
    /// </summary>
    public class FileSystemAndRegistryFixationExecutor
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Key paths start with the full hive name, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\Vendor.
        /// </summary>
        static readonly Dictionary<string, RegistryKey> Hives = new Dictionary<string, RegistryKey>(StringComparer.OrdinalIgnoreCase)
        {
            { "HKEY_CLASSES_ROOT", Registry.ClassesRoot },
            { "HKEY_CURRENT_USER", Registry.CurrentUser },
            { "HKEY_LOCAL_MACHINE", Registry.LocalMachine },
            { "HKEY_USERS", Registry.Users },
            { "HKEY_CURRENT_CONFIG", Registry.CurrentConfig }
        };

        /// <summary>
        /// A fresh executor; it keeps no state between fixations.
        /// </summary>
        public static FileSystemAndRegistryFixationExecutor New => new FileSystemAndRegistryFixationExecutor();

        public FixationResult Fixate(FixationParameters parameters)
        {
            var result = new FixationResult();

            // A path entry can add many entries (one per file of a folder), one entry or none,
            // while each key always adds exactly one KeyFixation, with or without Error.
            foreach (var path in parameters.Paths)
                result.Files.AddRange(FixatePath(path));

            foreach (var key in parameters.RegistryKeys)
                result.Keys.Add(FixateKey(key));

            return result;
        }

        /// <summary>
        /// A folder's files are listed first, in ordinal order, so a listing failure leaves one error
        /// entry for the path and a read failure one error entry for that file.
        /// </summary>
        private static List<FileFixation> FixatePath(PathParameter p)
        {
            var fixations = new List<FileFixation>();

            // Create returns null for an unknown name, and a using block accepts null, so the
            // unknown-algorithm case still reaches the error entry below. ComputeHash digests the
            // whole stream on each call, so one instance serves every file of a folder.
            using (var hasher = HasherFactory.Create(p.Algorithm))
            {
                string error = null;

                try
                {
                    // The algorithm is checked before the disk is touched, and a file is tried
                    // before a folder. A missing path, or one the process cannot see, ends in
                    // "Path not found."
                    if (hasher == null)
                        error = $"Unknown hash algorithm '{p.Algorithm}'.";
                    else if (File.Exists(p.Path))
                        fixations.Add(FixateFile(hasher, p.Path, p.Algorithm));
                    else if (Directory.Exists(p.Path))
                    {
                        var option = p.Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                        // Sorting by ordinal makes the output order independent of enumeration
                        // order, e.g. "B.txt" (66) comes before "a.txt" (97). If GetFiles throws,
                        // for instance on an unreadable subfolder, the entry gets no file entries,
                        // only one error entry.
                        var files = Directory.GetFiles(p.Path, p.Mask, option).OrderBy(f => f, StringComparer.Ordinal).ToList();
                        // AddRange enumerates the lazy Select at once, still inside the using
                        // block, so no file is hashed with a disposed hasher. FixateFile catches
                        // its own errors, so one unreadable file does not stop the rest.
                        fixations.AddRange(files.Select(f => FixateFile(hasher, f, p.Algorithm)));
                    }
                    else
                        error = "Path not found.";
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, $"Fixation of path {p.Path}");
                    error = ex.Message;
                }

                // The error entry carries the configured path rather than a file path. An existing
                // folder with no matching files adds no entries at all.
                if (error != null)
                    fixations.Add(new FileFixation { Path = p.Path, Algorithm = p.Algorithm, Error = error });
            }

            return fixations;
        }

        private static FileFixation FixateFile(HashAlgorithm hasher, string path, string algorithm)
        {
            var fixation = new FileFixation { Path = path, Algorithm = algorithm };

            try
            {
                // The sharing flags let the file open even while other processes hold it for
                // writing or deletion, so the hash is of the content as read at that moment.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    fixation.Hash = ToHex(hasher.ComputeHash(stream));
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, $"Fixation of file {path}");
                fixation.Error = ex.Message;
            }

            return fixation;
        }

        private static KeyFixation FixateKey(string path)
        {
            var fixation = new KeyFixation { Path = path };
            // "HKEY_LOCAL_MACHINE\SOFTWARE\Vendor" gives hive "HKEY_LOCAL_MACHINE" and subkey
            // "SOFTWARE\Vendor". A bare hive name gives an empty subkey name. Short forms such as
            // "HKLM" are not in Hives and are reported as an unknown hive.
            var separator = path.IndexOf('\\');
            var hiveName = separator < 0 ? path : path.Substring(0, separator);

            if (!Hives.TryGetValue(hiveName, out var hive))
            {
                fixation.Error = $"Unknown hive '{hiveName}'.";
                return fixation;
            }

            try
            {
                // OpenSubKey returns null for a missing key. Only the opened subkey is disposed,
                // never the static hive keys.
                using (var key = hive.OpenSubKey(separator < 0 ? string.Empty : path.Substring(separator + 1)))
                {
                    if (key == null)
                    {
                        fixation.Error = "Key not found.";
                        return fixation;
                    }

                    // Sorting ignoring case keeps the value order stable between runs. The default
                    // value, if set, has the empty name and sorts first.
                    foreach (var name in key.GetValueNames().OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
                    {
                        fixation.Values.Add(new ValueFixation
                        {
                            Name = name,
                            Kind = key.GetValueKind(name).ToString(),
                            Value = ToText(key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames))
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through keeps the values already read and adds Error beside
                // them.
                Logger.Warn(ex, $"Fixation of key {path}");
                fixation.Error = ex.Message;
            }

            return fixation;
        }

        /// <summary>
        /// DWORD and QWORD data are shown unsigned, as regedit shows them.
        /// </summary>
        private static string ToText(object data)
        {
            // A DWORD of 0xFFFFFFFF arrives as int -1 and becomes "4294967295". Null data passes
            // to Convert.ToString and becomes an empty string.
            switch (data)
            {
                case byte[] bytes:
                    return ToHex(bytes);
                case string[] lines:
                    return string.Join("\n", lines);
                case int dword:
                    return ((uint)dword).ToString(CultureInfo.InvariantCulture);
                case long qword:
                    return ((ulong)qword).ToString(CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(data, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Two lower-case digits per byte, e.g. {0x0A, 0xFF} gives "0aff". An empty array gives "".
        /// </summary>
        private static string ToHex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }
    }
}
