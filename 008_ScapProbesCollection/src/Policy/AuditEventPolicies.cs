/*
 * Names the audit event policy categories a lookup can target.
 */
namespace Scap.Probes.Collection.Policy
{
    public enum AuditEventPolicies
    {
        system, logon, object_access, privilege_use,
        detailed_tracking, policy_change, account_management,
        directory_service_access, account_logon
    }
}
