/*
 * Holds one nullable flag per registry access right, where null means the right was not
 * determined. The parameterless constructor leaves every flag null, so a caller can fill in only
 * what it managed to check, as LocalWmiRegKey.GetAccessRights does. The int constructor instead
 * sets every flag to true or false from a single access mask.
 */
namespace Scap.Probes.Collection.Registries
{
    public class ProbeRegistryRights
    {
        public ProbeRegistryRights()
        {
        }

        /// <summary>
        /// Each flag is true when its bit is set in accessMask. Example: 131073 sets bits 1 and
        /// 131072, so KeyQueryValue and StandardReadControl are true and all others are false.
        /// </summary>
        public ProbeRegistryRights(int accessMask)
        {
            this.StandardDelete = (accessMask & 65536) == 65536;
            this.StandardReadControl = (accessMask & 131072) == 131072;
            this.StandardWriteDac = (accessMask & 262144) == 262144;
            this.StandardWriteOwner = (accessMask & 524288) == 524288;
            this.StandardSynchronize = (accessMask & 1048576) == 1048576;
            this.AccessSystemSecurity = (accessMask & 16777216) == 16777216;
            // The uint literal widens both operands to long. A negative mask, whose top bit is
            // set, therefore makes GenericRead true.
            this.GenericRead = (accessMask & 2147483648) == 2147483648;
            this.GenericWrite = (accessMask & 1073741824) == 1073741824;
            this.GenericExecute = (accessMask & 536870912) == 536870912;
            this.GenericAll = (accessMask & 268435456) == 268435456;
            this.KeyQueryValue = (accessMask & 1) == 1;
            this.KeySetValue = (accessMask & 2) == 2;
            this.KeyCreateSubKey = (accessMask & 4) == 4;
            this.KeyEnumerateSubKeys = (accessMask & 8) == 8;
            this.KeyNotify = (accessMask & 16) == 16;
            this.KeyCreateLink = (accessMask & 32) == 32;
            this.KeyWow6464Key = (accessMask & 256) == 256;
            this.KeyWow6432Key = (accessMask & 512) == 512;
            // 768 is 256 plus 512, so KeyWow64Res is true only when both Wow64 bits are set.
            this.KeyWow64Res = (accessMask & 768) == 768;
        }


        /// <summary>
        /// Each property stays null unless a constructor or caller sets it.
        /// </summary>
        public bool? StandardDelete
        {
            get;
            set;
        }

        public bool? StandardReadControl
        {
            get;
            set;
        }

        public bool? StandardWriteDac
        {
            get;
            set;
        }

        public bool? StandardWriteOwner
        {
            get;
            set;
        }

        public bool? StandardSynchronize
        {
            get;
            set;
        }

        public bool? AccessSystemSecurity
        {
            get;
            set;
        }

        public bool? GenericRead
        {
            get;
            set;
        }

        public bool? GenericWrite
        {
            get;
            set;
        }

        public bool? GenericExecute
        {
            get;
            set;
        }

        public bool? GenericAll
        {
            get;
            set;
        }

        public bool? KeyQueryValue
        {
            get;
            set;
        }

        public bool? KeySetValue
        {
            get;
            set;
        }

        public bool? KeyCreateSubKey
        {
            get;
            set;
        }

        public bool? KeyEnumerateSubKeys
        {
            get;
            set;
        }

        public bool? KeyNotify
        {
            get;
            set;
        }

        public bool? KeyCreateLink
        {
            get;
            set;
        }

        public bool? KeyWow6464Key
        {
            get;
            set;
        }

        public bool? KeyWow6432Key
        {
            get;
            set;
        }

        public bool? KeyWow64Res
        {
            get;
            set;
        }
    }
}
