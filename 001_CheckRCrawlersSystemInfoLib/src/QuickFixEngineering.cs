/*
 * Exposes one installed update's Win32_QuickFixEngineering properties as strings, each looked up
 * on every access by a case-insensitive name match on the wrapped object.
 */
using System.Management;

namespace Check.R.Crawlers.SystemInfoLib
{
    /// <summary>
    /// Win32_QuickFixEngineering, in the shape GetData expects. Every property is given as text;
    /// InstallDate keeps WMI's DMTF form.
    /// </summary>
    internal class QuickFixEngineering : ROOT.CIMV2.Win32.WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_QuickFixEngineering";

        public QuickFixEngineering(ManagementObject obj)
            : base(obj)
        {
        }

        public string Caption => Get<string>("Caption");
        public string CsName => Get<string>("CSName");
        public string Description => Get<string>("Description");
        public string FixComments => Get<string>("FixComments");
        public string HotFixId => Get<string>("HotFixID");
        /// <summary>
        /// Read with Get&lt;string&gt; rather than GetDate, so no parsing happens here and empty or
        /// malformed text cannot throw; a null or absent value reads as null.
        /// </summary>
        public string InstallDate => Get<string>("InstallDate");
        public string InstalledBy => Get<string>("InstalledBy");
        public string InstalledOn => Get<string>("InstalledOn");
        public string Name => Get<string>("Name");
        public string ServicePackInEffect => Get<string>("ServicePackInEffect");
        public string Status => Get<string>("Status");
    }
}
