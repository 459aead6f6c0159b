/*
 * Produces OVAL sid_item results by selecting users and groups by trustee name. CollectItems picks
 * an ISidInfo source (remote when a target is given, local otherwise) and matches the trustee_name
 * entity. It matches either by scanning all security principals or, for plain equality, by a
 * direct existence lookup. It keeps matched groups apart so that the resolve_group behavior can
 * add their members, deduplicated by SID. It then emits one item per principal with its name, SID
 * and domain.
 */
using System;
using System.Collections.Generic;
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

namespace Scap.Probes.Collection.User
{
    [Author(Authors.PridaRel, CodeQuality = CodeQualityMetric.Stable)]
    class SidProber : WinProber
    {
        /// <summary>prober logger</summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Name
        {
            get
            {
                return @"sid_object";
            }
        }

        public override string ItemName
        {
            get
            {
                return @"sid_item";
            }
        }

        /// <summary>
        /// Remote collection is allowed, but only over the NETWORK tunnel.
        /// </summary>
        public override bool IsRemotingSupported { get { return true; } }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get
            {
                return new List<TunnelType> { TunnelType.NETWORK };
            }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            ISidInfo sidInfo = null;
            if (target != null)
            {
                // For a remote target, the first type in the target's remoting assembly that
                // implements ISidInfo is created with the target as its constructor argument, so
                // queries run against that target rather than this machine.
                sidInfo = (ISidInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(ISidInfo)), target);
            }
            else
            {
                sidInfo = new LocalSidInfo();
            }

            var result = new List<ItemType>();
            EntityType tnEntity = resolvedObj.Entities.Element(@"trustee_name");
            // Defaults when the object has no behaviors: groups themselves are reported, and their
            // members are not expanded.
            bool isIncludeGroup = true;
            bool isResolveGroup = false;
            if (resolvedObj.Behaviors != null)
            {
                isResolveGroup = resolvedObj.Behaviors.ResolveGroup;
                isIncludeGroup = resolvedObj.Behaviors.IncludeGroup;
            }

            var names = new List<SecurityPrincipal>();
            List<SecurityPrincipal> groups = new List<SecurityPrincipal>();

            // Every operation other than equals (not equal, pattern match and so on) needs a full
            // scan, comparing each principal's name as a string with case ignored.
            if (tnEntity.Operation != OperationEnumeration.Equals)
            {
                List<SecurityPrincipal> allSecurityPrincipals = sidInfo.FindAllSecurityPrincipals();

                // Matched groups are collected separately even when include_group is false,
                // because group expansion further down works from this list.
                groups = (from sp
                              in
                              allSecurityPrincipals
                          where !sp.IsUser && ComparerProvider.Instance[DatatypeEnumeration.String].Compare(tnEntity.Operation, sp.Name, tnEntity.Value, new CompareOptions { IgnoreCase = true })
                          select sp).ToList();

                // Users are added first and groups appended after, so with include_group true the
                // items list users before groups.
                names.AddRange(from sp in allSecurityPrincipals where (sp.IsUser && ComparerProvider.Instance[DatatypeEnumeration.String].Compare(tnEntity.Operation, sp.Name, tnEntity.Value, new CompareOptions { IgnoreCase = true })) select sp);

                if (isIncludeGroup)
                {
                    names.AddRange(groups);
                }
            }
            else
            {
                // Equality goes straight to the name lookup, and an unknown name ends the
                // collection with a single doesnotexist item instead of an empty list.
                if (!sidInfo.IsNameExists(tnEntity.Value))
                {
                    var item = new ItemType
                    {
                        Name = ItemName,
                        Namespace = ItemNamespace,
                        Status = StatusEnumeration.doesnotexist,
                    };
                    item.Entities.Add(new EntityItemType(@"trustee_name", StatusEnumeration.doesnotexist));
                    result.Add(item);
                    return result;
                }

                if (sidInfo.IsGroup(tnEntity.Value))
                {
                    // The group is always remembered for expansion, but it appears in the output
                    // only when include_group is true; GetSidByName is called separately for each
                    // of the two entries.
                    groups.Add(new SecurityPrincipal { IsUser = false, Name = tnEntity.Value, Sid = sidInfo.GetSidByName(tnEntity.Value) });
                    if (isIncludeGroup)
                    {
                        names.Add(new SecurityPrincipal { IsUser = false, Name = tnEntity.Value, Sid = sidInfo.GetSidByName(tnEntity.Value) });
                    }
                }
                else
                {
                    names.Add(new SecurityPrincipal { IsUser = true, Name = tnEntity.Value, Sid = sidInfo.GetSidByName(tnEntity.Value) });
                }
            }

            // Member expansion uses the collected groups, whether or not they were themselves
            // added to names.
            if (isResolveGroup)
            {
                foreach (SecurityPrincipal group in groups)
                {
                    // Members are fetched with resolve set to true and include_group passed
                    // through; any whose SID is already present is skipped. For example, if Alice
                    // already matched and group Staff holds Alice and Bob, only Bob is added.
                    foreach (SecurityPrincipal sp in sidInfo.FindAllSecurityPrincipalsInGroup(group.Name, isIncludeGroup, true).Where(sp => names.All(n => n.Sid != sp.Sid)))
                        names.Add(sp);
                }
            }            

            // Each principal becomes its own item, and GetDomainFromName is queried per name.
            foreach (SecurityPrincipal name in names)
            {
                try
                {
                    var item = new ItemType
                    {
                        Name = ItemName,
                        Namespace = ItemNamespace,
                    };
                    item.Entities.Add(new EntityItemType(@"trustee_name", name.Name));
                    item.Entities.Add(new EntityItemType(@"trustee_sid", name.Sid));
                    item.Entities.Add(new EntityItemType(@"trustee_domain", sidInfo.GetDomainFromName(name.Name)));
                    result.Add(item);
                }
                catch (Exception ex)
                {
                    // A lookup failure for one principal yields an error item for that name and a
                    // logged warning, while the remaining principals are still reported.
                    string msg = @"Can't obtain information for trustee name: """ + name.Name + @""".";
                    ItemType item = Assistant.GenSpecificItem(ItemName,
                                               ItemNamespace,
                                               StatusEnumeration.error,
                                               MessageLevelEnumeration.Error,
                                               msg);
                    item.Entities.Add(new EntityItemType(@"trustee_name", StatusEnumeration.error));
                    Logger.Warn(ex, msg);
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
