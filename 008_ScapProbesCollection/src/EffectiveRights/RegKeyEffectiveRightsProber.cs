/*
 * Produces regkeyeffectiverights items: CollectItems stores the target, the trustee_name entity
 * and the behaviors in fields, then lets RegistrySearcher walk the hive and key, which calls back
 * CreateKeyItems for each key found and CreateEmptyKeyItem when a hive or key is missing. Those
 * fields are the only channel to the callbacks, so they must be set before Search. CreateKeyItems
 * turns the trustee entity into SIDs, expands groups according to the behaviors, and emits one
 * item per SID with rights read through IRegKey.GetAccessRights, falling back to Does_Not_Exist or
 * Error items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using NLog;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Collection.Registries;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.EffectiveRights
{
    internal class RegKeyEffectiveRightsProber : WinProber
    {
        /// <summary>
        /// Does the hive and key traversal; it reaches this prober only through the two delegates
        /// set in the constructor.
        /// </summary>
        private readonly RegistrySearcher _searcher;

        public RegKeyEffectiveRightsProber()
        {
            _searcher = new RegistrySearcher
            {
                // Delegate methods for creating RegKeyEffectiveRights item types.
                CreateEmptyKeyItem = CreateEmptyKeyItem,
                CreateKeyItems = CreateKeyItems
            };
        }

        /// <summary>
        /// Per-call state written by CollectItems and read by CreateKeyItems during the search;
        /// each call overwrites the previous values.
        /// </summary>
        private EntityType _nameData;
        private BehaviorsType _behaviorData;

        /// <summary>
        /// Gets the name of this prober corresponds to what
        /// object type in the OVAL Definitions schema.
        /// </summary>
        public override string Name
        {
            get { return "regkeyeffectiverights_object"; }
        }

        /// <summary>
        /// Gets the type of item in the OVAL System Characteristics
        /// schema that is produced by this probe.
        /// </summary>
        public override string ItemName
        {
            get { return "regkeyeffectiverights_item"; }
        }

        /// <summary>
        /// returns list of items
        /// </summary>
        /// <param name="scapTarget">The target object that contains information necessary for data harvesting.</param>
        /// <param name="resolvedObj">Represents an OVAL object whose does not contain variable references.</param>
        /// <param name="ct">A token that serves as an indicator for the cancellation.</param>
        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
            TunnelType? specificTunnel, System.Threading.CancellationToken ct)
        {
            // The cast yields null when the target is not a WinTarget; these assignments must
            // precede Search because the callbacks it triggers read them.
            _searcher.Target = scapTarget as WinTarget;
            _nameData = resolvedObj.Entities.Element("trustee_name");
            _behaviorData = resolvedObj.Behaviors;

            var items = _searcher.Search(resolvedObj, ct);

            // An empty search still yields one Does_Not_Exist item carrying only the requested
            // hive value.
            if (items.Count == 0)
            {
                var item = new ItemType {Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.Does_Not_Exist};
                item.Entities.Add(new EntityItemType {Name = "hive", Value = resolvedObj.Entities.Element("hive").Value, Status = StatusEnumeration.Does_Not_Exist });
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Creates list of items from regkey item
        /// </summary>
        /// <param name="key">The registry key from specified registry</param>
        private List<ItemType> CreateKeyItems(IRegKey key)
        {
            var items = new List<ItemType>();
            // The searcher splits key.Name into hive and key path; the converted hive and the key
            // path joined by a backslash form the object name WindowsCommon queries.
            var keyName = _searcher.GetKeyName(key.Name);
            var hiveName = _searcher.GetHiveName(key.Name);
            var registryPath = WindowsCommon.ConvertHiveForWindowsObjectName(hiveName) + "\\" + keyName;

            // Defaults when no behaviors are given: a group is reported as itself and not expanded
            // into members.
            bool includeGroup = true;
            bool resolveGroup = false;

            if (_behaviorData != null)
            {
                resolveGroup = _behaviorData.ResolveGroup;
                includeGroup = _behaviorData.IncludeGroup;
            }

            var objSids = new List<string>();

            // Non-Equals operations test every SID listed on the key, compared by formatted
            // account name, so objSids may end up empty.
            if (_nameData.Operation != OperationEnumeration.Equals)
            {
                objSids = WindowsCommon.GetAllSidsFromObject(SE_OBJECT_TYPE.SE_REGISTRY_KEY, registryPath)
                    .Where(sid => 
                        ComparerProvider.Instance[DatatypeEnumeration.String].Compare(_nameData.Operation,
                            WindowsCommon.GetFormattedNameFromSID(sid), _nameData.Value)).ToList();
            }
            else
            {
                // An unknown name under Equals returns a single Does_Not_Exist trustee_name item
                // at once, skipping the key's rights entirely.
                if (!WindowsCommon.IsNameExists(_nameData.Value))
                {
                    var item = new ItemType {Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.Does_Not_Exist};
                    item.Entities.Add(new EntityItemType {Name = "trustee_name", Value = _nameData.Value, Status = StatusEnumeration.Does_Not_Exist});
                    items.Add(item);
                    return items;
                }

                objSids.Add(WindowsCommon.GetSidByName(_nameData.Value));
            }

            var sidsAfterBehavior = new List<string>();

            // A group SID is kept only with includeGroup and, with resolveGroup, its members are
            // appended too; other SIDs are always kept. The Contains checks drop duplicates, so a
            // user listed on the key and also reached through a group appears once.
            foreach (var sid in objSids)
            {
                if (WindowsCommon.IsGroup(WindowsCommon.GetFormattedNameFromSID(sid)))
                {
                    if (includeGroup && !sidsAfterBehavior.Contains(sid))
                    {
                        sidsAfterBehavior.Add(sid);
                    }
                    if (resolveGroup)
                    {
                        foreach (var member in WindowsCommon.FindAllSecurityPrincipalsInGroup(WindowsCommon.GetNameBySid(sid), includeGroup, true).Where(sp => !sidsAfterBehavior.Contains(sp.Sid)))
                        {
                            sidsAfterBehavior.Add(member.Sid);
                        }
                    }
                } else {
                    if (!sidsAfterBehavior.Contains(sid))
                    {
                        sidsAfterBehavior.Add(sid);
                    }
                }
            }

            // Reached when nothing matched, or when groups were dropped by includeGroup false and
            // added no members; the item records hive, key and the requested trustee name.
            if (!sidsAfterBehavior.Any())
            {
                var item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.Does_Not_Exist
                };
                item.Entities.Add(new EntityItemType { Name = "hive", Value = hiveName});
                item.Entities.Add(RegistryHelper.GenKeyEntity(keyName));
                item.Entities.Add(new EntityItemType { Name = "trustee_name", Value = _nameData.Value});
                items.Add(item);
                return items;
            }

            foreach (var sid in sidsAfterBehavior)
            {
                // Resolved outside the try so the error item below can still name the trustee.
                var name = WindowsCommon.GetFormattedNameFromSID(sid);
                try
                {
                    // A failure for one SID becomes an Error item with the exception message, and
                    // the loop goes on with the remaining SIDs.
                    var regRights = key.GetAccessRights(sid);
                    var item = new ItemType { Name = ItemName, Namespace = ItemNamespace};

                    item.Entities.Add(new EntityItemType {Name = "hive", Value = hiveName});
                    item.Entities.Add(RegistryHelper.GenKeyEntity(keyName));
                    // Under Equals, the SID matching the requested name is reported with the
                    // requested spelling rather than its formatted name.
                    if (_nameData.Operation == OperationEnumeration.Equals && sid == WindowsCommon.GetSidByName(_nameData.Value))
                    {
                        name = _nameData.Value;
                    }
                    item.Entities.Add(new EntityItemType { Name = "trustee_name", Value = name});

                    // Entities are appended in call order: hive, key, trustee_name, the rights
                    // from the helper, then windows_view.
                    RegKeyEffectiveRightsHelper.GetItems(regRights).ForEach(item.Entities.Add);
                    item.Entities.Add(new EntityItemType { Name = "windows_view", Value = RegistryHelper.GetItemWindowView(key.View) });
                    items.Add(item);
                }
                catch (Exception e)
                {
                    var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.Error};
                    item.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Error, Value = e.Message });
                    item.Entities.Add(new EntityItemType { Name = "trustee_name", Value = name, Status = StatusEnumeration.Error });
                    Logger.Warn(e, string.Format("Can't obtain effective rights for key: \"{0}\" for \"{1}\" sid.", key, sid));
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// returns RegKey item with empty key or empty hive
        /// </summary>
        private ItemType CreateEmptyKeyItem(string hive, string key)
        {
            // Used by the searcher for a missing hive or key; only the key entity is marked
            // Does_Not_Exist, the hive entity carries no status.
            var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.Does_Not_Exist};
            item.Entities.Add(new EntityItemType { Name = "hive", Value = hive});
            item.Entities.Add(new EntityItemType { Name = "key", Value = key, Status = StatusEnumeration.Does_Not_Exist});
            return item;
        }

        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
