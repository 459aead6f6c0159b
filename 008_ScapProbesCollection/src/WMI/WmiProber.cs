/*
 * Runs a single-field WQL query against WMI, locally or on a remote Windows target, and reports
 * each property value as a separate flat "result" entity of one item. The query must match "SELECT
 * field FROM class"; otherwise an error result is returned. The scope is the bare namespace for
 * local runs, or \\address\namespace with privileged connection options for remote runs. An empty
 * result set triggers the same fallback pattern as the multi-field prober. A local
 * LSAAnonymousNameLookup setting query is answered from secedit, and anything else is marked not
 * collected.
 */
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.WMI
{
    /// <summary>
    /// Class for gathering WMI values
    /// </summary>
    [Author(Authors.Evvebex, CodeQuality = CodeQualityMetric.Good)]
    internal class WmiProber : WinProber
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Properties

        public override string Name
        {
            get { return "wmi_object"; }
        }

        public override string ItemName
        {
            get { return "wmi_item"; }
        }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new List<TunnelType> { TunnelType.Default }; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a one-item list, or the error result when the query shape check fails.
        /// </summary>
        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
            TunnelType? specificTunnel,
            CancellationToken ct)
        {
            // Null or non-WinTarget targets are handled as the local machine.
            var target = scapTarget as WinTarget;
            var items = new List<ItemType>();

            string ns = resolvedObj.Entities.Element("namespace").Value;
            // The check below allows exactly one word field. "SELECT Name FROM Win32_Service WHERE
            // State='Running'" passes, since nothing anchors the end. "SELECT Name, State FROM
            // Win32_Service" fails because a comma cannot match the whitespace required after the
            // field.
            string wql = resolvedObj.Entities.Element("wql").Value;

            //The WQL query is in the form of SELECT field FROM WMIClass
            if (!Regex.IsMatch(wql, @"^SELECT\s+\w+\s+FROM\s+\w+\s*", RegexOptions.IgnoreCase))
            {
                Logger.Warn("WQL query doesn`t matches specification format: SELECT field FROM ...");
                return Assistant.GenSpecificResult(Name, ItemNamespace, StatusEnumeration.error,
                    MessageLevelEnumeration.Warning, "WQL query doesn`t matches specification format: SELECT field FROM ...");
            }

            var isLocalTarget = target == null;

            ConnectionOptions conOpt = null;
            if (!isLocalTarget)
            {
                // Remote options come from the target and get privileges enabled; local runs pass
                // no options.
                conOpt = WmiAssistant.GetConnOptions(target);
                conOpt.EnablePrivileges = true;
            }

            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                isLocalTarget ? new ManagementScope(ns) : new ManagementScope(@"\\" + target.Address + @"\" + ns, conOpt),
                new ObjectQuery(wql));

            // Duplicate names are required because every property of every returned object adds
            // its own "result" entity.
            var item = new ItemType
            {
                Name = ItemName,
                Namespace = ItemNamespace,
                Entities = { AllowDuplicateName = true }
            };

            #region Add namespace and wql entities

            item.Entities.Add(new EntityItemType
            {
                Name = "namespace",
                Value = ns
            });

            item.Entities.Add(new EntityItemType
            {
                Name = "wql",
                Value = wql
            });

            #endregion

            using ManagementObjectCollection collection = searcher.Get();

            // Objects are disposed after their properties are read; no per-object grouping is
            // kept, so values from different objects appear as a flat sequence.
            foreach (ManagementObject wmiObject in collection)
            using (wmiObject)
            {
                foreach (var property in wmiObject.Properties)
                {
                    object dtEnum;
                    // The property's CIM type name is mapped onto DatatypeEnumeration; without a
                    // match the entity carries only the string value.
                    if (
                        !EnumExtensions.TryEnumValueWithVariants(typeof(DatatypeEnumeration), property.Type.ToString(),
                            out dtEnum))
                    {
                        item.Entities.Add(new EntityItemType
                        {
                            Name = "result",
                            Value = property.Value?.ToString()
                        });
                    }
                    else
                    {
                        item.Entities.Add(new EntityItemType
                        {
                            Name = "result",
                            Value = property.Value?.ToString(),
                            DataType = (DatatypeEnumeration) dtEnum
                        });
                    }
                }
            }

            //If query is for exists, item will have 0 child entities. 
            //If a database administrator has uninstalled or corrupted WMI or the computer is unable to talk to WMI, the count will be 0.
            if (collection.Count == 0)
            {
                // Reached only when the query returned no objects. Unlike the multi-field prober,
                // this pattern requires the selected field to be Setting.
                if (ns == @"root\rsop\computer" &&
                    Regex.IsMatch(wql, @"^SELECT\s+Setting\s+FROM\s+RSOP_SecuritySettingBoolean\s+WHERE\s+KeyName\s*=\s*'LSAAnonymousNameLookup'\s*",
                        RegexOptions.IgnoreCase))
                {
                    if (isLocalTarget)
                    {
                        Logger.Debug("Getting result for wql \"" + wql + "\" using secedit utility.");
                        item.Messages.Add(new MessageType
                        {
                            Level = MessageLevelEnumeration.Info,
                            Value = "This result was taken from secedit utility."
                        });

                        // The boolean comes from the secedit "System Access" section and is added
                        // directly as the single result entity.
                        item.Entities.Add(new EntityItemType
                        {
                            Name = "result",
                            Value = WindowsCommon.GetValueFromSecEdit("System Access", "LSAAnonymousNameLookup"),
                            DataType = DatatypeEnumeration.boolean
                        });
                    }
                    else
                    {
                        // secedit can't be used remotely, so the result is marked not collected
                        // and a message explains why.
                        Logger.Debug("Unable to get result for wql \"" + wql + "\" using secedit utility. " +
                                     "In the remote execution mode secedit utility can't be called.");

                        item.Messages.Add(new MessageType
                        {
                            Level = MessageLevelEnumeration.Info,
                            Value =
                                "This result wasn't taken from secedit utility. " +
                                "In the remote execution mode secedit utility can't be called."
                        });

                        item.Entities.Add(new EntityItemType
                        {
                            Name = "result",
                            Status = StatusEnumeration.notcollected
                        });
                    }
                }
                else
                {
                    // Only here is the item itself set to not collected; the secedit branches keep
                    // the item's own status unchanged.
                    item.Status = StatusEnumeration.notcollected;
                    item.Entities.Add(new EntityItemType
                    {
                        Name = "result",
                        Status = StatusEnumeration.notcollected
                    });
                }
            }

            items.Add(item);

            return items;
        }

        #endregion
    }
}
