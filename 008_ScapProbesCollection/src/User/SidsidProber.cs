/*
 * Produces OVAL sid_sid_item results by selecting users and groups by trustee SID. It works like
 * the name-based prober, except that matching is done on the SID string. For plain equality, the
 * SID is turned into a formatted name, which is then used for the group check and the domain
 * lookup. CollectItems chooses a local or remote ISidInfo, builds the list of matched principals
 * and separately the matched groups. If resolve_group is set, it adds those groups' members not
 * already present by SID, and finally emits one item per principal.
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
    class SidsidProber : WinProber
    {
        /// <summary>prober logger</summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Name
        {
            get
            {
                return @"sid_sid_object";
            }
        }

        public override string ItemName
        {
            get
            {
                return @"sid_sid_item";
            }
        }

        /// <summary>
        /// Remote collection is allowed, and NETWORK is the only tunnel it may use.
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
                // A remote target supplies its own ISidInfo: the first implementing type in its
                // remoting assembly is created with the target passed to its constructor.
                sidInfo = (ISidInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof (ISidInfo)), target);
            }
            else
            {
                sidInfo = new LocalSidInfo();
            }
            var result = new List<ItemType>();
            EntityType tsEntity = resolvedObj.Entities.Element(@"trustee_sid");
            // Without behaviors, groups are included in the output and group membership is not
            // expanded.
            bool isIncludeGroup = true;
            bool isResolveGroup = false;

            if (resolvedObj.Behaviors != null)
            {
                isResolveGroup = resolvedObj.Behaviors.ResolveGroup;
                isIncludeGroup = resolvedObj.Behaviors.IncludeGroup;
            }
            
            var sids = new List<SecurityPrincipal>();
            List<SecurityPrincipal> groups = new List<SecurityPrincipal>();

            // Every operation other than equals needs the full principal list, with each SID
            // compared as a string with case ignored, so a pattern such as "^S-1-5-21-.*-500$" can
            // match across all accounts.
            if (tsEntity.Operation != OperationEnumeration.Equals)
            {
                List<SecurityPrincipal> allSecurityPrincipals = sidInfo.FindAllSecurityPrincipals();

                // Matching groups are kept apart even when include_group is false, because
                // expansion further down iterates over this list.
                groups = (from sp
                              in
                                  allSecurityPrincipals
                          where !sp.IsUser && ComparerProvider.Instance[DatatypeEnumeration.String].Compare(tsEntity.Operation, sp.Sid, tsEntity.Value, new CompareOptions { IgnoreCase = true })
                          select sp).ToList();

                // Users come first in the output, with groups appended only when include_group is
                // true.
                sids.AddRange(from sp in allSecurityPrincipals where sp.IsUser && ComparerProvider.Instance[DatatypeEnumeration.String].Compare(tsEntity.Operation, sp.Sid, tsEntity.Value, new CompareOptions { IgnoreCase = true }) select sp);

                if (isIncludeGroup)
                {
                    sids.AddRange(groups);
                }
            }
            else
            {
                // An unknown SID ends collection with one doesnotexist item whose trustee_sid
                // entity is marked doesnotexist.
                if (!sidInfo.IsSidExists(tsEntity.Value))
                {
                    var item = new ItemType
                                   {
                                       Name = ItemName,
                                       Namespace = ItemNamespace,
                                       Status = StatusEnumeration.doesnotexist,
                                   };
                    item.Entities.Add(new EntityItemType(@"trustee_sid", StatusEnumeration.doesnotexist));
                    result.Add(item);
                    return result;
                }

                // The formatted name taken from the SID is what IsGroup and, later,
                // GetDomainFromName receive, so both lookups depend on this name resolving.
                string name = sidInfo.GetFormattedNameFromSID(tsEntity.Value);

                // A group SID is always kept for expansion, but it is listed as an item only when
                // include_group is true.
                if (sidInfo.IsGroup(name))
                {
                    groups.Add(new SecurityPrincipal { IsUser = false, Sid = tsEntity.Value, Name = name });
                    if (isIncludeGroup)
                    {
                        sids.Add(new SecurityPrincipal { IsUser = false, Sid = tsEntity.Value, Name = name });
                    }
                }
                else
                {
                    sids.Add(new SecurityPrincipal { IsUser = true, Sid = tsEntity.Value, Name = name });
                }
            }

            // Expansion runs only over groups collected above, so with resolve_group false a
            // matched group contributes no members.
            if (isResolveGroup)
            {
                foreach (SecurityPrincipal group in groups)
                {
                    // Members are fetched with resolve set to true and include_group passed
                    // through; only SIDs not yet in the list are added. Several groups sharing a
                    // member therefore yield one item for that member.
                    foreach (SecurityPrincipal sp in sidInfo.FindAllSecurityPrincipalsInGroup(group.Name, isIncludeGroup, true).Where(sp => sids.All(n => n.Sid != sp.Sid)))
                        sids.Add(sp);
                }
            }            

            // Each principal becomes one item with trustee_sid first, then trustee_name and
            // trustee_domain.
            foreach (SecurityPrincipal sid in sids)
            {
                try
                {
                    var item = new ItemType
                    {
                        Name = ItemName,
                        Namespace = ItemNamespace,
                    };
                    item.Entities.Add(new EntityItemType(@"trustee_sid", sid.Sid));
                    item.Entities.Add(new EntityItemType(@"trustee_name", sid.Name));
                    item.Entities.Add(new EntityItemType(@"trustee_domain", sidInfo.GetDomainFromName(sid.Name)));
                    result.Add(item);
                }
                catch (Exception ex)
                {
                    // A failed lookup for one principal becomes an error item with a logged
                    // warning, and the loop carries on with the next SID.
                    string msg = @"Can't obtain information for trustee sid: """ + sid.Sid + @""".";
                    ItemType item = Assistant.GenSpecificItem(ItemName,
                                                              ItemNamespace,
                                                              StatusEnumeration.error,
                                                              MessageLevelEnumeration.Error,
                                                              msg);
                    item.Entities.Add(new EntityItemType(@"trustee_sid", StatusEnumeration.error));
                    Logger.Warn(ex, msg);
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
