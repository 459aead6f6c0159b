using System;
using System.Collections.Generic;

namespace Scap.Bridge.Tunnels
{
    /// <summary>
    /// Names the tunnels a remote implementation (e.g. an IRegKey of the remoting assembly) works
    /// through, so a probe can pick the one for the requested tunnel.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TunnelAttribute : Attribute
    {
        public TunnelAttribute(params TunnelType[] tunnelTypes)
        {
            TunnelTypes = tunnelTypes;
        }

        public ICollection<TunnelType> TunnelTypes { get; }
    }
}
