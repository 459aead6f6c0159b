namespace Scap.Bridge.Tunnels
{
    /// <summary>
    /// The channel a probe uses to reach a remote target.
    /// </summary>
    public enum TunnelType
    {
        /// <summary>No channel: the data is at hand (local, or already resolved).</summary>
        None,
        /// <summary>The probe's usual channel.</summary>
        Default,
        /// <summary>A channel shared by several probes.</summary>
        Common,
        /// <summary>A separate application domain.</summary>
        AppDomain,
        /// <summary>A process started on the target.</summary>
        CreateProcess,
        /// <summary>The fixation remoting channel.</summary>
        FixRemoting,
        /// <summary>A local PowerShell runspace.</summary>
        LocalPowerShell,
        /// <summary>A plain network connection (SQL, SSH, ...).</summary>
        NETWORK,
        /// <summary>The Windows network management API (netapi32).</summary>
        RemoteNetApi,
        /// <summary>Remote procedure calls (remote registry, LSA).</summary>
        Rpc,
        /// <summary>An agent installed on the target.</summary>
        ScapAgentTunnel,
        /// <summary>WBEM (WMI over DCOM).</summary>
        WBEM,
        /// <summary>Windows Remote Management.</summary>
        WinRm,
        /// <summary>WMI providers such as StdRegProv.</summary>
        WmiTunnel
    }
}
