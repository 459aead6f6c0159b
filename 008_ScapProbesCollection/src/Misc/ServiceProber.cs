/*
 * Collects service items for service_object by choosing a local or remote service source, matching
 * service names against the object's service_name entity, and turning each matched service's data
 * into entities through reflection over that data's properties. CollectItems stores the source in
 * _serviceInfo before any lookup, and GetServiceItem reads it, so CollectItems must run first on
 * every call. Failed or absent lookups become items with error or does_not_exist status instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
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

namespace Scap.Probes.Collection.Misc
{
    [Author(Authors.ZLanderelZallato, CodeQuality = CodeQualityMetric.QualityAssured)]
    internal class ServiceProber : WinProber
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Service source for the current CollectItems call; replaced on every call and read by
        /// GetServiceItem.
        /// </summary>
        private IServiceInfo _serviceInfo;
        private readonly StrComparer _stringComparer = (StrComparer)ComparerProvider.Instance[DatatypeEnumeration.String];

        public override string Name => "service_object";
        public override string ItemName => "service_item";
        public override bool IsRemotingSupported => true;
        public override IEnumerable<TunnelType> SupportedTunnels => new List<TunnelType> {TunnelType.FixRemoting};

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            // With a target, the first type in the target's remoting assembly that implements
            // IServiceInfo is created with the target as its constructor argument; with no target
            // the local source is used.
            _serviceInfo = target != null
                ? (IServiceInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(IServiceInfo)), target)
                : new LocalServiceInfo();

            var entity = resolvedObj.Entities.Element("service_name");

            // Equals looks up the one named service directly without listing services, so an
            // absent service yields GetServiceItem's does_not_exist item rather than the
            // empty-result item below.
            if (entity.Operation == OperationEnumeration.Equals)
                return new List<ItemType> { GetServiceItem(entity.Value) };

            var items = _serviceInfo.GetServicesList()
                .Where(svc => _stringComparer.Compare(entity.Operation, svc, entity.Value))
                .Select(GetServiceItem)
                .ToList();

            // No listed service matched the operation: report a single does_not_exist item with no
            // entities.
            if (!items.Any())
            {
                items.Add(new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.does_not_exist });
            }

            return items;
        }

        private ItemType GetServiceItem(string value)
        {
            // Duplicate entity names are allowed because GenerateEntityEx adds several entities
            // with one name for a single property.
            var item = new ItemType
            {
                Name = ItemName,
                Namespace = ItemNamespace,
                Entities = {AllowDuplicateName = true}
            };

            ServiceInfoData data;
            try
            {
                data = _serviceInfo.GetServiceInfo(value);
            }
            catch (Exception ex)
            {
                var message = "Unable to get service info for \"" + value + "\".";
                Logger.Warn(ex, message);
                item.Status = StatusEnumeration.error;
                item.Messages.Add(new MessageType {Level = MessageLevelEnumeration.error, Value = message});
                return item;
            }

            // A null result, unlike an exception, marks the service as absent rather than as a
            // collection error.
            if (data == null)
            {
                var message = "Couldn't get handle for the service \"" + value + "\".";
                Logger.Warn(message);
                item.Status = StatusEnumeration.does_not_exist;
                item.Messages.Add(new MessageType { Level = MessageLevelEnumeration.error, Value = message });
                return item;
            }

            foreach (var pi in data.GetType().GetProperties())
            {
                // These properties hold comma-separated lists, and each element becomes its own
                // entity.
                if (pi.Name.SameAs("Controls","Type", "Dependencies"))
                {
                    GenerateEntityEx(data, pi, item);
                    continue;
                }

                item.Entities.Add(GenerateEntity(data, pi));
            }

            return item;
        }

        private EntityItemType GenerateEntity(ServiceInfoData data, PropertyInfo propertyInfo)
        {
            // Each property of the data type is expected to carry a DescriptionAttribute; its
            // text, not the property name, becomes the entity name.
            var fieldName = ((DescriptionAttribute[]) propertyInfo.GetCustomAttributes(typeof(DescriptionAttribute), false))[0].Description;
            if (propertyInfo.GetValue(data, null) == null)
                return new EntityItemType {Name = fieldName, Status = StatusEnumeration.does_not_exist};

            var datatype = DatatypeEnumeration.String;
            var fieldValue = propertyInfo.GetValue(data, null).ToString();
            if (propertyInfo.Name.SameAs("Pid"))
            {
                datatype = DatatypeEnumeration.Int;
            }

            if (propertyInfo.Name.SameAs("ServiceFlag"))
            {
                datatype = DatatypeEnumeration.Boolean;
                // Boolean ToString gives "True" or "False"; lowering yields "true" or "false" to
                // match the boolean datatype.
                fieldValue = fieldValue.ToLowerInvariant();
            }

            return new EntityItemType { Name = fieldName, Value = fieldValue, DataType = datatype };
        }

        private void GenerateEntityEx(ServiceInfoData data, PropertyInfo propertyInfo, ItemType item)
        {
            var fieldName = ((DescriptionAttribute[])propertyInfo.GetCustomAttributes(typeof(DescriptionAttribute), false))[0].Description;

            // Example: "X, Y" gives entities X and Y after trimming, and "X,,Y" gives X, a
            // not_collected entity, then Y; an empty value gives one not_collected entity.
            foreach (var part in propertyInfo.GetValue(data, null).ToString().Split(','))
            {
                item.Entities.Add(!string.IsNullOrEmpty(part)
                    ? new EntityItemType { Name = fieldName, Value = part.Trim() }
                    : new EntityItemType { Name = fieldName, Status = StatusEnumeration.not_collected });
            }
        }
    }
}
