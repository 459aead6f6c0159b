/*
 * Supplies the platform string for the probed system.
 */
namespace Scap.Probes.Collection.Misc
{
    public interface IFamilyInfo
    {
        string GetPlatformString();
    }
}
