/*
 * Collects OVAL environmentvariable58 items, each pairing a process id, a variable name and that
 * variable's value. CollectItems takes one of three paths. With no target, it reads the local
 * process list and the environment block of each matching process. With a remote target and a
 * non-empty pid, it only checks whether that pid is among the remote process command lines, and
 * reports the pid as not collected or as missing. With a remote target and an empty pid, it
 * matches names against the remote environment and marks every pid entity not collected with a
 * warning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Collection.Processes;
using Scap.Probes.Specific;
using CompareOptions = Scap.Bridge.Oval.Comparers.CompareOptions;

namespace Scap.Probes.Collection.Environments
{
    /// <summary>
    /// OVAL probe collects environmentvariable information
    /// </summary>
    [Author(Authors.KPM, CodeQuality = CodeQualityMetric.Good)]
    internal class EnvironmentVariable58Prober : WinIndProber
    {
        /// <summary>
        /// Used only for debug messages when a process or the remote pid list can't be read.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region * Properties *
            /// <summary>
            /// Name of the probe
            /// </summary>
            public override string Name
            {
                get
                {
                    return "environmentvariable58_object";
                }
            }

            /// <summary>
            /// Item name of the probe
            /// </summary>
            public override string ItemName
            {
                get
                {
                    return "environmentvariable58_item";
                }
            }

            /// <summary>
            /// Supported tunnel types of the environmentvariable probe
            /// </summary>
            public override IEnumerable<TunnelType> SupportedTunnels
            {
                // A new list is built on each read; WinRm is the only tunnel listed.
                get { return new List<TunnelType> { TunnelType.WinRm }; }
            }

            public override bool IsRemotingSupported { get { return true; } }
            #endregion *** Properties ***

        #region * Collect item *

        /// <summary>
        /// Returns one item per matched pid and name pair, and DoesNotExist or NotCollected items
        /// where nothing matched or pids can't be read remotely.
        /// </summary>
        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, System.Threading.CancellationToken ct)
        {
            var isLocal = target == null;
            // Only for a remote target: creates the first type in the target's remoting assembly
            // that implements IEnvironmentInfo, passing the target to its constructor. It stays
            // null locally and is used only in the remote path without a pid.
            var envInfo = isLocal ? null : (IEnvironmentInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(IEnvironmentInfo)), target);
            var items = new List<ItemType>();
            // The resolved object must carry both pid and name entities, because both are
            // dereferenced below without a check.
            EntityType pidEntity = resolvedObj.Entities.Element("pid");
            EntityType nameEntity = resolvedObj.Entities.Element("name");

            if (isLocal)
            {
                #region Local collection
                if (pidEntity.Value == string.Empty)
                {
                    // An empty pid locally means the collector's own process. This writes into the
                    // resolved object's entity, so the change stays visible to anything that reads
                    // resolvedObj later.
                    pidEntity.Value = Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
                }

                var pids = new List<string>();
                // The process snapshot is taken once here. The Select is deferred, so ids are
                // turned into invariant-culture strings again each time allPids is enumerated.
                var allPids = Process.GetProcesses().Select(pr => pr.Id.ToString(CultureInfo.InvariantCulture));

                #region Collect OVAL item for pid entity

                // For any operation other than Equals, every running pid is run through the Int
                // comparer. For example, with "not equal" and value "4", every pid except 4 is
                // kept.
                if (pidEntity.Operation != OperationEnumeration.Equals)
                {
                    pids = allPids.Where(pid =>
                            ComparerProvider.Instance[DatatypeEnumeration.Int].Compare(
                                pidEntity.Operation, pid, pidEntity.Value, null)
                    ).ToList();
                }
                else if (allPids.Any(p => p == pidEntity.Value))
                {
                    // With Equals, the requested pid is kept only if such a process is running
                    // now.
                    pids.Add(pidEntity.Value);
                }

                // No matching pid gives a single DoesNotExist item, and the loop below then runs
                // zero times.
                if (!pids.Any())
                {
                    //Doesn't exist pid item
                    var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.DoesNotExist };
                    item.Entities.Add(new EntityItemType("pid", StatusEnumeration.DoesNotExist));
                    items.Add(item);
                }

            #endregion *** Collect OVAL item pid entity ***

                foreach (var pid in pids)
                {
                    var names = new List<string>();
                    Dictionary<string, string> envVariables;
                    try
                    {
                        // int.Parse can't fail here because each pid string came from a process
                        // id. The process object is disposed once its handle has been used to read
                        // the environment block.
                        using (var process = Process.GetProcessById(int.Parse(pid)))
                            envVariables = ProcessEnvironmentHelper.GetEnvironmentVariables(process.Handle);
                    }
                    catch (Exception ex)
                    {
                        //Exception can be thrown if a process was shutdown after call GetProcesses()
                        Logger.Debug(ex, "Can't obtain environment variables for process with pid: \"" + pid + "\".");
                        // The process may have exited since the snapshot, or its environment may
                        // be unreadable; that pid then produces no item at all.
                        continue;
                    }

                    #region Collect OVAL item for name entity

                    // Name matching ignores case, so a pattern for "path" also matches "Path".
                    if (nameEntity.Operation != OperationEnumeration.Equals)
                    {
                        names = envVariables.Keys.Where(n =>
                            ComparerProvider.Instance[DatatypeEnumeration.String].Compare(
                                nameEntity.Operation, n, nameEntity.Value,
                                new CompareOptions { IgnoreCase = true })
                        ).ToList();
                    }
                    else if (envVariables.Keys.Any(k => k.Equals(nameEntity.Value, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The requested spelling is stored rather than the key's own casing. The
                        // value lookup below matches without regard to case, so it still finds the
                        // entry.
                        names.Add(nameEntity.Value);
                    }

                    // Gives one DoesNotExist item for each pid that has no matching name, with the
                    // pid filled in and the name marked missing.
                    if (!names.Any())
                    {
                        //Doesn't exist name entity item
                        var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.DoesNotExist };
                        item.Entities.Add(new EntityItemType("pid", pid, DatatypeEnumeration.Int));
                        item.Entities.Add(new EntityItemType("name", StatusEnumeration.DoesNotExist));
                        items.Add(item);
                    }
            #endregion *** Collect OVAL item name entity ***

                    foreach (var n in names)
                    {
                        var item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
                        item.Entities.Add(new EntityItemType("pid", pid, DatatypeEnumeration.Int));
                        item.Entities.Add(new EntityItemType("name", n));
                        // The lookup ignores case. If keys differ only by case, the first one in
                        // enumeration order supplies the value.
                        item.Entities.Add(new EntityItemType("value", envVariables.First(v => v.Key.Equals(n, StringComparison.InvariantCultureIgnoreCase)).Value));
                        items.Add(item);
                    }
                }


                #endregion *** Local collection ***
            }
            else if(pidEntity.Value != string.Empty)
            {
                #region Remote collection with pid

                try
                {
                    // The remote pid check uses the keys of the command-line map from
                    // IProcProviderInfo as the set of live pids; environment values are not read
                    // remotely.
                    var processCommandLines =((IProcProviderInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(IProcProviderInfo)), target)).GetAllProcessCommandLines();
                    // A non-numeric pid throws here and is caught below, leaving this path with no
                    // items.
                    int pid = int.Parse(pidEntity.Value);
                    if (processCommandLines.ContainsKey(pid))
                    {
                        // The pid exists remotely, but its environment can't be read, so the item
                        // is NotCollected.
                        var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.NotCollected };
                        item.Entities.Add(new EntityItemType("pid", StatusEnumeration.NotCollected, DatatypeEnumeration.Int));
                        items.Add(item);
                    }
                    else
                    {
                        var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.DoesNotExist };
                        item.Entities.Add(new EntityItemType("pid", StatusEnumeration.DoesNotExist, DatatypeEnumeration.Int));
                        items.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is only logged, and the method then returns an empty list for this
                    // path.
                    Logger.Debug(ex, "Can't obtain remote pids.");
                }
                #endregion *** Remote collection with pid***
            }
            else
            {
                #region Remote collection without pid
                var names = new List<string>();
                if (nameEntity.Operation != OperationEnumeration.Equals)
                {
                    // Keys come from a non-generic collection and are cast to string. No compare
                    // options are passed, unlike the IgnoreCase used on the local path.
                    names = envInfo.GetEnvironmentVariables().Keys.Cast<string>().Where(n =>
                        ComparerProvider.Instance[DatatypeEnumeration.String].Compare(
                            nameEntity.Operation, n, nameEntity.Value, null)
                    ).ToList();
                }
                else
                {
                    // With Equals, the name is added without checking that it exists; its value is
                    // whatever GetEnvironmentVariable returns.
                    names.Add(nameEntity.Value);
                }

                // This is reachable only for a non-Equals operation that matched no name.
                if (!names.Any())
                {
                    //Doesn't exist Item
                    var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.DoesNotExist };
                    item.Entities.Add(new EntityItemType("pid", StatusEnumeration.NotCollected, DatatypeEnumeration.Int));
                    item.Entities.Add(new EntityItemType("name", StatusEnumeration.DoesNotExist));
                    item.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Warning, Value = "PID obtaining isn't supported for the remote execution." });
                    items.Add(item);
                }

                foreach (var n in names)
                {
                    var item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
                    item.Entities.Add(new EntityItemType("pid", StatusEnumeration.NotCollected, DatatypeEnumeration.Int));
                    item.Entities.Add(new EntityItemType("name", n));
                    item.Entities.Add(new EntityItemType("value", envInfo.GetEnvironmentVariable(n)));
                    item.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Warning, Value = "PID obtaining isn't supported for the remote execution." });
                    items.Add(item);
                }
            #endregion *** Remote collection without pid***
            }

            return items;
        }
        #endregion *** Collect item ***
    }
}
