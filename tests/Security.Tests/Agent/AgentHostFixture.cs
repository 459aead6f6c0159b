using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml.Linq;
using Check.R.Agent;

namespace Security.Tests.Agent
{
    /// <summary>
    /// The service contract as the console sees it; the agent's own IAgentSvc is internal. Contract
    /// name and namespace match, so the actions on the wire are the same.
    /// </summary>
    [ServiceContract]
    public interface IAgentSvc
    {
        [OperationContract]
        byte[] Ping();

        [OperationContract]
        XElement GetAgentInformation();

        [OperationContract]
        XElement GetDataElements(string rqst);

        [OperationContract]
        byte[] GetDataElementsCompressed(byte[] rqst);

        [OperationContract]
        void UploadFileEx(string folder, string fileName, byte[] file);

        [OperationContract]
        void CancelFrom(int jobId);

        [OperationContract]
        byte[] DownloadFile(string folder, string fileName);

        [OperationContract]
        byte[] DownloadFileCompressed(string folder, string fileName);
    }

    /// <summary>
    /// Starts the agent as the service does (WindowsSvc.SvcStart) in an AppDomain of its own, whose
    /// configuration file is the agent's Check.R.Agent.exe.config with agentPort set to a free port
    /// and threadTimeout as given. Mono's ConfigurationManager.AppSettings is read-only and
    /// RefreshSection reloads nothing, so a domain with its own file is how a test picks them.
    /// </summary>
    public class AgentHostFixture : IDisposable
    {
        private readonly AppDomain _domain;
        private readonly AgentRunner _runner;
        private readonly string _configPath = Path.Combine(Path.GetTempPath(), "agent-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly NetTcpBinding _binding;
        private readonly EndpointAddress _address;

        public AgentHostFixture() : this(1)
        {
        }

        /// <summary>
        /// threadTimeout is in hours, as the setting; 0 times every job with an ID out at once.
        /// </summary>
        internal AgentHostFixture(int threadTimeout)
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            var port = FreePort();
            var config = XDocument.Load(Path.Combine(baseDir, "Check.R.Agent.exe.config"));
            var settings = config.Root.Element("appSettings").Elements("add").ToDictionary(a => (string)a.Attribute("key"));
            settings["agentPort"].SetAttributeValue("value", port);
            settings["threadTimeout"].SetAttributeValue("value", threadTimeout);
            config.Save(_configPath);

            _domain = AppDomain.CreateDomain("agent-" + port, null,
                new AppDomainSetup { ApplicationBase = baseDir, ConfigurationFile = _configPath });
            _runner = (AgentRunner)_domain.CreateInstanceAndUnwrap(typeof(AgentRunner).Assembly.FullName, typeof(AgentRunner).FullName);
            WorkDir = _runner.Start();
            AgentDir = _runner.AgentDir;

            _binding = new NetTcpBinding
            {
                MaxReceivedMessageSize = 1024 * 1024 * 1024,
                ReaderQuotas = { MaxStringContentLength = 1024 * 1024 * 1024, MaxArrayLength = 1024 * 1024 * 1024 }
            };
            _address = new EndpointAddress($"net.tcp://localhost:{port}/RcBuffered");
        }

        /// <summary>
        /// The agent's working folder, where uploads and downloads live.
        /// </summary>
        public string WorkDir { get; }

        /// <summary>
        /// The folder of Check.R.Agent.exe, against which ExecOvalStrip resolves relative paths.
        /// </summary>
        public string AgentDir { get; }

        /// <summary>
        /// Calls op on a channel of its own and closes it. Each call has its own factory: under Mono,
        /// closing a channel disposes its factory's inner channel factory.
        /// </summary>
        public T Call<T>(Func<IAgentSvc, T> op)
        {
            var factory = new ChannelFactory<IAgentSvc>(_binding, _address);
            try
            {
                var result = op(factory.CreateChannel());
                factory.Close();
                return result;
            }
            finally
            {
                factory.Abort();
            }
        }

        public void Call(Action<IAgentSvc> op)
        {
            Call(a => { op(a); return 0; });
        }

        public void Dispose()
        {
            _runner.Stop();
            AppDomain.Unload(_domain);
            File.Delete(_configPath);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// Runs in the agent's domain: creates WindowsSvc (internal) and calls SvcStart and SvcStop.
    /// </summary>
    public sealed class AgentRunner : MarshalByRefObject
    {
        private object _svc;

        public string AgentDir => Path.GetDirectoryName(typeof(AgentProcessor).Assembly.Location);

        /// <summary>
        /// Returns the working folder SvcStart set.
        /// </summary>
        public string Start()
        {
            _svc = Activator.CreateInstance(typeof(AgentProcessor).Assembly.GetType("Check.R.Agent.WindowsSvc", true), true);
            _svc.GetType().GetMethod("SvcStart").Invoke(_svc, null);
            return Environment.CurrentDirectory;
        }

        public void Stop()
        {
            _svc.GetType().GetMethod("SvcStop").Invoke(_svc, null);
        }
    }
}
