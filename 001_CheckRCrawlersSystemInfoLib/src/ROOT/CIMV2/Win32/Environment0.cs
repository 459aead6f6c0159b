/*
 * Exposes one environment variable's name, value, description and owning user name from a
 * Win32_Environment object; any of them reads as null when WMI reports none.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_Environment, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class Environment0 : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_Environment";

        public Environment0(ManagementObject obj)
            : base(obj)
        {
        }

        public string Description => Get<string>("Description");
        public string Name => Get<string>("Name");
        public string VariableValue => Get<string>("VariableValue");
        public string UserName => Get<string>("UserName");
    }
}
