namespace RedCheck.Security.Legacy
{
    /// <summary>
    /// Roles a caller may be demanded to hold; CustomPrincipalPermission maps each to a group.
    /// </summary>
    public enum RedCheckRoles
    {
        /// <summary>Callers of the agent's service: the group Administrators.</summary>
        Agent
    }

    /// <summary>
    /// Where the group of a role is looked for: the machine's own groups (BUILTIN, the machine name,
    /// or an unqualified name) or a domain's.
    /// </summary>
    public enum UserGroupCheckedSourceType
    {
        Local,
        Domain
    }
}
