// Stand-in for the Windows PowerShell engine (System.Management.Automation) on Mono: runspaces, the
// initial session state and the session state proxy that CmdletProber uses.
using System.Collections.Generic;
using System.Linq;

namespace System.Management.Automation.Runspaces
{
    public enum PSThreadOptions
    {
        Default,
        UseCurrentThread
    }

    /// <summary>
    /// The commands a runspace starts with. The stand-in runs everything on the calling thread and has
    /// no format files.
    /// </summary>
    public sealed class InitialSessionState
    {
        private InitialSessionState()
        {
        }

        public PSThreadOptions ThreadOptions { get; set; }

        public bool ThrowOnRunspaceOpenError { get; set; }

        public List<string> Formats { get; } = new List<string>();

        public List<SessionStateCommandEntry> Commands { get; } = new List<SessionStateCommandEntry>();

        /// <summary>
        /// Every command of Commands.cs, public, from its snap-in.
        /// </summary>
        public static InitialSessionState CreateDefault()
        {
            var iss = new InitialSessionState();
            iss.Commands.AddRange(BuiltinCommands.All.Select(c => new SessionStateCommandEntry(c)));
            return iss;
        }
    }

    public sealed class SessionStateCommandEntry
    {
        internal SessionStateCommandEntry(BuiltinCommand command)
        {
            Command = command;
        }

        internal BuiltinCommand Command { get; }

        public string Name => Command.Info.Name;

        public CommandTypes CommandType => Command.Info.CommandType;

        public SessionStateEntryVisibility Visibility { get; set; }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace(InitialSessionState initialSessionState)
        {
            return new Runspace(initialSessionState);
        }
    }

    /// <summary>
    /// The session: the command table taken from the InitialSessionState when it is opened.
    /// </summary>
    public sealed class Runspace : IDisposable
    {
        private readonly InitialSessionState _initialSessionState;
        private List<SessionStateCommandEntry> _commands;

        internal Runspace(InitialSessionState initialSessionState)
        {
            _initialSessionState = initialSessionState;
            SessionStateProxy = new SessionStateProxy(this);
        }

        public PSThreadOptions ThreadOptions { get; set; }

        public SessionStateProxy SessionStateProxy { get; }

        public void Open()
        {
            _commands = _initialSessionState.Commands.ToList();
        }

        public void Dispose()
        {
            _commands = null;
        }

        /// <summary>
        /// The public commands, for Get-Command.
        /// </summary>
        internal IEnumerable<BuiltinCommand> PublicCommands
        {
            get { return Commands.Where(e => e.Visibility == SessionStateEntryVisibility.Public).Select(e => e.Command); }
        }

        /// <summary>
        /// The command named "Verb-Noun" or "SnapIn\Verb-Noun", ignoring case. A missing one is null,
        /// or raises CommandNotFoundException when throwIfMissing.
        /// </summary>
        internal BuiltinCommand Find(string name, bool includePrivate, bool throwIfMissing = true)
        {
            var parts = name.Split('\\');
            var found = parts.Length <= 2 ? Commands.FirstOrDefault(e =>
                (includePrivate || e.Visibility == SessionStateEntryVisibility.Public) &&
                string.Equals(e.Name, parts.Last(), StringComparison.OrdinalIgnoreCase) &&
                (parts.Length == 1 || string.Equals(e.Command.Info.PSSnapIn.Name, parts[0], StringComparison.OrdinalIgnoreCase))) : null;
            if (found == null && throwIfMissing)
            {
                throw new CommandNotFoundException(name);
            }
            return found?.Command;
        }

        private List<SessionStateCommandEntry> Commands
        {
            get { return _commands ?? throw new InvalidOperationException("The runspace is not open."); }
        }
    }

    public sealed class SessionStateProxy
    {
        internal SessionStateProxy(Runspace runspace)
        {
            InvokeCommand = new CommandInvocationIntrinsics(runspace);
        }

        public CommandInvocationIntrinsics InvokeCommand { get; }
    }
}
