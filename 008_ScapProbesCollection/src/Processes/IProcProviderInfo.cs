using System.Collections.Generic;

namespace Scap.Probes.Collection.Processes
{
    /// <summary>
    /// This interface declares methods what needs to be realized by every OS in specific way
    /// </summary>
    public interface IProcProviderInfo
    {
        /// <summary>
        /// Maps each process ID to its command line.
        /// </summary>
        Dictionary<int, string> GetAllProcessCommandLines();

        /// <summary>
        /// Reads the details of one process by its PID.
        /// </summary>
        IProcessInfo GetProcessInfo(int pid);
    }
}
