// Stand-in for the Windows PowerShell engine (System.Management.Automation) on Mono: the commands it
// knows, each doing real work on this machine. Any other command raises CommandNotFoundException.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management.Automation
{
    /// <summary>
    /// A command the stand-in knows: its CmdletInfo, the parameters it takes and what it does.
    /// </summary>
    internal sealed class BuiltinCommand
    {
        public BuiltinCommand(string name, PSSnapInInfo snapIn, string[] parameterNames, Func<CommandContext, IEnumerable<object>> run)
        {
            Info = new CmdletInfo(name, snapIn);
            ParameterNames = parameterNames;
            Run = run;
        }

        public CmdletInfo Info { get; }

        public string[] ParameterNames { get; }

        public Func<CommandContext, IEnumerable<object>> Run { get; }
    }

    /// <summary>
    /// What one command of a pipeline gets: its input, its parameters and the error stream.
    /// </summary>
    internal sealed class CommandContext
    {
        private readonly IDictionary<string, object> _parameters;
        private readonly Action<ErrorRecord> _writeError;

        public CommandContext(BuiltinCommand command, Runspace runspace, IList<PSObject> input, IDictionary<string, object> parameters, Action<ErrorRecord> writeError)
        {
            Command = command;
            Runspace = runspace;
            Input = input;
            _parameters = parameters;
            _writeError = writeError;
        }

        public BuiltinCommand Command { get; }

        public Runspace Runspace { get; }

        public IList<PSObject> Input { get; }

        /// <summary>
        /// The values of a parameter as strings (a list gives several); null when it is absent.
        /// </summary>
        public string[] Strings(string name)
        {
            if (!_parameters.TryGetValue(name, out var value) || value == null)
            {
                return null;
            }
            return value is IEnumerable list && !(value is string) ? list.Cast<object>().Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)).ToArray() : new[] { Convert.ToString(value, CultureInfo.InvariantCulture) };
        }

        public string[] Required(string name)
        {
            return Strings(name) ?? throw new ParameterBindingException("Cannot process command because of one or more missing mandatory parameters: " + name + ".");
        }

        public bool Switch(string name)
        {
            return _parameters.TryGetValue(name, out var value) && value is bool on && on;
        }

        /// <summary>
        /// A non-terminating error, with the id PowerShell gives it, e.g.
        /// "PathNotFound,Microsoft.PowerShell.Commands.GetItemCommand".
        /// </summary>
        public void WriteError(Exception exception, string errorId)
        {
            _writeError(new ErrorRecord(exception, errorId + ",Microsoft.PowerShell.Commands." + Command.Info.Name.Replace("-", "") + "Command"));
        }
    }

    /// <summary>
    /// The commands of the stand-in, from three snap-ins named as PowerShell's, at the version of this
    /// assembly. Each does its work on this machine.
    /// </summary>
    internal static class BuiltinCommands
    {
        private static readonly Version StandInVersion = typeof(BuiltinCommands).Assembly.GetName().Version;
        private static readonly PSSnapInInfo Core = new PSSnapInInfo("Microsoft.PowerShell.Core", StandInVersion);
        private static readonly PSSnapInInfo Management = new PSSnapInInfo("Microsoft.PowerShell.Management", StandInVersion);
        private static readonly PSSnapInInfo Utility = new PSSnapInInfo("Microsoft.PowerShell.Utility", StandInVersion);
        private static readonly PSSnapInInfo[] SnapIns = { Core, Management, Utility };

        public static readonly BuiltinCommand[] All =
        {
            new BuiltinCommand("Get-Command", Core, new[] { "Name" }, GetCommand),
            new BuiltinCommand("Import-Module", Core, new[] { "Name" }, ImportModule),
            new BuiltinCommand("Get-PSSnapin", Core, new[] { "Name", "Registered" }, GetPSSnapin),
            new BuiltinCommand("Select-Object", Utility, new[] { "Property", "ExpandProperty", "First" }, SelectObject),
            new BuiltinCommand("Get-Item", Management, new[] { "Path" }, GetItem),
            new BuiltinCommand("Get-ChildItem", Management, new[] { "Path", "Filter", "Recurse" }, GetChildItem),
            new BuiltinCommand("Get-Process", Management, new[] { "Name", "Id" }, GetProcess)
        };

        /// <summary>
        /// The public commands of the runspace, by name (wildcards allowed).
        /// </summary>
        private static IEnumerable<object> GetCommand(CommandContext ctx)
        {
            return Match(ctx, ctx.Runspace.PublicCommands.Select(c => c.Info), c => c.Name, ctx.Strings("Name"),
                name => new CommandNotFoundException(name), "CommandNotFoundException");
        }

        /// <summary>
        /// A loaded snap-in's name imports nothing, as a module already imported does. The stand-in has
        /// no module directories, so any other name is not found.
        /// </summary>
        private static IEnumerable<object> ImportModule(CommandContext ctx)
        {
            foreach (var name in ctx.Required("Name").Where(n => !SnapIns.Any(s => string.Equals(s.Name, n, StringComparison.OrdinalIgnoreCase))))
            {
                ctx.WriteError(new FileNotFoundException("The specified module '" + name + "' was not loaded because no valid module file was found in any module directory."), "Modules_ModuleNotFound");
            }
            return Enumerable.Empty<object>();
        }

        /// <summary>
        /// The loaded snap-ins, or with -Registered those installed on the machine: the subkeys of the
        /// registry key where PowerShell keeps them (the default snap-ins are not listed there).
        /// </summary>
        private static IEnumerable<object> GetPSSnapin(CommandContext ctx)
        {
            var snapIns = SnapIns.ToList();
            if (ctx.Switch("Registered"))
            {
                snapIns.Clear();
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell\1\PowerShellSnapIns"))
                {
                    foreach (var name in key?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var snapIn = key.OpenSubKey(name))
                        {
                            Version.TryParse(snapIn?.GetValue("Version") as string, out var version);
                            snapIns.Add(new PSSnapInInfo(name, version));
                        }
                    }
                }
            }
            return Match(ctx, snapIns, s => s.Name, ctx.Strings("Name"),
                name => new ArgumentException("No Windows PowerShell snap-ins matching the pattern '" + name + "' were found. Check the pattern and then try the command again."), "NoPSSnapInsFound");
        }

        /// <summary>
        /// -Property gives objects with only those properties (wildcards allowed; an unknown one is
        /// null); -ExpandProperty gives the property's value, or each element of a list; with neither the
        /// input passes unchanged. -First keeps that many input objects.
        /// </summary>
        private static IEnumerable<object> SelectObject(CommandContext ctx)
        {
            var input = ctx.Input.Where(o => o != null);
            var first = ctx.Strings("First");
            if (first != null)
            {
                input = input.Take(int.Parse(first[0], CultureInfo.InvariantCulture));
            }
            var properties = ctx.Strings("Property");
            var expand = ctx.Strings("ExpandProperty")?.Single();
            if (properties != null && expand != null)
            {
                throw new ParameterBindingException("The stand-in's Select-Object takes -Property or -ExpandProperty, not both.");
            }
            var result = new List<object>();
            foreach (var obj in input)
            {
                if (properties != null)
                {
                    result.Add(PSObject.Custom(properties.SelectMany(name => HasWildcard(name)
                        ? obj.Properties.Where(p => Wildcard(name).IsMatch(p.Name))
                        : new[] { obj.Properties[name] ?? new PSPropertyInfo(name, () => null) })));
                    continue;
                }
                if (expand == null)
                {
                    result.Add(obj);
                    continue;
                }
                var property = obj.Properties[expand];
                if (property == null)
                {
                    ctx.WriteError(new ArgumentException("Property \"" + expand + "\" cannot be found."), "ExpandPropertyNotFound");
                    continue;
                }
                var value = property.Value;
                if (value is IEnumerable items && !(value is string))
                {
                    result.AddRange(items.Cast<object>());
                }
                else if (value != null)
                {
                    result.Add(value);
                }
            }
            return result;
        }

        /// <summary>
        /// The files or folders at the paths (a wildcard in the last part is expanded).
        /// </summary>
        private static IEnumerable<object> GetItem(CommandContext ctx)
        {
            return ctx.Required("Path").SelectMany(path => Resolve(ctx, path)).ToList();
        }

        /// <summary>
        /// The content of the folders at the paths (the current folder by default), folders first; a
        /// file path gives the file.
        /// </summary>
        private static IEnumerable<object> GetChildItem(CommandContext ctx)
        {
            var option = ctx.Switch("Recurse") ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var filter = ctx.Strings("Filter")?.Single() ?? "*";
            return (ctx.Strings("Path") ?? new[] { "." }).SelectMany(path => Resolve(ctx, path))
                .SelectMany(item => item is DirectoryInfo dir
                    ? dir.EnumerateFileSystemInfos(filter, option).OrderBy(i => i is FileInfo).ThenBy(i => i.FullName, StringComparer.Ordinal)
                    : (IEnumerable<FileSystemInfo>)new[] { item })
                .ToList();
        }

        /// <summary>
        /// The running processes, all or by name (wildcards allowed) or by id.
        /// </summary>
        private static IEnumerable<object> GetProcess(CommandContext ctx)
        {
            var ids = ctx.Strings("Id");
            if (ids == null)
            {
                return Match(ctx, Process.GetProcesses().OrderBy(p => p.ProcessName).ThenBy(p => p.Id), p => p.ProcessName, ctx.Strings("Name"),
                    name => new RuntimeException("Cannot find a process with the name \"" + name + "\". Verify the process name and call the cmdlet again."), "NoProcessFoundForGivenName");
            }
            var result = new List<object>();
            foreach (var id in ids)
            {
                try
                {
                    result.Add(Process.GetProcessById(int.Parse(id, CultureInfo.InvariantCulture)));
                }
                catch (ArgumentException)
                {
                    ctx.WriteError(new RuntimeException("Cannot find a process with the process identifier " + id + "."), "NoProcessFoundForGivenId");
                }
            }
            return result;
        }

        private static List<FileSystemInfo> Resolve(CommandContext ctx, string path)
        {
            var leaf = Path.GetFileName(path);
            var found = new List<FileSystemInfo>();
            if (HasWildcard(leaf))
            {
                var dir = new DirectoryInfo(Path.GetFullPath(Path.GetDirectoryName(path) is string parent && parent.Length > 0 ? parent : "."));
                if (dir.Exists)
                {
                    found.AddRange(dir.EnumerateFileSystemInfos(leaf).OrderBy(i => i.Name, StringComparer.Ordinal));
                }
            }
            else if (File.Exists(path))
            {
                found.Add(new FileInfo(Path.GetFullPath(path)));
            }
            else if (Directory.Exists(path))
            {
                found.Add(new DirectoryInfo(Path.GetFullPath(path)));
            }
            if (found.Count == 0 && !HasWildcard(leaf))
            {
                ctx.WriteError(new ItemNotFoundException("Cannot find path '" + path + "' because it does not exist."), "PathNotFound");
            }
            return found;
        }

        /// <summary>
        /// The elements whose key matches one of the names (all when names is null). A name without a
        /// wildcard that matches nothing writes the error notFound gives.
        /// </summary>
        private static IEnumerable<object> Match<T>(CommandContext ctx, IEnumerable<T> all, Func<T, string> key, string[] names, Func<string, Exception> notFound, string errorId)
        {
            var list = all.Cast<object>().ToList();
            if (names == null)
            {
                return list;
            }
            var result = new List<object>();
            foreach (var name in names)
            {
                var found = list.Where(x => Wildcard(name).IsMatch(key((T)x))).ToList();
                if (found.Count == 0 && !HasWildcard(name))
                {
                    ctx.WriteError(notFound(name), errorId);
                }
                result.AddRange(found.Except(result));
            }
            return result;
        }

        private static bool HasWildcard(string pattern)
        {
            return pattern.IndexOfAny(new[] { '*', '?' }) >= 0;
        }

        private static Regex Wildcard(string pattern)
        {
            return new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }
    }
}
