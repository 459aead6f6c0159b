/*
 * Collects OVAL registry_item results for registry_object tests on Windows targets, reached
 * through the agent or WMI tunnel. The registry search itself is handed to a RegistrySearcher.
 * This class plugs in three callbacks that turn what the searcher finds into items: one for a key
 * with no value name, one for a named value with its kind and data, and one that builds a bare
 * does-not-exist item. CollectItems points the searcher at the target before each search. When
 * nothing is found, it returns a single does-not-exist item carrying the requested hive.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;

namespace Scap.Probes.Collection.Registries
{
    [Author(Authors.ZalveRex, CodeQuality = CodeQualityMetric.A)]
    class RegistryProber: WinProber
    {
        /// <summary>
        /// One searcher is reused for every collection; its Target is reassigned at the start of
        /// each CollectItems call.
        /// </summary>
        readonly RegistrySearcher _searcher;

        public RegistryProber()
        {
            // The callbacks are bound here so that items come back with this prober's item name
            // and namespace.
            _searcher = new RegistrySearcher()
                            {
                                CreateEmptyKeyItem = CreateEmptyKeyItem,
                                CreateItems = CreateItems,
                                CreateKeyItems = CreateKeyItems
                            };
        }

        public override string Name
        {
            get
            {
                return "registry_object";
            }
        }

        public override string ItemName
        {
            get
            {
                return "registry_item";
            }
        }

        public override bool IsRemotingSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns a new list on each call.
        /// </summary>
        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get
            {
                return new List<TunnelType>
                           {
                               TunnelType.ScapAgentTunnel,
                               TunnelType.WmiTunnel
                           };
            }
        }

        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
            TunnelType? specificTunnel, System.Threading.CancellationToken ct)
        {            
            // A target that is not a WinTarget leaves the searcher with a null Target.
            _searcher.Target = scapTarget as WinTarget;            

            var itemsToReturn = _searcher.Search(resolvedObj, ct);

            // An empty result still yields one item, so the object is reported as not existing
            // rather than left out. Only the hive entity is filled in, taken from the requested
            // object's hive value.
            if (itemsToReturn.Count == 0)
            {
                var noKeyItem = new ItemType
                {
                    Name = this.ItemName,
                    Namespace = this.ItemNamespace,
                    Status = StatusEnumeration.DoesNotExist
                };

                var hiveEntity = new EntityItemType
                                     {
                                         Name = "hive",
                                         Value = resolvedObj.Entities.Element("hive").Value
                                     };
                hiveEntity.Status = StatusEnumeration.DoesNotExist;
                noKeyItem.Entities.Add(hiveEntity);

                itemsToReturn.Add(noKeyItem);
            }            

            return itemsToReturn;
        }

        /// <summary>
        /// Builds the item for a key matched without a value name. The name entity is nil and
        /// marked not collected. Hive and key are split out of the key's full name by the searcher.
        /// </summary>
        List<ItemType> CreateKeyItems(IRegKey key)
        {
            var item = new ItemType
            {
                Name = this.ItemName,
                Namespace = this.ItemNamespace
            };

            item.Entities.Add(new EntityItemType("hive", _searcher.GetHiveName(key.Name)));
            item.Entities.Add(RegistryHelper.GenKeyEntity(() => _searcher.GetKeyName(key.Name)));
            var nameEntity = new EntityItemType("name") { XsiNil = true };
            nameEntity.Status = StatusEnumeration.NotCollected;
            item.Entities.Add(nameEntity);
            item.Entities.Add(new EntityItemType { Name = "windows_view", Value = RegistryHelper.GetItemWindowView(key.View) });

            return new List<ItemType> {item};
        }

        /// <summary>
        /// Builds the item for one named value. last_write_time is always marked not collected. A
        /// kind that RegistryHelper maps to no type name gives a type entity with status
        /// does-not-exist. A null values sequence gives a does-not-exist value entity.
        /// </summary>
        List<ItemType> CreateItems(IRegKey key, string valueName, RegistryValueKind valueKind, IEnumerable<string> values)
        {
            var item = new ItemType
            {
                Name = this.ItemName,
                Namespace = this.ItemNamespace
            };

            item.Entities.Add(new EntityItemType("hive", _searcher.GetHiveName(key.Name)));
            item.Entities.Add(RegistryHelper.GenKeyEntity(() => _searcher.GetKeyName(key.Name)));
            item.Entities.Add(new EntityItemType("name", valueName));
            var lastWriteTimeEntity = new EntityItemType { Name = "last_write_time" };
            lastWriteTimeEntity.DataType = DatatypeEnumeration.Int;
            lastWriteTimeEntity.Status = StatusEnumeration.NotCollected;
            item.Entities.Add(lastWriteTimeEntity);

            var regType = RegistryHelper.ValueKindToRegistryType(valueKind);
            EntityItemType typeEntity;
            if (string.IsNullOrEmpty(regType))
            {
                typeEntity = new EntityItemType { Name = "type" };
                typeEntity.Status = StatusEnumeration.DoesNotExist;
            }
            else
            {
                typeEntity = new EntityItemType { Name = "type", Value = regType };
            }
            item.Entities.Add(typeEntity);
            
            if (values == null)
            {
                var valueEntity = new EntityItemType { Name = "value" };
                valueEntity.Status = StatusEnumeration.DoesNotExist;
                item.Entities.Add(valueEntity);
            }
            else
            {
                // One entity named value is added per string, so duplicate names must be allowed
                // first. Each entity gets the same OVAL datatype, derived once from the kind.
                item.Entities.AllowDuplicateName = true;
                var ovalDatatype = RegistryHelper.RegistryTypeToOvalType(valueKind);
                item.Entities.Add(values.Select(v =>
                                                    {
                                                        var valueEntity = new EntityItemType { Name = "value", Value = v };
                                                        valueEntity.DataType = ovalDatatype;
                                                        return valueEntity;
                                                    }));
            }
            
            item.Entities.Add(new EntityItemType { Name="windows_view", Value = RegistryHelper.GetItemWindowView(key.View) });

            return new List<ItemType> {item};
        }

        /// <summary>
        /// hive and key are not used; the item carries only name, namespace and the does-not-exist
        /// status.
        /// </summary>
        ItemType CreateEmptyKeyItem(string hive, string key)
        {
            return new ItemType
            {
                Name = this.ItemName,
                Namespace = this.ItemNamespace,
                Status = StatusEnumeration.DoesNotExist
            };
        }
    }
}
