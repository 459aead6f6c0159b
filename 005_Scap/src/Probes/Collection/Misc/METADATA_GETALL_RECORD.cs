/*
 * Mirrors one fixed-size entry written by GetAllData, and default sequential layout keeps the
 * field order native.
 */
namespace Scap.Probes.Collection.Misc
{
    struct METADATA_GETALL_RECORD
    {
        public uint dwMDIdentifier;
        public uint dwMDAttributes;
        public uint dwMDUserType;
        public uint dwMDDataType;
        public uint dwMDDataLen;
        public uint dwMDDataOffset;
        public uint dwMDDataTag;
    }
}
