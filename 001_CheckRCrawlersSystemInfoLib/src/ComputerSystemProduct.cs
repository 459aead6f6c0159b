/*
 * Wraps one Win32_ComputerSystemProduct object and exposes its UUID as text; a missing or null
 * UUID reads as null through the shared WmiWrapper lookup.
 */
using System.Management;

namespace Check.R.Crawlers.SystemInfoLib
{
    /// <summary>
    /// Win32_ComputerSystemProduct, in the shape GetData expects.
    /// </summary>
    internal class ComputerSystemProduct : ROOT.CIMV2.Win32.WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_ComputerSystemProduct";

        public ComputerSystemProduct(ManagementObject obj)
            : base(obj)
        {
        }

        public string Uuid => Get<string>("UUID");
    }
}
