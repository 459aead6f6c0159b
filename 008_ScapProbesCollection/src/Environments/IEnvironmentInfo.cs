using System.Collections;


namespace Scap.Probes.Collection.Environments
{
    /// <remarks>
    /// This interface is under high influence of Windows OS and could not be static under Windows due to the heavy use of cross-platform interop capability. The opposite situation could be under Linux.
    /// </remarks>
    public interface IEnvironmentInfo
    {        
        /// <summary>
        /// Returns every variable in a single call, as opposed to a lookup by name.
        /// </summary>
        IDictionary GetEnvironmentVariables();

        string GetEnvironmentVariable(string name);
    }
}
