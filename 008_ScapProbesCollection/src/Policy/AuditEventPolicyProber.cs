/*
 * Collects a machine's audit event policy into one OVAL item holding an entity for each of nine
 * fixed categories. The settings come from a local reader when no target is given. Otherwise they
 * come from an IAuditPolicyInfo implementation loaded from the target's remoting assembly. Each
 * category name is looked up in the reader, and the value is stored as text.
 */
using System;
using System.Collections.Generic;
using Scap.Bridge.Extensions;

using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Bridge.Oval.Probe;
using System.Collections;
using System.Threading;

namespace Scap.Probes.Collection.Policy
{
    [Author(Authors.TelrimexW, CodeQuality = CodeQualityMetric.Ugly)]
    internal class AuditEventPolicyProber : WinProber
    {
        #region Private Values
        /// <summary>
        /// Each name is both the indexer key passed to the policy reader and the entity name, and
        /// the array order becomes the entity order in the item.
        /// </summary>
        private static readonly string[] _orderPolicies = new[]
            {
                @"account_logon",
                @"account_management",
                @"detailed_tracking",
                @"directory_service_access",
                @"logon",
                @"object_access",
                @"policy_change",
                @"privilege_use",
                @"system",
            };
        #endregion

        public override string Name
        {
            get { return "auditeventpolicy_object"; }
        }

        public override string ItemName
        {
            get { return "auditeventpolicy_item"; }
        }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new List<TunnelType> { TunnelType.AppDomain }; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            var item = new ItemType
            {
                Name = ItemName,
                Namespace = ItemNamespace,
            };

            // The remote reader is built by reflection from the first type in the target's
            // remoting assembly that implements IAuditPolicyInfo, so that type needs a constructor
            // taking the target as its only argument.
            var auditPolicyInfo = target == null
                ? new LocalAuditPolicyInfo()
                : (IAuditPolicyInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(IAuditPolicyInfo)), new object[] { target });
            
            foreach (var policy in _orderPolicies)
            {
                item.Entities.Add(new EntityItemType(policy, auditPolicyInfo[policy].ToString()));
            }

            return new List<ItemType> { item };
        }
    }
}
