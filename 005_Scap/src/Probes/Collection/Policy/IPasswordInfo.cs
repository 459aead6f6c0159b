/*
 * Exposes password policy values; the two boolean settings are nullable, so an implementation can
 * leave them unset when unknown.
 */
using System;

namespace Scap.Probes.Collection.Policy
{
    public interface IPasswordInfo
    {
        uint MaxPasswordAge { get; set; }
        uint MinPasswordAge { get; set; }
        uint MinPasswordLength { get; set; }
        uint PasswordHistoryLength { get; set; }
        Nullable<Boolean> PasswordComplexity { get; set; }
        Nullable<Boolean> ReversibleEncryption { get; set; }
    }
}
