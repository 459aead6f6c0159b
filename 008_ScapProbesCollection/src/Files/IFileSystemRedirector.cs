/*
 * Converts paths between file system views, given the Windows directory and whether the process is
 * 64-bit.
 */
namespace Scap.Probes.Collection.Files
{
    interface IFileSystemRedirector
    {
        string DirectPath(string path, FileSystemView originalView, string windowsDirectory, bool is64BitProcess);

        string RedirectPath(string path, FileSystemView specifiedView, string windowsDirectory, bool is64BitProcess);
    }
}
