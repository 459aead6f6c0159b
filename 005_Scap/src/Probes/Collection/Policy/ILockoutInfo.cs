/*
 * Exposes account lockout and forced-logoff policy values as settable unsigned integers.
 */
namespace Scap.Probes.Collection.Policy
{
    public interface ILockoutInfo
    {
        uint ForceLogoff { get; set; }
        uint LockoutDuration { get; set; }
        uint LockoutObservationWindow { get; set; }
        uint LockoutThreshold { get; set; }
    }
}
