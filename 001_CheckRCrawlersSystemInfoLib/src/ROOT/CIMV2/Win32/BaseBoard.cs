/*
 * Exposes the motherboard's Product and Manufacturer strings from one Win32_BaseBoard object, each
 * looked up anew per access, with null standing for a missing or null property.
 */
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_BaseBoard, with the properties SysInfoRetriever reads.
    /// </summary>
    internal class BaseBoard : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_BaseBoard";

        public BaseBoard(ManagementObject obj)
            : base(obj)
        {
        }

        public string Product => Get<string>("Product");
        public string Manufacturer => Get<string>("Manufacturer");
    }
}
