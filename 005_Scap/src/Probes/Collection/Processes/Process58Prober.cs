/*
 * Collects process items: pids come from the pid entity, each process's command line is read and
 * matched against the command_line entity, and GetProcessInfo supplies the remaining fields for
 * each match. An equals pid is used as given, while any other operation is tested against every
 * running process. A failure for one process is logged at debug level and that process is skipped.
 * Any other failure becomes a single error item. No data is cached, so ClearCachedData has nothing
 * to clear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Scap.Bridge;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Probes.Collection.Processes
{
	// ReSharper disable once InconsistentNaming
	// ReSharper disable once ClassNeverInstantiated.Global
	[Author(Authors.LanvaTia, CodeQuality = CodeQualityMetric.TotalControl)]
	class Process58Prober : WinProber
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		// ReSharper disable once MemberCanBePrivate.Global
		public override string Name
		{
			get { return "process58_object"; }
		}

		// ReSharper disable once MemberCanBePrivate.Global
		public override string ItemName
		{
			get { return "process_item"; }
		}

		protected override void ClearCachedData()
		{
		}

		protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
		                                               TunnelType? specificTunnel, CancellationToken ct)
		{		    
			try
			{
				var items = new List<ItemType>();
				var pidEnt = resolvedObj.Entities.Element("pid");
				var commandLineEnt = resolvedObj.Entities.Element("command_line");
		        var ids = new List<int>();

		        // For any operation other than equals, each running process's id is compared with
		        // the entity value using the integer comparer. With equals, the value is parsed
		        // directly, so a non-numeric value throws and ends in the error result below.
		        if (pidEnt.Operation != OperationEnumeration.Equals)
		        {
		            ids = Process.GetProcesses()
		                .Where(p =>
		                    ComparerProvider.Instance[DatatypeEnumeration.Int].Compare(
		                        pidEnt.Operation, p.Id.ToString(), pidEnt.Value))
		                .Select(p => p.Id).ToList();
		        }
		        else
		        {
		            // The id is not checked against running processes here. If no such process
		            // exists, GetProcessById throws inside the loop and the id is skipped with a
		            // debug log.
		            ids.Add(int.Parse(pidEnt.Value));
		        }

				foreach (var id in ids)
				{
				    try
				    {
				        string commandLine;
				        // The Process object is disposed as soon as the command line is read.
				        // GetProcessInfo then opens the process again, so a process that exits in
				        // between is skipped by the catch below.
				        using (var process = Process.GetProcessById(id))
				            commandLine = ProcessHelper.GetProcessCommandLine(process.Handle, id);

				        // Compare command line
				        if (ComparerProvider.Instance[DatatypeEnumeration.String].Compare(
				            commandLineEnt.Operation, commandLine,
				            commandLineEnt.Value))
				        {
				            var info = GetProcessInfo(id);

				            var item = new ItemType {Name = ItemName, Namespace = ItemNamespace};
				            // An empty command line is reported with status does not exist rather
				            // than as an empty value.
				            item.Entities.Add(commandLine != string.Empty ? new EntityItemType("command_line", commandLine) : new EntityItemType("command_line", commandLine, StatusEnumeration.DoesNotExist));
				            item.Entities.Add(new EntityItemType("pid", id.ToString(), DatatypeEnumeration.Int));
				            item.Entities.Add(new EntityItemType("ppid", info.PPID.ToString(), DatatypeEnumeration.Int));
				            item.Entities.Add(new EntityItemType("priority", info.Priority.ToString()));
				            // image_path and current_dir are added or marked missing together.
				            if (!string.IsNullOrEmpty(info.ImagePath))
				            {
				                item.Entities.Add(new EntityItemType("image_path", info.ImagePath));
                                item.Entities.Add(new EntityItemType("current_dir", info.CurrentDir));
				            }
                            else {
				                item.Entities.Add(new EntityItemType("image_path", string.Empty, StatusEnumeration.DoesNotExist));
				                item.Entities.Add(new EntityItemType("current_dir", string.Empty, StatusEnumeration.DoesNotExist));
                            }
                            // Creation time is written as DateTime ticks, in units of 100 ns, so
                            // one second after DateTime zero gives "10000000".
                            item.Entities.Add(new EntityItemType("creation_time", info.CreationTime.Ticks.ToString(), DatatypeEnumeration.Int));
                            // bool.ToString gives "True" or "False", and lower-casing turns these
                            // into "true" or "false".
                            item.Entities.Add(new EntityItemType("dep_enabled", info.DEPEnabled.ToString().ToLower(), DatatypeEnumeration.Boolean));
                            // An empty main window title is reported with status does not exist.
                            item.Entities.Add(info.PrimaryWindowText != string.Empty ? new EntityItemType("primary_window_text", info.PrimaryWindowText) : new EntityItemType("primary_window_text", info.PrimaryWindowText, StatusEnumeration.DoesNotExist));

				            item.Entities.Add(new EntityItemType("name", info.Name));

				            items.Add(item);
				        }
				    }
				    catch (Exception ex)
				    {
				        Logger.Debug(ex,
				            string.Format("Can't obtain process information for process with pid: \"{0}\".", id));
				    }
				}

				return items;
			}
			catch (Exception ex)
			{
				// Reached for failures outside the per-process loop, such as an unparsable equals
				// pid. It replaces any items gathered so far with one error item that carries the
				// exception message.
				Logger.Warn(ex, "General execution error of the Process58Prober.");

				return Assistant.GenSpecificResult(ItemName, ItemNamespace,
												   StatusEnumeration.Error, MessageLevelEnumeration.Error,
												   ex.Message);
			}
		}

        class ProcessInfo {
            public int PPID { get; set; }
            public int Priority { get; set; }
            public string ImagePath { get; set; }
            public string CurrentDir { get; set; }
            public DateTime CreationTime { get; set; }
            public bool DEPEnabled { get; set; }
            public string PrimaryWindowText { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// ImagePath and CurrentDir stay null when the image path comes back empty, and
        /// CollectItems turns that into does-not-exist entries. Exceptions from the helpers,
        /// including the WMI name lookup for a process that has gone, propagate to the caller's
        /// per-process catch.
        /// </summary>
        private ProcessInfo GetProcessInfo(int id) {
            using (var process = Process.GetProcessById(id)) {
                var info = new ProcessInfo();
                info.PPID = ProcessHelper.GetParentProcessID(process.Handle);
                info.Priority = process.BasePriority;

                var imagePath = ProcessHelper.GetProcessImagePath(process.Handle, id);
                if (imagePath != string.Empty) {
                    // ImagePath holds only the file name, and CurrentDir holds the process's
                    // current directory, read from its process parameters.
                    info.ImagePath = System.IO.Path.GetFileName(imagePath);
                    info.CurrentDir = ProcessHelper.GetProcessCurrentDir(process.Handle);
                }
                info.CreationTime = process.StartTime;
                info.DEPEnabled = ProcessHelper.GetDEP(process.Handle);
                info.PrimaryWindowText = process.MainWindowTitle;
                info.Name = ProcessHelper.GetProcessNameFromWmi(id);
                return info;
            }
        }
	}
}
