// A plain stand-in for the Windows PowerShell engine (System.Management.Automation), for CmdletProber.
// Windows PowerShell is a host program that can't be had under Mono, and PowerShellStandard.Library on
// NuGet holds reference assemblies only, which can't run. This assembly holds just the members
// CmdletProber and its helper files call: runspace, InitialSessionState,
// SessionStateProxy.InvokeCommand.GetCommand, PowerShell.AddCommand/AddParameter/Invoke/Commands.Clear,
// PSObject, CommandInfo/CmdletInfo and error records. It runs no script. It knows the commands in
// Commands.cs, each doing real work on this machine; any other command raises CommandNotFoundException,
// as PowerShell does.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;

namespace System.Management.Automation
{
    /// <summary>
    /// One pipeline of commands run in a runspace. As in PowerShell, Invoke does not clear the commands
    /// nor the error stream, so a second Invoke runs the whole pipeline again.
    /// </summary>
    public sealed class PowerShell : IDisposable
    {
        private readonly List<KeyValuePair<string, Dictionary<string, object>>> _commands = new List<KeyValuePair<string, Dictionary<string, object>>>();

        private PowerShell()
        {
        }

        public Runspace Runspace { get; set; }

        public PSDataStreams Streams { get; } = new PSDataStreams();

        public PSCommand Commands => new PSCommand(_commands);

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public PowerShell AddCommand(string command)
        {
            _commands.Add(new KeyValuePair<string, Dictionary<string, object>>(command, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)));
            return this;
        }

        /// <summary>
        /// A switch parameter.
        /// </summary>
        public PowerShell AddParameter(string parameterName)
        {
            return AddParameter(parameterName, true);
        }

        public PowerShell AddParameter(string parameterName, object value)
        {
            if (_commands.Count == 0)
            {
                throw new InvalidOperationException("A command is required to add a parameter.");
            }
            _commands[_commands.Count - 1].Value[parameterName] = value;
            return this;
        }

        /// <summary>
        /// Runs the pipeline: each command gets the output of the one before. Non-terminating errors go
        /// to Streams.Error; a terminating one (unknown command, unknown parameter) is thrown.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            if (Runspace == null)
            {
                throw new InvalidOperationException("The PowerShell object has no runspace.");
            }
            // The whole pipeline is bound before any command runs.
            var pipeline = _commands.Select(c => new { Command = Runspace.Find(c.Key, false), Parameters = c.Value }).ToList();
            var unknown = pipeline.SelectMany(s => s.Parameters.Keys.Where(p => !s.Command.ParameterNames.Contains(p, StringComparer.OrdinalIgnoreCase))).FirstOrDefault();
            if (unknown != null)
            {
                throw new ParameterBindingException("A parameter cannot be found that matches parameter name '" + unknown + "'.");
            }
            IList<PSObject> objects = new List<PSObject>();
            foreach (var step in pipeline)
            {
                var context = new CommandContext(step.Command, Runspace, objects, step.Parameters, Streams.Error.Add);
                objects = step.Command.Run(context).Select(PSObject.AsPSObject).ToList();
            }
            return new Collection<PSObject>(objects);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The commands of a PowerShell object's pipeline.
    /// </summary>
    public sealed class PSCommand
    {
        private readonly IList _commands;

        internal PSCommand(IList commands)
        {
            _commands = commands;
        }

        public void Clear()
        {
            _commands.Clear();
        }
    }

    public sealed class PSDataStreams
    {
        public Collection<ErrorRecord> Error { get; } = new Collection<ErrorRecord>();
    }

    /// <summary>
    /// An object in the pipeline: a .NET object whose public properties are adapted, or a custom
    /// object that Select-Object built.
    /// </summary>
    public sealed class PSObject
    {
        private PSObject(object baseObject, IEnumerable<PSPropertyInfo> properties)
        {
            BaseObject = baseObject;
            Properties = new PSMemberInfoCollection<PSPropertyInfo>(properties);
        }

        public object BaseObject { get; }

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get; }

