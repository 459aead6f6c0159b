/*
 * Collects process_item entries selected by command line, either locally or on a remote target.
 * CollectItems chooses an IProcProviderInfo: the type found in the target's remoting assembly for
 * a remote target, or LocalProcProviderInfo backed by ProcessHelper for a local run. It first gets
 * a pid-to-command-line map for all processes, filters that map with the command_line entity, and
 * only then fetches per-process details for the matches. Failures for a single process are logged
 * at debug level and that process is skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Scap.Bridge;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Extensions;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Processes
{
    /// <summary>
    /// Process prober.
    /// Collects processes requested by OVAL definition
    /// </summary>
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once ClassNeverInstantiated.Global
    [Author(Authors.LanvaTia, CodeQuality = CodeQualityMetric.TotalControl)]
    internal class ProcessProber : WinProber
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private class LocalProcProviderInfo : IProcProviderInfo {
            // ReSharper disable once ClassNeverInstantiated.Local
            private class ProcessInfo : IProcessInfo {
                public int PID { get; set; }
                public int PPID { get; set; }
                public int Priority { get; set; }
                public string ImagePath { get; set; }
                public string CurrentDir { get; set; }
                public string Name { get; set; }
            }

            /// <summary>
            /// Name comes from WMI and throws when no row matches, for example after the process
            /// has exited. ImagePath and CurrentDir stay null when the image path is empty.
            /// </summary>
            public IProcessInfo GetProcessInfo(int id) {
                using (var process = System.Diagnostics.Process.GetProcessById(id)) {
                    var info = new ProcessInfo {PID = process.Id, PPID = ProcessHelper.GetParentProcessID(process.Handle), Priority = process.BasePriority, Name = ProcessHelper.GetProcessNameFromWmi(id)};
                    var imagePath = ProcessHelper.GetProcessImagePath(process.Handle, id);
                    if (imagePath != string.Empty) {
                        // Only the file name is kept, e.g. a path ending in \system32\svchost.exe
                        // becomes svchost.exe.
                        info.ImagePath = System.IO.Path.GetFileName(imagePath);
                        info.CurrentDir = ProcessHelper.GetProcessCurrentDir(process.Handle);
                    }

                    return info;
                }
            }

            /// <summary>
            /// Builds a map from pid to command line for every running process. A process whose
            /// read throws is left out of the map rather than added with an empty value.
            /// </summary>
            public Dictionary<int, string> GetAllProcessCommandLines() {
                var commandLines = new Dictionary<int, string>();
                var processList = System.Diagnostics.Process.GetProcesses();

                foreach (var process in processList) {
                    try {
                        commandLines.Add(process.Id, ProcessHelper.GetProcessCommandLine(process.Handle, process.Id));
                    } catch (Exception ex) {
                        Logger.Debug(ex, string.Format("Can't obtain process command line for process with pid: \"{0}\".", process.Id));
                    } finally {
                        // Dispose runs in finally, so each Process is released whether or not its
                        // read succeeded.
                        process.Dispose();
                    }
                }

                return commandLines;
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public override string Name
        {
            get { return "process_object"; }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public override string ItemName
        {
            get { return "process_item"; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new List<TunnelType> { TunnelType.LocalPowerShell }; }
        }

        protected override void ClearCachedData()
        {
        }

        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
                                                       TunnelType? specificTunnel, CancellationToken ct)
        {
            IProcProviderInfo provider;
            // The remote type is built with the target as its only constructor argument, so it
            // needs such a constructor.
            if (scapTarget != null)
            {
                var providerType = scapTarget.RemotingAssembly.GetFirstTypeByInterface(typeof(IProcProviderInfo));
                provider = (IProcProviderInfo)Activator.CreateInstance(providerType,
                    scapTarget);
            }
            else
            {
                provider = new LocalProcProviderInfo();
            }

            var items = new List<ItemType>();
            var commandLineEnt = resolvedObj.Entities.Element("command_line");
            // There is no try here, so a failure while creating the provider or listing processes
            // propagates out of CollectItems. Only the command_line entity selects processes; no
            // pid entity is read.
            var commandLines = provider.GetAllProcessCommandLines();

            foreach (var pidToCommandLineEntry in commandLines)
            {
                // Filtering uses the map alone, so details are fetched only for processes that
                // already match.
                if (ComparerProvider.Instance[DatatypeEnumeration.String].Compare(
                    commandLineEnt.Operation, pidToCommandLineEntry.Value,
                    commandLineEnt.Value))
                {
                    try
                    {
                        var info = provider.GetProcessInfo(pidToCommandLineEntry.Key);

                        var item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
                        // An empty or null command line is reported with status not collected,
                        // whereas Process58Prober uses does not exist.
                        item.Entities.Add(!string.IsNullOrEmpty(pidToCommandLineEntry.Value) ? new EntityItemType("command_line", pidToCommandLineEntry.Value) : new EntityItemType("command_line", StatusEnumeration.NotCollected));
                        item.Entities.Add(new EntityItemType("pid", info.PID.ToString(), DatatypeEnumeration.Int));
                        item.Entities.Add(new EntityItemType("ppid", info.PPID.ToString(), DatatypeEnumeration.Int));
                        item.Entities.Add(new EntityItemType("priority", info.Priority.ToString()));
                        if (!string.IsNullOrEmpty(info.ImagePath))
                        {
                            item.Entities.Add(new EntityItemType("image_path", info.ImagePath));
                            item.Entities.Add(new EntityItemType("current_dir", info.CurrentDir));
                        }
                        else {
                            // An empty image path marks both image_path and current_dir as not
                            // collected, so the two are always reported together.
                            item.Entities.Add(new EntityItemType("image_path", string.Empty, StatusEnumeration.NotCollected));
                            item.Entities.Add(new EntityItemType("current_dir", string.Empty, StatusEnumeration.NotCollected));
                        }
                        item.Entities.Add(new EntityItemType("name", info.Name));

                        items.Add(item);
                    }
                    catch (Exception ex)
                    {
                        // The entry is a KeyValuePair, so the message shows it as "[pid, command
                        // line]".
                        Logger.Debug(ex,
                            string.Format("Can't obtain process information for process with command line: \"{0}\".", pidToCommandLineEntry));
                    }
                }
            }

            return items;
        }
    }
}
