namespace Scap.Bridge.Targets
{
    /// <summary>
    /// Operating system family of a target; probes name the families they can collect on.
    /// </summary>
    public enum OsFamily
    {
        Windows,
        Unix,
        Linux,
        MacOs,
        /// <summary>Cisco IOS devices.</summary>
        Cisco,
        /// <summary>VMware vSphere hosts (ESXi, vCenter).</summary>
        Vmware
    }
}
