/*
 * Reports the OS family as one item holding a single family entity. With a target, CollectItems
 * creates the first IFamilyInfo implementation found in the target's remoting assembly and passes
 * the target to its constructor. Without a target, the local FamilyInfo reads the platform of this
 * process.
 */
using System;
using System.Collections.Generic;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using System.Threading;

namespace Scap.Probes.Collection.Misc
{
    [Author(Authors.TelviTix, CodeQuality = CodeQualityMetric.Alpha)]
    internal class FamilyProber : WinIndProber
    {
        public override string Name
        {
            get { return ObjectName.OValFamilyObject; }
        }

        public override string ItemName
        {
            get { return ObjectItemName.OValFamilyItem; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new List<TunnelType> { TunnelType.CreateProcess }; }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj,
            TunnelType? specificTunnel, CancellationToken ct)
        {
            // Activator.CreateInstance needs a constructor on the found type that accepts the
            // target; a null target skips the lookup and collects locally.
            var familyInfo = (target != null)
                ? (IFamilyInfo) Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof (IFamilyInfo)),
                    target)
                : new FamilyInfo();
            var item = new ItemType
                       {
                           Name = ItemName,
                           Namespace = ItemNamespace
                       };
            // The entity name is the literal "family", and the entity carries no status or
            // datatype, only the returned string.
            item.Entities.Add(new EntityItemType
                              {
                                  Name = "family",
                                  Value = familyInfo.GetPlatformString()
                              });
            return new List<ItemType> {item};
        }
    }
}
