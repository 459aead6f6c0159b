/*
 * Audit states valued 0 to 3, plus EMPTY at 8.
 */
namespace Scap.Probes.Collection.Policy
{
    public enum AuditEventStatus
    {
        AUDIT_NONE = 0,
        AUDIT_SUCCESS,
        AUDIT_FAILURE,
        AUDIT_SUCCESS_FAILURE,
        EMPTY = 8
    }
}
