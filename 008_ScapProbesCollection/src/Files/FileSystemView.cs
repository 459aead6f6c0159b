/*
 * Which file system view to read through: default, 64-bit or 32-bit.
 */
namespace Scap.Probes.Collection.Files
{
    public enum FileSystemView
    {
        Default,
        FileSystem64,
        FileSystem32
    }    
}
