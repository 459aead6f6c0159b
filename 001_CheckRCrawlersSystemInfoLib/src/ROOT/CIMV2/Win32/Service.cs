using System;
using System.Linq;
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Win32_Service, with the properties SysInfoRetriever reads and GetSecurityDescriptor.
    /// </summary>
    internal class Service : WmiWrapper
    {
        private static readonly string CreatedClassName = "Win32_Service";
        private readonly ManagementObject _obj;

        public Service(ManagementObject obj)
            : base(obj)
        {
            _obj = obj;
        }

        public string Name => Get<string>("Name");
        public string DisplayName => Get<string>("DisplayName");
        public string Description => Get<string>("Description");
        public string PathName => Get<string>("PathName");
        public string StartMode => Get<string>("StartMode");
        public string ServiceType => Get<string>("ServiceType");
        public string State => Get<string>("State");

        /// <summary>
        /// Returns the method's ReturnValue (0 on success) and its embedded
        /// Win32_SecurityDescriptor, null when the call gave none.
        /// </summary>
        public uint GetSecurityDescriptor(out ManagementBaseObject Descriptor)
        {
            var outParams = _obj.InvokeMethod("GetSecurityDescriptor", null, null);
            Descriptor = outParams.Properties.FirstOrDefault(p => p.Name == "Descriptor")?.Value as ManagementBaseObject;
            return Convert.ToUInt32(outParams["ReturnValue"]);
        }
    }
}
