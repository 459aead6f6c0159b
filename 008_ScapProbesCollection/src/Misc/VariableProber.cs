/*
 * Reports OVAL variable values that were already resolved for the object, without reading anything
 * from the target. CollectItems needs a var_ref entity and throws without one. When var_ref is in
 * the all-values list or uses pattern match, every resolved variable becomes its own item;
 * otherwise one item is built for the named variable. Each item holds var_ref followed by one
 * value entity per value, which is why duplicate entity names are allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    internal class VariableProber : IndProber
    {
        /// <summary>
        /// Every TunnelType member is listed; because Cast is lazy, the enum values are enumerated
        /// again each time SupportedTunnels is iterated.
        /// </summary>
        private static readonly IEnumerable<TunnelType> AllTunnels = Enum.GetValues(typeof (TunnelType)).Cast<TunnelType>();

        public override string Name
        {
            get { return ObjectName.OValVariableObject; }
        }

        public override string ItemName
        {
            get { return ObjectItemName.OValVariableItem; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return AllTunnels; }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj,
            TunnelType? specificTunnel, CancellationToken ct)
        {
            var varRefEntity = resolvedObj.Entities.Element(WellknownEntityName.VarRef);
            if (varRefEntity == null)
                throw new Exception("Required \"var_ref\" element is missing.");

            // In both of these cases the var_ref value is not used as a filter: every entry in
            // VariableValues is returned, whatever the pattern is.
            if (resolvedObj.EntityWithAllValuesList.Contains(WellknownEntityName.VarRef) ||
                varRefEntity.Operation == OperationEnumeration.PatternMatch)
                return CollectAllVariables(resolvedObj.VariableValues);

            var item = new ItemType
                       {
                           Name = ItemName,
                           Namespace = ItemNamespace,
                           Entities = {AllowDuplicateName = true}
                       };
            item.Entities.Add(new EntityItemType
                              {
                                  Name = WellknownEntityName.VarRef,
                                  Value = varRefEntity.Value
                              });
            // The dictionary indexer throws KeyNotFoundException if var_ref names a variable
            // missing from VariableValues. For example, var_ref v1 with values [a, b] gives
            // var_ref = v1, value = a, value = b; an empty list gives an item with only var_ref.
            foreach (var val in resolvedObj.VariableValues[varRefEntity.Value])
            {
                item.Entities.Add(new EntityItemType
                                  {
                                      Name = WellknownEntityName.Value,
                                      Value = val
                                  });
            }

            return new List<ItemType> {item};
        }

		private List<ItemType> CollectAllVariables(Dictionary<string, List<string>> variablesValues)
        {
            // 100 only presizes the list, which grows as needed; items follow the dictionary's
            // enumeration order, one per key, and an empty dictionary returns an empty list.
            var items = new List<ItemType>(100);
            foreach(var varValue in variablesValues)
            {
                var item = new ItemType
						   {
							   Name = ItemName,
							   Namespace = ItemNamespace,
							   Entities = { AllowDuplicateName = true }
						   };
                item.Entities.Add(new EntityItemType
                {
                    Name = WellknownEntityName.VarRef,
                    Value = varValue.Key
                });
                foreach (var val in varValue.Value)
                {
                    item.Entities.Add(new EntityItemType
                    {
                        Name = WellknownEntityName.Value,
                        Value = val
                    });
                }

                items.Add(item);
            }
            return items;
        }
    }
}
