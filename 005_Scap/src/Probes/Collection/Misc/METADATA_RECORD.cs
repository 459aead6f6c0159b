/*
 * Passed by ref to SetData and GetData; pbMDData points to caller-supplied unmanaged memory
 * holding dwMDDataLen bytes.
 */
using System;

namespace Scap.Probes.Collection.Misc
{
    struct METADATA_RECORD
    {
        public uint dwMDIdentifier;
        public uint dwMDAttributes;
        public uint dwMDUserType;
        public uint dwMDDataType;
        public uint dwMDDataLen;
        public IntPtr pbMDData;
        public uint dwMDDataTag;
    }
}
