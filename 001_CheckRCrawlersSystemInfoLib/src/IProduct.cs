namespace Check.R.Crawlers.SystemInfoLib
{
    /// <summary>
    /// An installed product as the report shows it, whatever it was read from.
    /// </summary>
    public interface IProduct
    {
        string Caption { get; }
        string IdentifyingNumber { get; }
        string ReleaseType { get; }
        string Version { get; }
        string InstallLocation { get; }
        string InstallDate { get; }
        string Vendor { get; }
        /// <summary>
        /// The account name for a per-user product, otherwise null.
        /// </summary>
        string User { get; }
    }
}
