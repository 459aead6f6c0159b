using System;
using System.Configuration;
using System.Net;
using Microsoft.Win32;
using NLog;

namespace Check.R.Agent.Shared
{
    /// <summary>
    /// The agent's own address and identity. The port comes from the "agentPort" application
    /// setting; the identity is kept in the agent's registry key.
    /// </summary>
    public static class Assistant
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly object SyncRoot = new object();
        private static Guid? _agentGuid;

        public const int DefaultAgentPort = 8733;
        public const string AgentKeyPath = @"SOFTWARE\LORMENEX-SOFT\RedCheckAgent";
        public const string AgentGuidValueName = "AgentGuid";

        /// <summary>
        /// The "agentPort" setting, read on every call; a missing or invalid value gives
        /// DefaultAgentPort.
        /// </summary>
        public static int GetAgentPort()
        {
            var setting = ConfigurationManager.AppSettings["agentPort"];
            if (int.TryParse(setting, out var port) && port > 0 && port <= IPEndPoint.MaxPort)
                return port;

            if (setting != null)
                Logger.Warn("Invalid agentPort setting \"{0}\"; using {1}.", setting, DefaultAgentPort);
            return DefaultAgentPort;
        }

        /// <summary>
        /// net.tcp://localhost:port/, the base address of the RcBuffered and RcStreamed endpoints.
        /// </summary>
        public static Uri GetOwnNetTcpBaseLocalhost(int port)
        {
            return new UriBuilder(Uri.UriSchemeNetTcp, "localhost", port, "/").Uri;
        }

        /// <summary>
        /// The value AgentGuid under HKLM\SOFTWARE\LORMENEX-SOFT\RedCheckAgent, written there on
        /// first use. If it cannot be written, the new guid is logged and kept for this process
        /// only.
        /// </summary>
        public static Guid GetOrCreateAgentGuid()
        {
            lock (SyncRoot)
            {
                if (_agentGuid != null)
                    return _agentGuid.Value;

                using (var key = Registry.LocalMachine.OpenSubKey(AgentKeyPath))
                {
                    if (Guid.TryParse(key?.GetValue(AgentGuidValueName) as string, out var stored))
                        return (_agentGuid = stored).Value;
                }

                var created = Guid.NewGuid();
                try
                {
                    using (var key = Registry.LocalMachine.CreateSubKey(AgentKeyPath))
                        key.SetValue(AgentGuidValueName, created.ToString("D"), RegistryValueKind.String);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Unable to store the agent guid {0}; it lasts until the agent stops.", created);
                }

                return (_agentGuid = created).Value;
            }
        }
    }
}