        public static PSObject AsPSObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            return obj as PSObject ?? new PSObject(obj, obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => new PSPropertyInfo(p.Name, () => p.GetValue(obj))));
        }

        internal static PSObject Custom(IEnumerable<PSPropertyInfo> properties)
        {
            return new PSObject(null, properties);
        }

        public override string ToString()
        {
            return BaseObject != null ? BaseObject.ToString()
                : "@{" + string.Join("; ", Properties.Select(p => p.Name + "=" + p.Value)) + "}";
        }
    }

    /// <summary>
    /// A property; the value is read when asked for, so a failing getter throws there.
    /// </summary>
    public class PSPropertyInfo
    {
        private readonly Func<object> _getter;

        internal PSPropertyInfo(string name, Func<object> getter)
        {
            Name = name;
            _getter = getter;
        }

        public string Name { get; }

        public object Value
        {
            get
            {
                try
                {
                    return _getter();
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    throw new GetValueInvocationException("Exception getting \"" + Name + "\": \"" + e.InnerException.Message + "\"", e.InnerException);
                }
            }
        }
    }

    /// <summary>
    /// The members of a PSObject; the indexer finds one by name, ignoring case, or gives null.
    /// </summary>
    public sealed class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSPropertyInfo
    {
        private readonly List<T> _members;

        internal PSMemberInfoCollection(IEnumerable<T> members)
        {
            _members = members.ToList();
        }

        public T this[string name] => _members.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<T> GetEnumerator() => _members.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [Flags]
    public enum CommandTypes
    {
        Alias = 1,
        Function = 2,
        Cmdlet = 8
    }

    public enum SessionStateEntryVisibility
    {
        Public,
        Private
    }

    public class CommandInfo
    {
        internal CommandInfo(string name, CommandTypes commandType)
        {
            Name = name;
            CommandType = commandType;
        }

        public string Name { get; }

        public CommandTypes CommandType { get; }

        /// <summary>
        /// The stand-in's commands come from snap-ins, so this is null.
        /// </summary>
        public PSModuleInfo Module { get; }

        public override string ToString() => Name;
    }

    public class CmdletInfo : CommandInfo
    {
        internal CmdletInfo(string name, PSSnapInInfo snapIn) : base(name, CommandTypes.Cmdlet)
        {
            PSSnapIn = snapIn;
        }

        public PSSnapInInfo PSSnapIn { get; }
    }

    public class PSModuleInfo
    {
        public string Name { get; }

        public Guid Guid { get; }

        public Version Version { get; }
    }

    public class PSSnapInInfo
    {
        internal PSSnapInInfo(string name, Version version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }

        public Version Version { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// Finds commands for the host: GetCommand sees private commands too, as in PowerShell.
    /// </summary>
    public sealed class CommandInvocationIntrinsics
    {
        private readonly Runspace _runspace;

        internal CommandInvocationIntrinsics(Runspace runspace)
        {
            _runspace = runspace;
        }

        /// <summary>
        /// The command of that name ("Verb-Noun" or "SnapIn\Verb-Noun") and type, or null.
        /// </summary>
        public CommandInfo GetCommand(string commandName, CommandTypes type)
        {
            var command = _runspace.Find(commandName, true, false);
            return command != null && (type & command.Info.CommandType) != 0 ? command.Info : null;
        }
    }

    public class ErrorRecord
    {
        public ErrorRecord(Exception exception, string fullyQualifiedErrorId)
        {
            Exception = exception;
            FullyQualifiedErrorId = fullyQualifiedErrorId;
        }

        public Exception Exception { get; }

        public string FullyQualifiedErrorId { get; }

        public override string ToString() => Exception.Message;
    }

    public class RuntimeException : SystemException
    {
        public RuntimeException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string commandName)
            : base("The term '" + commandName + "' is not recognized as the name of a cmdlet, function, script file, or operable program. " +
                   "Check the spelling of the name, or if a path was included, verify that the path is correct and try again.")
        {
            CommandName = commandName;
        }

        public string CommandName { get; }
    }

    public class ParameterBindingException : RuntimeException
    {
        public ParameterBindingException(string message) : base(message)
        {
        }
    }

    public class ItemNotFoundException : RuntimeException
    {
        public ItemNotFoundException(string message) : base(message)
        {
        }
    }

    public class GetValueInvocationException : RuntimeException
    {
        public GetValueInvocationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
