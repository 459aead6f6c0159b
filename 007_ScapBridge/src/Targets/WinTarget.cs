namespace Scap.Bridge.Targets
{
    /// <summary>
    /// A Windows machine reached over WMI/RPC with the given account (none: the current user).
    /// </summary>
    public class WinTarget : ScapTarget
    {
        public override OsFamily OperatingSystemFamily
        {
            get { return OsFamily.Windows; }
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        public override string ToString()
        {
            return base.ToString() + ", UserName: " + UserName;
        }
    }
}
