using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NLog;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;

namespace Scap.Bridge.Oval.Probe
{
    /// <summary>
    /// A probe: collects the items of one OVAL object type, keyed by (Namespace, Name). Probes keep
    /// per-call state in fields, so one instance never runs two collections at once.
    /// </summary>
    public abstract class ProberBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly object _sync = new object();

        /// <summary>
        /// Local name of the OVAL object, e.g. "file_object".
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Local name of the item the probe gives, e.g. "file_item".
        /// </summary>
        public abstract string ItemName { get; }

        /// <summary>
        /// Definitions namespace of the object.
        /// </summary>
        public abstract string Namespace { get; }

        /// <summary>
        /// System-characteristics namespace of the items: by default the one of the same family as
        /// <see cref="Namespace"/>.
        /// </summary>
        public virtual XNamespace ItemNamespace
        {
            get { return Ns.ToSc(Namespace); }
        }

        public abstract IEnumerable<OsFamily> SupportedFamilies { get; }

        public virtual IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new[] { TunnelType.Default }; }
        }

        /// <summary>
        /// Whether the probe can collect from a remote target.
        /// </summary>
        public virtual bool IsRemotingSupported
        {
            get { return false; }
        }

        /// <summary>
        /// The session of the running or last collection.
        /// </summary>
        public Guid SessionId { get; private set; }

        /// <summary>
        /// Collects the items of one object; target null is the local machine. An exception of the
        /// probe becomes one item with status error and its message; cancellation is passed on.
        /// </summary>
        public List<ItemType> Collect(ScapTarget target, ResolvedObject obj, Guid sessionId, CancellationToken ct)
        {
            lock (_sync)
            {
                SessionId = sessionId;
                try
                {
                    ct.ThrowIfCancellationRequested();
                    if (target != null && !IsRemotingSupported)
                        throw new NotSupportedException(string.Format("Probe \"{0}\" does not collect from remote targets.", Name));

                    // A remote collection goes through the first tunnel the probe offers.
                    var tunnel = target == null ? (TunnelType?)null : SupportedTunnels.FirstOrDefault();
                    return CollectItems(target, obj, tunnel, ct) ?? new List<ItemType>();
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "\"{0}\": probe {1} failed.", obj == null ? null : obj.Id, Name);
                    return Assistant.GenSpecificResult(ItemName, ItemNamespace, StatusEnumeration.Error, MessageLevelEnumeration.Error,
                        ex.Message);
                }
            }
        }

        /// <summary>
        /// Drops the data the probe cached, between two sessions.
        /// </summary>
        public void ClearCache()
        {
            lock (_sync)
            {
                ClearCachedData();
            }
        }

        /// <summary>
        /// Releases what the session left behind (temporary files, ...), at its end.
        /// </summary>
        public virtual void CloseSession()
        {
        }

        protected abstract List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel,
            CancellationToken ct);

        protected virtual void ClearCachedData()
        {
        }
    }
}
