/*
 * Maps the nullable flags of a ProbeRegistryRights to the boolean right entities of a registry
 * effective-rights item. The order is fixed, from the standard rights through the generic and key
 * rights to the WOW64 flags.
 */
using System.Collections.Generic;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Probes.Collection.Registries;


namespace Scap.Probes.Collection.EffectiveRights
{
    internal class RegKeyEffectiveRightsHelper
    {
        #region Helper Methods

        /// <summary>
        /// The caller appends this list after the hive, key and trustee_sid entities, so the order
        /// here is the order the rights appear in the item.
        /// </summary>
        internal static List<EntityItemType> GetItems(ProbeRegistryRights rights)
        {
            return new List<EntityItemType>
            {
                GenRightEntity("standard_delete", rights.StandardDelete),
                GenRightEntity("standard_read_control", rights.StandardReadControl),
                GenRightEntity("standard_write_dac", rights.StandardWriteDac),
                GenRightEntity("standard_write_owner", rights.StandardWriteOwner),
                GenRightEntity("standard_synchronize", rights.StandardSynchronize),
                GenRightEntity("access_system_security", rights.AccessSystemSecurity),
                GenRightEntity("generic_read", rights.GenericRead),
                GenRightEntity("generic_write", rights.GenericWrite),
                GenRightEntity("generic_execute", rights.GenericExecute),
                GenRightEntity("generic_all", rights.GenericAll),
                GenRightEntity("key_query_value", rights.KeyQueryValue),
                GenRightEntity("key_set_value", rights.KeySetValue),
                GenRightEntity("key_create_sub_key", rights.KeyCreateSubKey),
                GenRightEntity("key_enumerate_sub_keys", rights.KeyEnumerateSubKeys),
                GenRightEntity("key_notify", rights.KeyNotify),
                GenRightEntity("key_create_link", rights.KeyCreateLink),
                GenRightEntity("key_wow64_64key", rights.KeyWow6464Key),
                GenRightEntity("key_wow64_32key", rights.KeyWow6432Key),
                GenRightEntity("key_wow64_res", rights.KeyWow64Res),
            };
        }

        /// <summary>
        /// A null right becomes an entity with status not_collected and no value; true or false is
        /// written with ToOvalString. Example: a null GenericAll gives generic_all marked
        /// not_collected, while a KeyNotify of false gives key_notify with the OVAL false string.
        /// </summary>
        private static EntityItemType GenRightEntity(string rightName, bool? rightValue)
        {
            var result = new EntityItemType { Name = rightName, DataType = DatatypeEnumeration.boolean };
            if (!rightValue.HasValue) result.Status = StatusEnumeration.not_collected;
            else result.Value = rightValue.Value.ToOvalString();

            return result;
        }

        #endregion
    }
}
