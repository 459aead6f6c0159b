namespace Check.R.Crawlers.SystemInfoLib.Registry
{
    /// <summary>
    /// A product read from an Uninstall key: IdentifyingNumber is the key name, the rest its
    /// values (Caption = DisplayName or the msi ProductName, Vendor = Publisher).
    /// </summary>
    public class RegistryProduct : IProduct
    {
        public string Caption { get; set; }
        public string IdentifyingNumber { get; set; }
        public string ReleaseType { get; set; }
        public string Version { get; set; }
        public string InstallLocation { get; set; }
        public string InstallDate { get; set; }
        public string Vendor { get; set; }
        public string User { get; set; }
        public string UninstallString { get; set; }
        public string SystemComponent { get; set; }
        public string WindowsInstaller { get; set; }
        public string ParentKeyName { get; set; }
    }
}
