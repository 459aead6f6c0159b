/*
 * Collects machine-level environment variables whose names match the object's name entity. It
 * reads them from the local process environment when no target is given, and through a remoting
 * class otherwise. The name filter yields a list of variable names, and each name becomes one item
 * carrying its name and value. When nothing matches, a single DoesNotExist item is returned
 * instead.
 */
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using System;
using System.Threading;

namespace Scap.Probes.Collection.Environments
{
    [Author(Authors.SoldeLix, CodeQuality = CodeQualityMetric.Excellent)]
    class EnvironmentVariableProber : WinIndProber
    {
        public override string Name
        {
            get { return "environmentvariable_object"; }
        }

        public override string ItemName
        {
            get { return "environmentvariable_item"; }
        }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get
            {
                return new List<TunnelType> { TunnelType.None };
            }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            // A null target means the local machine. Any other target is read through a remoting
            // object created from the first type in the target's remoting assembly that implements
            // IEnvironmentInfo, constructed with the target as its only argument.
            var isLocal = target == null;
            var remoting = isLocal ? null : (IEnvironmentInfo) Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof (IEnvironmentInfo)), new object[] { target });
            var items = new List<ItemType>();

            EntityType nameEntity = resolvedObj.Entities.Element("name");

            var envValueNames = new List<string>();
            // The variable table is fetched once here, and its keys are cast to string lazily when
            // the filter below enumerates them.
            var envs = from string env in (isLocal ? Environment.GetEnvironmentVariables(EnvironmentVariableTarget.Machine) : remoting.GetEnvironmentVariables()).Keys
                       select env;
            // Operations other than equals go through the shared string comparer with case
            // ignored, so a pattern match can return several names.
            if (nameEntity.Operation != OperationEnumeration.Equals)
            {
                envValueNames = (from env in envs
                        where ComparerProvider.Instance[DatatypeEnumeration.String].Compare(nameEntity.Operation, env, nameEntity.Value, new CompareOptions { IgnoreCase = true })
                        select env).ToList();
            }
            else if (envs.Any(k => k.Equals(nameEntity.Value, StringComparison.InvariantCultureIgnoreCase)))
            {
                // For equals, the requested value is added as written rather than the stored key,
                // so a check for PATH that matches Path reports the name PATH.
                envValueNames.Add(nameEntity.Value);
            }

            if (!envValueNames.Any())
            {
                var notExistsEnvItem = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.DoesNotExist
                };

                notExistsEnvItem.Entities.Add(new EntityItemType("name", StatusEnumeration.DoesNotExist));

                items.Add(notExistsEnvItem);
            }



            foreach (var envValueName in envValueNames)
            {
                var envItem = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace
                };

                envItem.Entities.Add(new EntityItemType("name", envValueName));
                envItem.Entities.Add(new EntityItemType("value", isLocal ? Environment.GetEnvironmentVariable(envValueName, EnvironmentVariableTarget.Machine) : remoting.GetEnvironmentVariable(envValueName)));



                items.Add(envItem);
            }

            return items;
        }


    }
}
