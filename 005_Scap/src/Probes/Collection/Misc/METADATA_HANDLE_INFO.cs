/*
 * Native-layout pair of uint fields for handle permissions and the change number.
 */
namespace Scap.Probes.Collection.Misc
{
    struct METADATA_HANDLE_INFO
    {
        public uint dwMDPermissions;
        public uint dwMDSystemChangeNumber;
    }
}
