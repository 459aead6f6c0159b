using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Description;
using Check.R.Agent.ServiceContract;
using Check.R.Agent.Shared;

namespace Check.R.Agent.Code
{
    /// <summary>
    /// Owns the WCF host for AgentSvc. Open must run before Endpoints or BaseAddresses return
    /// anything other than null.
    /// </summary>
    internal class AgentHost
    {
        private ServiceHost _svcHost;

        public ServiceEndpointCollection Endpoints => _svcHost?.Description?.Endpoints;

        public ReadOnlyCollection<System.Uri> BaseAddresses => _svcHost?.BaseAddresses;

        public void Open()
        {
            _svcHost = new ServiceHost(typeof(AgentSvc),
                Assistant.GetOwnNetTcpBaseLocalhost(Assistant.GetAgentPort()));

            var mb = _svcHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
            if (mb == null)
            {
                mb = new ServiceMetadataBehavior();
                _svcHost.Description.Behaviors.Add(mb);
            }

            var db = _svcHost.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (db == null)
            {
                db = new ServiceDebugBehavior();
                _svcHost.Description.Behaviors.Add(db);
            }

            mb.HttpGetEnabled = false;
            // Exception details are included in faults, so error text from operations reaches the
            // console.
            db.IncludeExceptionDetailInFaults = true;

            // This binding buffers whole messages of up to 1 GiB each way, and a receive timeout
            // of MaxValue keeps idle sessions open.
            var bindingBuffered = new NetTcpBinding
            {
                MaxBufferSize = 1024 * 1024 * 1024, // 1.0 Gb
                MaxReceivedMessageSize = 1024 * 1024 * 1024, // 1.0 Gb,
                MaxBufferPoolSize = 1024 * 512, // 512 Kb,
                ReaderQuotas =
                {
                    MaxStringContentLength = 1024 * 1024 * 1024, // 1.0 Gb,
                    MaxArrayLength = 1024 * 1024 * 1024 // 1.0 Gb,
                },
                ReceiveTimeout = System.TimeSpan.MaxValue
            };
            // The streamed binding allows messages of about 10 GB (10067108864 bytes), but keeps
            // small reader quotas: strings are capped at 8192 characters and arrays at 30000000
            // items.
            var bindingStreamed = new NetTcpBinding
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = 10067108864,
                ReaderQuotas =
                {
                    MaxDepth = 32,
                    MaxStringContentLength = 8192,
                    MaxArrayLength = 30000000,
                    MaxBytesPerRead = 4096,
                    MaxNameTableCharCount = 16384
                },
                ReceiveTimeout = System.TimeSpan.MaxValue
            };

            // Two endpoints for work with different Send/Receive operations.
            _svcHost.AddServiceEndpoint(typeof(IAgentSvc), bindingBuffered, "RcBuffered");
            // Both endpoints expose the same contract under the base address, named "RcBuffered"
            // and "RcStreamed".
            // Not under Mono: it opens one TCP listener per binding object, so a second binding on
            // the port fails Open with "Address already in use", and its streamed transfer fails on
            // the second call. There only RcBuffered is served.
            if (System.Type.GetType("Mono.Runtime") == null)
                _svcHost.AddServiceEndpoint(typeof(IAgentSvc), bindingStreamed, "RcStreamed");

            try
            {
                _svcHost.Open();
            }
            catch
            {
                // A host whose open failed is faulted, so it is aborted before the error is
                // rethrown.
                _svcHost.Abort();
                throw;
            }
        }

        public void Close()
        {
            try
            {
                _svcHost?.Close();
            }
            catch
            {
                // Close can throw when the channel is faulted. Abort then releases the host
                // anyway, and the original error still propagates.
                _svcHost?.Abort();
                throw;
            }
        }
    }
}
