using Microsoft.Win32.SafeHandles;

namespace Scap.Probes.Win32
{
    /// <summary>
    /// An access token handle (LogonUser), closed with CloseHandle.
    /// </summary>
    internal sealed class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SafeTokenHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(handle);
        }
    }
}
