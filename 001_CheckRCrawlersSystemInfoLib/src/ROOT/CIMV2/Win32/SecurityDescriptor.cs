using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_SecurityDescriptor, an embedded object; Owner is its embedded Win32_Trustee.
    /// </summary>
    internal class SecurityDescriptor : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_SecurityDescriptor";

        public SecurityDescriptor(ManagementBaseObject obj)
            : base(obj)
        {
        }

        public ManagementBaseObject Owner => Get<ManagementBaseObject>("Owner");
    }
}
