using System.Management;

namespace Check.R.Crawlers.SystemInfoLib
{
    /// <summary>
    /// Win32_ServerFeature, in the shape GetData expects. The uint32 ID and ParentID are given as
    /// text for the report's attributes.
    /// </summary>
    internal class ServerFeature : ROOT.CIMV2.Win32.WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_ServerFeature";

        public ServerFeature(ManagementObject obj)
            : base(obj)
        {
        }

        public string Id => Get<string>("ID");
        public string Name => Get<string>("Name");
        public string ParentId => Get<string>("ParentID");
    }
}
