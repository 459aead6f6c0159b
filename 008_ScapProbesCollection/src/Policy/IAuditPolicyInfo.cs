/*
 * Looks up an audit status by policy name or by policy GUID.
 */
using System;

namespace Scap.Probes.Collection.Policy
{
    public interface IAuditPolicyInfo
    {
        AuditEventStatus this[string policyName] { get; }

        AuditEventStatus this[Guid policyGuid] { get; }
    }
}
