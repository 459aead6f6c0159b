using System.IO;

namespace Scap.Bridge
{
    /// <summary>
    /// Copies of files a probe works on (e.g. registry hives to load), kept per session in a folder
    /// under the temporary path and removed with the session.
    /// </summary>
    public class TempFileStorage
    {
        private readonly object _sync = new object();

        private TempFileStorage()
        {
        }

        public static TempFileStorage Instance { get; } = new TempFileStorage();

        private static string Root
        {
            get { return Path.Combine(Path.GetTempPath(), "Scap.TempFileStorage"); }
        }

        /// <summary>
        /// Copies the file into the session's folder, under a subfolder named by key (e.g. a SID),
        /// and returns the copy's path; an earlier copy of the same key is overwritten.
        /// </summary>
        public string CopyTo(string path, string key, string sessionId)
        {
            lock (_sync)
            {
                var folder = Directory.CreateDirectory(Path.Combine(Root, sessionId, key)).FullName;
                var copy = Path.Combine(folder, Path.GetFileName(path));
                File.Copy(path, copy, true);
                return copy;
            }
        }

        /// <summary>
        /// Deletes the session's folder with every copy in it.
        /// </summary>
        public void ClearStorageBySession(string sessionId)
        {
            lock (_sync)
            {
                var folder = Path.Combine(Root, sessionId);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
