/*
 * Lists names of ready drives, optionally only local disks.
 */
namespace Scap.Probes.Collection.Files
{
    public interface IDriveInfo
    {
        string[] GetReadyDriveNames(bool includeOnlyLocalDisk);
    }
}
