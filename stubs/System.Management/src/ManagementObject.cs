// Stand-in for System.Management (WMI) on Mono: objects and classes whose methods answer from the
// repository's recorded results, or from the registry for StdRegProv.
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    /// <summary>
    /// A class instance read from the repository. Source is its instance element, which may
    /// record method results as method elements.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(ManagementScope scope, string className, XElement source)
            : base(className)
        {
            Scope = scope;
            Source = source;
        }

        internal ManagementScope Scope { get; }

        internal XElement Source { get; }

        /// <summary>
        /// StdRegProv methods read the registry. Any other method answers with the out-parameters
        /// recorded for this instance (&lt;method name="..."&gt; holding property elements, usually
        /// ReturnValue first); an unrecorded method throws "Not supported". inParameters are not
        /// read for recorded methods.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            if (string.Equals(ClassName, StdRegProv.ClassName, StringComparison.OrdinalIgnoreCase))
            {
                return StdRegProv.Invoke(Scope, methodName, inParameters);
            }

            var method = Source?.Elements("method")
                .FirstOrDefault(m => string.Equals((string)m.Attribute("name"), methodName, StringComparison.OrdinalIgnoreCase));
            if (method == null)
            {
                throw new ManagementException($"Not supported: the repository records no {methodName} result for this {ClassName}.");
            }
            return WmiRepository.Read(method, new ManagementBaseObject("__PARAMETERS"), Scope);
        }
    }

    /// <summary>
    /// A WMI class opened for its static methods. Only StdRegProv has any here.
    /// </summary>
    public class ManagementClass : ManagementObject
    {
        public ManagementClass(ManagementPath path, ObjectGetOptions options)
            : this(null, path, options)
        {
        }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
            : base(scope ?? new ManagementScope(), path.ClassName, null)
        {
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            if (!string.Equals(ClassName, StdRegProv.ClassName, StringComparison.OrdinalIgnoreCase))
            {
                throw new ManagementException($"Not supported: {ClassName} has no static methods here.");
            }
            return StdRegProv.GetMethodParameters(methodName);
        }
    }
}
