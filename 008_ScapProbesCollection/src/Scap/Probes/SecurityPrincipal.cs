namespace Scap.Probes
{
    /// <summary>
    /// An account or group: its SID string, its (formatted) name and whether it is a user.
    /// </summary>
    public class SecurityPrincipal
    {
        public string Sid { get; set; }

        public string Name { get; set; }

        public bool IsUser { get; set; }
    }
}
