/*
 * Runs a WQL query against WMI on the local machine or a remote Windows target and turns every
 * returned object into one record-typed "result" entity of a single item. CollectItems first
 * checks the query shape, then builds a management scope (local namespace or \\address\namespace
 * with connection options). It then echoes the namespace and query as entities, and walks the
 * results, adding one lowercased field per WMI property. When the query returns nothing, one
 * LSAAnonymousNameLookup query on root\rsop\computer is answered from secedit on local targets;
 * every other empty result is reported as not collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Class for gathering WMI57 values
    /// </summary>
    [Author(Authors.Evvebex, CodeQuality = CodeQualityMetric.Good)]
    internal class Wmi57Prober : WinProber
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Properties

        public override string Name
        {
            get { return "wmi57_object"; }
        }

        public override string ItemName
        {
            get { return "wmi57_item"; }
        }

        /// <summary>
        /// Only the default tunnel is offered; remote access goes through WMI connection options
        /// instead.
        /// </summary>
        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new List<TunnelType> {TunnelType.Default}; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Always returns a list holding exactly one item, unless the query fails the format check,
        /// in which case the error result from Assistant.GenSpecificResult is returned instead.
        /// </summary>
        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
            TunnelType? specificTunnel,
            CancellationToken ct)
        {
            // A target that is null or isn't a WinTarget becomes null here and is then treated as
            // the local machine.
            var target = scapTarget as WinTarget;
            var items = new List<ItemType>();

            string @namespace = resolvedObj.Entities.Element("namespace").Value;
            // The format check below accepts one or more comma-separated word fields. For example,
            // "SELECT Name, Version FROM Win32_Service WHERE State='Running'" passes because the
            // pattern has no end anchor. "SELECT * FROM Win32_Service" is rejected because * is
            // not a word character.
            string query = resolvedObj.Entities.Element("wql").Value;

            //The WQL query is in the form of SELECT field_1,...,field_N FROM WMIClass 
            //The field entities are separated by the “,” character
            if (!Regex.IsMatch(query, @"^SELECT\s+(\w+\s*,\s*){0,}\w+\s+FROM\s+\w+\s*", RegexOptions.IgnoreCase))
            {
                Logger.Warn("WQL query doesn`t matches specification format: SELECT field_1,...,field_N FROM ...");
                return Assistant.GenSpecificResult(Name, ItemNamespace, StatusEnumeration.error,
                    MessageLevelEnumeration.Warning,
                    "WQL query doesn`t matches specification format: SELECT field_1,...,field_N FROM ...");
            }

            var isLocalTarget = target == null;

            ConnectionOptions conOpt = null;
            if (!isLocalTarget)
            {
                // Connection options are built only for remote targets, and privileges are enabled
                // on them; the local scope is created without options.
                conOpt = WmiAssistant.GetConnOptions(target);
                conOpt.EnablePrivileges = true;
            }

            // For a remote target with address HOST and namespace root\cimv2 the scope path
            // becomes \\HOST\root\cimv2.
            using var searcher = new ManagementObjectSearcher(
                isLocalTarget ? new ManagementScope(@namespace) : new ManagementScope(@"\\" + target.Address + @"\" + @namespace, conOpt),
                new ObjectQuery(query));

            // Duplicate entity names must be allowed because every returned WMI object adds
            // another entity named "result".
            var item = new ItemType
            {
                Name = ItemName,
                Namespace = ItemNamespace,
                Entities = {AllowDuplicateName = true}
            };

            #region Add namespace and wql entities

            // The namespace and query are recorded first so they precede the result entities in
            // the item.
            item.Entities.Add(new EntityItemType
            {
                Name = "namespace",
                Value = @namespace
            });

            item.Entities.Add(new EntityItemType
            {
                Name = "wql",
                Value = query
            });

            #endregion

            using ManagementObjectCollection collection = searcher.Get();

            // Each WMI object is disposed once its properties have been copied into fields.
            foreach (ManagementObject wmiObject in collection)
            using (wmiObject)
            {
                // One record entity per WMI object; its fields may also repeat names.
                var resultEntity = new EntityItemType
                {
                    Name = "result",
                    DataType = DatatypeEnumeration.recordold,
                    Fields = {AllowDuplicateName = true}
                };

                foreach (var property in wmiObject.Properties)
                {
                    // The CIM type name of the property is looked up among DatatypeEnumeration
                    // names, including variants; on a match the field gets that datatype.
                    object dtEnum;
                    //property.Type -> CIMTYPES_ENUMERATION (System.Management) -> DatatypeEnumeration (Scap.Bridge.Oval)
                    if (
                        EnumExtensions.TryEnumValueWithVariants(typeof(DatatypeEnumeration), property.Type.ToString(),
                            out dtEnum))
                    {
                        resultEntity.Fields.Add(new ItemFieldType
                        {
                            Name = property.Name.ToLower(),
                            Value = property.Value?.ToString(),
                            DataType = (DatatypeEnumeration) dtEnum
                        });
                    }
                    else
                    {
                        // Properties whose type has no matching datatype keep only name and string
                        // value; a null WMI value gives a null field value.
                        resultEntity.Fields.Add(new ItemFieldType
                        {
                            Name = property.Name.ToLower(),
                            Value = property.Value?.ToString()
                        });
                    }
                }

                item.Entities.Add(resultEntity);
            }

            //If query is for exists, item will have 0 child entities. 
            //If a database administrator has uninstalled or corrupted WMI or the computer is unable to talk to WMI, the count will be 0.
            if (collection.Count == 0)
            {
                // Count is read after the loop, so this fallback runs only when the query returned
                // no objects at all.
                if (@namespace == @"root\rsop\computer" &&
                    Regex.IsMatch(query, @"^SELECT\s+(\w+\s*,\s*){0,}\w+\s+FROM\s+RSOP_SecuritySettingBoolean\s+WHERE\s+KeyName\s*=\s*'LSAAnonymousNameLookup'\s*",
                        RegexOptions.IgnoreCase))
                {
                    if (isLocalTarget)
                    {
                        var resultEntity = new EntityItemType
                        {
                            Name = "result",
                            DataType = DatatypeEnumeration.recordold,
                            Fields = { AllowDuplicateName = true }
                        };

                        // On a local target the boolean setting is read from the secedit "System
                        // Access" section, and a record is built in the same shape as an
                        // RSOP_SecuritySettingBoolean row.
                        resultEntity.Fields.Add(new ItemFieldType
                        {
                            Name = "setting",
                            Value = WindowsCommon.GetValueFromSecEdit("System Access", "LSAAnonymousNameLookup"),
                            DataType = DatatypeEnumeration.boolean
                        });

                        resultEntity.Fields.Add(new ItemFieldType
                        {
                            Name = "keyname",
                            Value = "LSAAnonymousNameLookup"
                        });

                        // Precedence is written as a fixed 1 because secedit supplies no
                        // precedence of its own.
                        resultEntity.Fields.Add(new ItemFieldType
                        {
                            Name = "precedence",
                            Value = "1",
                            DataType = DatatypeEnumeration.integer
                        });

                        item.Messages.Add(new MessageType
                        {
                            Level = MessageLevelEnumeration.Info,
                            Value = "This result was got from secedit utility."
                        });

                        item.Entities.Add(resultEntity);

                        Logger.Debug("Getting result for wql \"" + query + "\" using secedit utility.");
                    }
                    else
                    {
                        // secedit can only run on the local machine, so remote targets get a
                        // not-collected result plus an explanatory message.
                        Logger.Debug("Unable to get result for wql \"" + query + "\" using secedit utility. " +
                                              "In the remote execution mode secedit utility can't be called.");

                        item.Messages.Add(new MessageType
                        {
                            Level = MessageLevelEnumeration.Info,
                            Value =
                                "This result wasn't got from secedit utility. " +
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
                    // Only this branch marks the whole item as not collected; the
                    // LSAAnonymousNameLookup branches leave the item status untouched.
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
