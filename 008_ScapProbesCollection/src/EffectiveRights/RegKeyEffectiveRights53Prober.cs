/*
 * Collects regkeyeffectiverights items. For each registry key that a RegistrySearcher finds, it
 * works out which trustee SIDs to report and reads each SID's access rights on that key.
 * CollectItems stores the trustee_sid entity and the behaviors in fields before searching, because
 * the searcher's callbacks read them. CreateKeyItems handles keys that were found and
 * CreateEmptyKeyItem handles missing ones. When the whole search yields nothing, a single
 * does_not_exist item naming the hive is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Collection.Registries;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.EffectiveRights
{
    [Author(Authors.Rallavio, CodeQuality = CodeQualityMetric.Finished)]
    internal class RegKeyEffectiveRights53Prober : WinProber
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly RegistrySearcher _searcher;
        /// <summary>
        /// Replaced on each CollectItems call, together with _behaviorData, and read by
        /// CreateKeyItems during the search.
        /// </summary>
        private EntityType _sidData;
        private BehaviorsType _behaviorData;

        #endregion

        #region Constructors

        public RegKeyEffectiveRights53Prober()
        {
            _searcher = new RegistrySearcher
            {
                CreateEmptyKeyItem = CreateEmptyKeyItem,
                CreateKeyItems = CreateKeyItems
            };
        }
        
        #endregion

        #region Prober

        public override string Name
        {
            get { return "regkeyeffectiverights53_object"; }
        }

        public override string ItemName
        {
            get { return "regkeyeffectiverights_item"; }
        }

        #endregion

        #region WinAbstractProber

        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            _searcher.Target = scapTarget as WinTarget;
            _sidData = resolvedObj.Entities.Element("trustee_sid");
            _behaviorData = resolvedObj.Behaviors;

            var items = _searcher.Search(resolvedObj, ct);

            if (items.Count == 0)
            {
                items.Add(new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.does_not_exist,
                    Entities = { new EntityItemType { Name = "hive", Value = resolvedObj.Entities.Element("hive").Value, Status = StatusEnumeration.does_not_exist } }
                });
            }

            return items;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns the items for one key. It chooses SIDs by the requested operation, expands
        /// groups according to the behaviors, then emits one item per SID. An exception outside the
        /// per-SID loop is caught at the end and appended as a message-only error item after any
        /// items already added.
        /// </summary>
        private List<ItemType> CreateKeyItems(IRegKey key)
        {
            var items = new List<ItemType>();

            try
            {
                var keyName = _searcher.GetKeyName(key.Name);
                var hiveName = _searcher.GetHiveName(key.Name);

                // The Windows security API needs the hive in its own object-name form, so the hive
                // is converted and then joined to the key path with a backslash.
                var keyNameForWindowsApi = WindowsCommon.ConvertHiveForWindowsObjectName(hiveName) + "\\" + keyName;

                var sidOperation = _sidData.Operation;
                // Without behaviors, groups are included and their members are not resolved.
                bool includeGroup = true, resolveGroup = false;

                if (_behaviorData != null)
                {
                    resolveGroup = _behaviorData.ResolveGroup;
                    includeGroup = _behaviorData.IncludeGroup;
                }

                var sids = new List<string>();
                var allsids = new List<string>();

                // For any operation other than equals, the candidates are the SIDs in the key's
                // security descriptor that satisfy the operation against the requested value,
                // compared with the version comparer.
                if (sidOperation != OperationEnumeration.equals)
                {
                    allsids = WindowsCommon.GetAllSidsFromObject(SE_OBJECT_TYPE.SE_REGISTRY_KEY, keyNameForWindowsApi)
                                           .Where(sid => ComparerProvider.Instance[DatatypeEnumeration.version].Compare(sidOperation, sid, _sidData.Value)).ToList();
                }
                else
                {
                    // With equals, the SID doesn't have to appear on the key; it only has to
                    // exist. Otherwise one does_not_exist item for that SID is returned and no
                    // rights are read.
                    if (!WindowsCommon.IsSidExists(_sidData.Value))
                    {
                        items.Add(new ItemType
                                  {
                                      Name = ItemName,
                                      Namespace = ItemNamespace,
                                      Status = StatusEnumeration.does_not_exist,
                                      Entities = { new EntityItemType { Name = "trustee_sid", Value = _sidData.Value, Status = StatusEnumeration.does_not_exist } }
                                  });
                        return items;
                    }

                    allsids.Add(_sidData.Value);
                }

                foreach (var sid in allsids)
                {
                    var securityPrincipalName = WindowsCommon.GetNameBySid(sid);
                    if (WindowsCommon.IsGroup(WindowsCommon.GetFormattedNameFromSID(sid)))
                    {
                        /**
                         * if includeGroup == false  and resolveGroup == false   - not need group sid
                         * if includeGroup == false  and resolveGroup == true    - not need group sid
                         * if includeGroup == true   and resolveGroup == false   - need group sid
                         * if includeGroup == true   and resolveGroup == true    - need group sid
                         *  
                         */
                        if (includeGroup && !sids.Contains(sid)) sids.Add(sid);

                        // Members are added even when the group itself is left out. For example,
                        // includeGroup false with resolveGroup true yields only the members.
                        if (resolveGroup)
                        {
                            // The Contains checks keep the first-seen order and prevent a member
                            // from being listed twice.
                            foreach (var sp in WindowsCommon.FindAllSecurityPrincipalsInGroup(securityPrincipalName, includeGroup, true).Where(sp => !sids.Contains(sp.Sid)))
                            {
                                sids.Add(sp.Sid);
                            }
                        }
                    }
                    else if (!sids.Contains(sid))
                        sids.Add(sid);
                }

                // Reached when no SID on the key matched the operation, or when expansion removed
                // every group. The item carries the requested trustee_sid, not a matched one.
                if (!sids.Any())
                {
                    items.Add(new ItemType
                              {
                                  Name = ItemName,
                                  Namespace = ItemNamespace,
                                  Status = StatusEnumeration.does_not_exist,
                                  Entities = { new EntityItemType { Name = "hive", Value = hiveName },RegistryHelper.GenKeyEntity(keyName), new EntityItemType { Name = "trustee_sid", Value = _sidData.Value } }
                              });
                    return items;
                }

                foreach (var sid in sids)
                {
                    try
                    {
                        // Rights are read per SID, so a failure produces an error item for that
                        // SID only and the remaining SIDs are still reported.
                        var rights = key.GetAccessRights(sid);

                        var item = new ItemType
                        {
                            Name = ItemName,
                            Namespace = ItemNamespace,
                            Entities = { new EntityItemType { Name = "hive", Value = hiveName }, RegistryHelper.GenKeyEntity(keyName), new EntityItemType { Name = "trustee_sid", Value = sid } }
                        };

                        RegKeyEffectiveRightsHelper.GetItems(rights).ForEach(item.Entities.Add);
                        item.Entities.Add(new EntityItemType { Name = "windows_view", Value = RegistryHelper.GetItemWindowView(key.View) });

                        items.Add(item);
                    }
                    catch (Exception e)
                    {
                        var item = new ItemType
                                   {
                                       Name = ItemName,
                                       Namespace = ItemNamespace,
                                       Status = StatusEnumeration.error,
                                       Entities = { new EntityItemType { Name = "trustee_sid", Value = sid, Status = StatusEnumeration.error } },
                                       Messages = { new MessageType { Level = MessageLevelEnumeration.error, Value = e.Message } }
                                   };

                        Logger.Warn(e, string.Format("Can't obtain effective rights for key: \"{0}\" for \"{1}\" sid.", key, sid));
                        items.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                var item = new ItemType
                           {
                               Name = ItemName,
                               Namespace = ItemNamespace,
                               Status = StatusEnumeration.error,
                               Messages = { new MessageType { Level = MessageLevelEnumeration.error, Value = e.Message } }
                           };

                Logger.Warn(e, "General execution error of the RegKeyEffectiveRights53Prober.");
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Searcher callback for a key that isn't there. The key entity is marked does_not_exist,
        /// while the hive entity keeps its value and normal status.
        /// </summary>
        private ItemType CreateEmptyKeyItem(string hive, string key)
        {
            return new ItemType
                   {
                       Name = ItemName,
                       Namespace = ItemNamespace,
                       Status = StatusEnumeration.does_not_exist,
                       Entities =
                           {
                               new EntityItemType { Name = "hive", Value = hive },
                               new EntityItemType { Name = "key", Value = key, Status = StatusEnumeration.does_not_exist }
                           }
                   };
        }

        #endregion
    }
}
