/*
 * Collects one auditeventpolicysubcategories item whose entities give the audit setting of each
 * subcategory named in a fixed name-to-GUID table. The policy source is LocalAuditPolicyInfo when
 * there is no target. For a remote target it is an IAuditPolicyInfo type taken from the target's
 * remoting assembly and built with the target. Each table entry is looked up by its GUID through
 * the source's indexer. A failed lookup is logged and that entity is marked not_collected, while
 * the remaining entries are still collected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Tunnels;

namespace Scap.Probes.Collection.Policy
{
    [Author(Authors.EvvitroMimerio, CodeQuality = CodeQualityMetric.GOLD_LEVEL)]
    class AuditEventPolicySubcategoriesProber : WinProber
    {
        public override string Name
        {
            get { return "auditeventpolicysubcategories_object"; }
        }

        public override string ItemName
        {
            get { return "auditeventpolicysubcategories_item"; }
        }

        /// <summary>
        /// WBEM is the only tunnel listed, and a new list is returned on every read.
        /// </summary>
        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get
            {
                return new List<TunnelType> { TunnelType.WBEM };
            }
        }

        /// <summary>
        /// Remote targets are accepted; they are handled through the remoting-assembly branch of
        /// CollectItems.
        /// </summary>
        public override Boolean IsRemotingSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Each key is used directly as an entity name in the item, and its value is parsed into a
        /// Guid for the indexer lookup. Entity order follows the dictionary's enumeration, and
        /// Dictionary does not promise that this matches the order written here.
        /// </summary>
        private readonly Dictionary<string, string> _subcategoriesDictionary = new Dictionary<string, string>
        {
            {"credential_validation", "0cce923f-69ae-11d9-bed3-505054503030"},
            {"kerberos_authentication_service", "0cce9242-69ae-11d9-bed3-505054503030"},
            {"kerberos_service_ticket_operations", "0cce9240-69ae-11d9-bed3-505054503030"},
            {"kerberos_ticket_events", "0cce9240-69ae-11d9-bed3-505054503030"},
            {"other_account_logon_events", "0cce9241-69ae-11d9-bed3-505054503030"},
            {"application_group_management", "0cce9239-69ae-11d9-bed3-505054503030"},
            {"computer_account_management", "0cce9236-69ae-11d9-bed3-505054503030"},
            {"distribution_group_management", "0cce9238-69ae-11d9-bed3-505054503030"},
            {"other_account_management_events", "0cce923a-69ae-11d9-bed3-505054503030"},
            {"security_group_management", "0cce9237-69ae-11d9-bed3-505054503030"},
            {"user_account_management", "0cce9235-69ae-11d9-bed3-505054503030"},
            {"dpapi_activity", "0cce922d-69ae-11d9-bed3-505054503030"},
            {"process_creation", "0cce922b-69ae-11d9-bed3-505054503030"},
            {"process_termination", "0cce922c-69ae-11d9-bed3-505054503030"},
            {"rpc_events", "0cce922e-69ae-11d9-bed3-505054503030"},
            {"directory_service_access", "0cce923b-69ae-11d9-bed3-505054503030"},
            {"directory_service_changes", "0cce923c-69ae-11d9-bed3-505054503030"},
            {"directory_service_replication", "0cce923d-69ae-11d9-bed3-505054503030"},
            {"detailed_directory_service_replication", "0cce923e-69ae-11d9-bed3-505054503030"},
            {"account_lockout", "0cce9217-69ae-11d9-bed3-505054503030"},
            {"ipsec_extended_mode", "0cce921a-69ae-11d9-bed3-505054503030"},
            {"ipsec_main_mode", "0cce9218-69ae-11d9-bed3-505054503030"},
            {"ipsec_quick_mode", "0cce9219-69ae-11d9-bed3-505054503030"},
            {"logoff", "0cce9216-69ae-11d9-bed3-505054503030"},
            {"logon", "0cce9215-69ae-11d9-bed3-505054503030"},
            {"network_policy_server", "0cce9243-69ae-11d9-bed3-505054503030"},
            {"other_logon_logoff_events", "0cce921c-69ae-11d9-bed3-505054503030"},
            {"special_logon", "0cce921b-69ae-11d9-bed3-505054503030"},
            {"logon_claims", "0cce9247-69ae-11d9-bed3-505054503030"},
            {"application_generated", "0cce9222-69ae-11d9-bed3-505054503030"},
            {"certification_services", "0cce9221-69ae-11d9-bed3-505054503030"},
            {"detailed_file_share", "0cce9244-69ae-11d9-bed3-505054503030"},
            {"file_share", "0cce9224-69ae-11d9-bed3-505054503030"},
            {"file_system", "0cce921d-69ae-11d9-bed3-505054503030"},
            {"filtering_platform_connection", "0cce9226-69ae-11d9-bed3-505054503030"},
            {"filtering_platform_packet_drop", "0cce9225-69ae-11d9-bed3-505054503030"},
            {"handle_manipulation", "0cce9223-69ae-11d9-bed3-505054503030"},
            {"kernel_object", "0cce921f-69ae-11d9-bed3-505054503030"},
            {"other_object_access_events", "0cce9227-69ae-11d9-bed3-505054503030"},
            {"registry", "0cce921e-69ae-11d9-bed3-505054503030"},
            {"sam", "0cce9220-69ae-11d9-bed3-505054503030"},
            {"removable_storage", "0cce9245-69ae-11d9-bed3-505054503030"},
            {"central_access_policy_staging", "0cce9246-69ae-11d9-bed3-505054503030"},
            {"audit_policy_change", "0cce922f-69ae-11d9-bed3-505054503030"},
            {"authentication_policy_change", "0cce9230-69ae-11d9-bed3-505054503030"},
            {"authorization_policy_change", "0cce9231-69ae-11d9-bed3-505054503030"},
            {"filtering_platform_policy_change", "0cce9233-69ae-11d9-bed3-505054503030"},
            {"mpssvc_rule_level_policy_change", "0cce9232-69ae-11d9-bed3-505054503030"},
            {"other_policy_change_events", "0cce9234-69ae-11d9-bed3-505054503030"},
            {"non_sensitive_privilege_use", "0cce9229-69ae-11d9-bed3-505054503030"},
            {"other_privilege_use_events", "0cce922a-69ae-11d9-bed3-505054503030"},
            {"sensitive_privilege_use", "0cce9228-69ae-11d9-bed3-505054503030"},
            {"ipsec_driver", "0cce9213-69ae-11d9-bed3-505054503030"},
            {"other_system_events", "0cce9214-69ae-11d9-bed3-505054503030"},
            {"security_state_change", "0cce9210-69ae-11d9-bed3-505054503030"},
            {"security_system_extension", "0cce9211-69ae-11d9-bed3-505054503030"},
            {"system_integrity", "0cce9212-69ae-11d9-bed3-505054503030"},
            {"group_membership", "0cce9249-69ae-11d9-bed3-505054503030"},
            {"pnp_activity", "0cce9248-69ae-11d9-bed3-505054503030"},
            {"audit_detailedtracking_tokenrightadjusted", "0cce924a-69ae-11d9-bed3-505054503030"}
        };

        /// <summary>
        /// Used to warn about single subcategories that could not be read.
        /// </summary>
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Always returns a list holding exactly one item, however many subcategory lookups fail.
        /// </summary>
        protected override List<ItemType> CollectItems(Bridge.Targets.ScapTarget target,
            ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            ItemType item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
            // Built once per call. For a remote target, the first type in the remoting assembly
            // that implements IAuditPolicyInfo is created with the target as its constructor
            // argument. An exception thrown while building the source is not caught here and
            // leaves the method.
            IAuditPolicyInfo policyInfo = (target == null) ? new LocalAuditPolicyInfo() :
                (IAuditPolicyInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(IAuditPolicyInfo)), target);

            // A failure is handled per entry, so one bad subcategory does not stop the others.
            foreach (var subcategory in _subcategoriesDictionary)
            {
                try
                {
                    // Parsing the GUID string happens inside the try, so a malformed value ends up
                    // as not_collected like any other failed lookup. ToString writes the enum name
                    // of the AuditEventStatus.
                    item.Entities.Add(new EntityItemType(subcategory.Key,
                        policyInfo[new Guid(subcategory.Value)].ToString()));
                }
                catch (Exception e)
                {
                    // The message names the subcategory and either "local" or the target address,
                    // so warnings from different hosts can be told apart.
                    string message = "Unable to get subcategories audit \"" + subcategory.Key +
                        "\" on \"" + (target == null ? "local" : target.Address) + "\" target.";
                    Logger.Warn(e, message);
                    // Keeps an entity for every table entry even when its value could not be read.
                    item.Entities.Add(new EntityItemType(subcategory.Key, Bridge.Oval.Model.StatusEnumeration.not_collected));
                }
            }

            return new List<ItemType> { item };
        }
    }
}
