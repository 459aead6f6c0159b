using System.Reflection;

namespace Scap.Bridge.Targets
{
    /// <summary>
    /// A remote machine to collect from. A local run passes no target (null) and counts as Windows.
    /// </summary>
    public abstract class ScapTarget
    {
        /// <summary>
        /// Host name or IP address of the target.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// The assembly that holds the remote implementations of the probes' interfaces
        /// (IFamilyInfo, IDirectoryInfo, ...); probes create them with the target as argument.
        /// </summary>
        public Assembly RemotingAssembly { get; set; }

        public abstract OsFamily OperatingSystemFamily { get; }

        public override string ToString()
        {
            return string.Format("Address: {0}, OperatingSystemFamily: {1}, RemotingAssembly: {2}", Address, OperatingSystemFamily,
                RemotingAssembly == null ? "none" : RemotingAssembly.GetName().Name);
        }
    }
}
