/*
 * Collects userright items: each member of the private enum stands for a user right or privilege,
 * and for each right selected by the object's userright entity the trustees holding it are read as
 * SIDs and resolved to names. CollectItems stores the target in _target, then either parses one
 * member name for equality operations or filters every member name with the string comparer for
 * other operations. GenerateUserRightItem then builds one item per SID with userright,
 * trustee_name and trustee_sid entities. Failures reading SIDs or resolving names become items
 * with messages rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Misc
{
    [Author(Authors.GalririxQuasania, CodeQuality = CodeQualityMetric.ReadyToProduction)]
    internal class UserRightProber : WinProber
    {
        /// <summary>
        /// Member names are what the userright entity is matched against and what items report;
        /// each Description holds the right constant passed to ReadPrivilege through
        /// GetNameOrDescription.
        /// </summary>
        private enum UserRightType
        {
            [Description("SeAssignPrimaryTokenPrivilege")] SE_ASSIGNPRIMARYTOKEN_NAME = 0,
            [Description("SeAuditPrivilege")] SE_AUDIT_NAME = 1,
            [Description("SeBackupPrivilege")] SE_BACKUP_NAME = 2,
            [Description("SeChangeNotifyPrivilege")] SE_CHANGE_NOTIFY_NAME = 3,
            [Description("SeCreateGlobalPrivilege")] SE_CREATE_GLOBAL_NAME = 4,
            [Description("SeCreatePagefilePrivilege")] SE_CREATE_PAGEFILE_NAME = 5,
            [Description("SeCreatePermanentPrivilege")] SE_CREATE_PERMANENT_NAME = 6,
            [Description("SeCreateSymbolicLinkPrivilege")] SE_CREATE_SYMBOLIC_LINK_NAME = 7,
            [Description("SeCreateTokenPrivilege")] SE_CREATE_TOKEN_NAME = 8,
            [Description("SeDebugPrivilege")] SE_DEBUG_NAME = 9,
            [Description("SeEnableDelegationPrivilege")] SE_ENABLE_DELEGATION_NAME = 10,
            [Description("SeImpersonatePrivilege")] SE_IMPERSONATE_NAME = 11,
            [Description("SeIncreaseBasePriorityPrivilege")] SE_INC_BASE_PRIORITY_NAME = 12,
            [Description("SeIncreaseQuotaPrivilege")] SE_INCREASE_QUOTA_NAME = 13,
            [Description("SeIncreaseWorkingSetPrivilege")] SE_INC_WORKING_SET_NAME = 14,
            [Description("SeLoadDriverPrivilege")] SE_LOAD_DRIVER_NAME = 15,
            [Description("SeLockMemoryPrivilege")] SE_LOCK_MEMORY_NAME = 16,
            [Description("SeMachineAccountPrivilege")] SE_MACHINE_ACCOUNT_NAME = 17,
            [Description("SeManageVolumePrivilege")] SE_MANAGE_VOLUME_NAME = 18,
            [Description("SeProfileSingleProcessPrivilege")] SE_PROF_SINGLE_PROCESS_NAME= 19,
            [Description("SeRelabelPrivilege")] SE_RELABEL_NAME = 20,
            [Description("SeRemoteShutdownPrivilege")] SE_REMOTE_SHUTDOWN_NAME = 21,
            [Description("SeRestorePrivilege")] SE_RESTORE_NAME = 22,
            [Description("SeSecurityPrivilege")] SE_SECURITY_NAME = 23,
            [Description("SeShutdownPrivilege")] SE_SHUTDOWN_NAME = 24,
            [Description("SeSyncAgentPrivilege")] SE_SYNC_AGENT_NAME = 25,
            [Description("SeSystemEnvironmentPrivilege")] SE_SYSTEM_ENVIRONMENT_NAME = 26,
            [Description("SeSystemProfilePrivilege")] SE_SYSTEM_PROFILE_NAME = 27,
            [Description("SeSystemtimePrivilege")] SE_SYSTEMTIME_NAME = 28,
            [Description("SeTakeOwnershipPrivilege")] SE_TAKE_OWNERSHIP_NAME = 29,
            [Description("SeTcbPrivilege")] SE_TCB_NAME = 30,
            [Description("SeTimeZonePrivilege")] SE_TIME_ZONE_NAME = 31,
            [Description("SeTrustedCredManAccessPrivilege")] SE_TRUSTED_CREDMAN_ACCESS_NAME = 32,
            [Description("SeUndockPrivilege")] SE_UNDOCK_NAME = 33,
            [Description("SeUnsolicitedInputPrivilege")] SE_UNSOLICITED_INPUT_NAME = 34,
            [Description("SeBatchLogonRight")] SE_BATCH_LOGON_NAME = 35,
            [Description("SeDenyBatchLogonRight")] SE_DENY_BATCH_LOGON_NAME = 36,
            [Description("SeDenyInteractiveLogonRight")] SE_DENY_INTERACTIVE_LOGON_NAME = 37,
            [Description("SeDenyNetworkLogonRight")] SE_DENY_NETWORK_LOGON_NAME = 38,
            [Description("SeDenyRemoteInteractiveLogonRight")] SE_DENY_REMOTE_INTERACTIVE_LOGON_NAME = 39,
            [Description("SeDenyServiceLogonRight")] SE_DENY_SERVICE_LOGON_NAME = 40,
            [Description("SeInteractiveLogonRight")] SE_INTERACTIVE_LOGON_NAME = 41,
            [Description("SeNetworkLogonRight")] SE_NETWORK_LOGON_NAME = 42,
            [Description("SeRemoteInteractiveLogonRight")] SE_REMOTE_INTERACTIVE_LOGON_NAME = 43,
            [Description("SeServiceLogonRight")] SE_SERVICE_LOGON_NAME = 44,
        }

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly StrComparer StringComparer =
            ComparerProvider.Instance[DatatypeEnumeration.String] as StrComparer;

        /// <summary>
        /// Target of the current CollectItems call, read by GenerateUserRightItem; for local
        /// collection it is null, so the address passed on is null as well.
        /// </summary>
        private ScapTarget _target;
        /// <summary>
        /// Entity names used both to read the object and to build item entities.
        /// </summary>
        private const string Userright = "userright";
        private const string TrusteeSid = "trustee_sid";
        private const string TrusteeName = "trustee_name";
        public override string Name => "userright_object";
        public override string ItemName => "userright_item";
        public override bool IsRemotingSupported => true;

        /// <summary>
        /// Remote collection is offered over the RPC tunnel only.
        /// </summary>
        public override IEnumerable<TunnelType> SupportedTunnels =>
            new[] {TunnelType.Rpc};

        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
            TunnelType? specificTunnel, CancellationToken ct)
        {
            _target = scapTarget;
            var userrightElmt = resolvedObj.Entities.Element(Userright);
            // An object without a userright entity is rejected with an exception rather than an
            // item.
            if (userrightElmt == null)
                throw new Exception(@"Object should have ""userright"" entity!");

            if (userrightElmt.Operation == OperationEnumeration.Equals ||
                userrightElmt.Operation == OperationEnumeration.CaseInsensitiveEquals)
            {
                // The value is parsed against member names, not descriptions;
                // CaseInsensitiveEquals sets ignoreCase, so "se_debug_name" parses to
                // SE_DEBUG_NAME, while Equals needs the exact case. A failed parse throws.
                if (!Enum.TryParse(userrightElmt.Value, userrightElmt.Operation == OperationEnumeration.CaseInsensitiveEquals,
                    out UserRightType userRightType))
                    throw new Exception(@"Unable to parse ""userright"" entity.");
                return GenerateUserRightItem(userRightType);
            }
            else
            {
                // For other operations every member name is compared with the entity value, each
                // match is parsed back to its member, and its items are flattened into one list;
                // when nothing matches the list is empty and no does_not_exist item is added.
                return Enum.GetNames(typeof(UserRightType))
                    .Where(
                        urt => StringComparer.Compare(userrightElmt.Operation, urt, userrightElmt.Value))
                    .SelectMany(urt => GenerateUserRightItem((UserRightType)Enum.Parse(typeof(UserRightType), urt))).ToList();
            }
        }

        private List<ItemType> GenerateUserRightItem(UserRightType userRightType)
        {
            var itemList = new List<ItemType>();
            // The outer try covers reading the SID list, so a failure there yields one error item
            // for this right alone, and in a pattern match the other rights are still collected.
            try
            {
                // A right held by no trustee yields no SIDs and therefore no items.
                foreach (var sid in WindowsCommon.ReadPrivilege(_target?.Address, userRightType.GetNameOrDescription()).ToArray())
                {
                    // Name resolution has its own try so that one unresolvable SID does not drop
                    // the other trustees of the same right.
                    try
                    {
                        var trusteeName = WindowsCommon.GetFormattedNameFromSID(sid);
                        var item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
                        // The userright entity carries the enum member name, such as
                        // SE_DEBUG_NAME, not the description text.
                        item.Entities.Add(new EntityItemType(Userright, userRightType.ToString()));
                        item.Entities.Add(new EntityItemType(TrusteeName, trusteeName));
                        item.Entities.Add(new EntityItemType(TrusteeSid, sid));
                        itemList.Add(item);
                    }
                    catch (Exception ex)
                    {
                        // The item keeps status exists with a warning message because the SID was
                        // read; only its trustee_name entity is marked error.
                        var item = Assistant.GenSpecificItem(ItemName, ItemNamespace,
                            StatusEnumeration.exists, MessageLevelEnumeration.warning,
                            @"""Unable to get trustee name"" : " + ex.Message);
                        item.Entities.Add(new EntityItemType(Userright, userRightType.ToString()));
                        item.Entities.Add(new EntityItemType(TrusteeName, StatusEnumeration.error));
                        item.Entities.Add(new EntityItemType(TrusteeSid, sid));

                        Logger.Error(ex, "Unable to get trustee name");
                        itemList.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = $"Unable to get trustee sids for {userRightType}.";
                Logger.Error(ex, message);
                return new List<ItemType>
                {
                    Assistant.GenSpecificItem(ItemName, ItemNamespace, StatusEnumeration.error,
                        MessageLevelEnumeration.error, $"{message}: {ex.Message}.")
                };
            }
            return itemList;
        }
    }
}
