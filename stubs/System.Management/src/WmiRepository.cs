// Stand-in for System.Management (WMI) on Mono: the repository of class instances, read from the
// XML file named by the WMI_REPOSITORY environment variable. It knows no values of its own.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    /// <summary>
    /// File shape:
    /// <code>
    /// &lt;wmi&gt;
    ///   &lt;namespace name="root\cimv2"&gt;
    ///     &lt;instance class="Win32_Processor"&gt;
    ///       &lt;property name="Name"&gt;Example CPU&lt;/property&gt;
    ///       &lt;property name="AddressWidth" type="UInt16"&gt;64&lt;/property&gt;
    ///       &lt;property name="IPAddress" array="true"&gt;&lt;value&gt;10.0.0.5&lt;/value&gt;&lt;/property&gt;
    ///       &lt;property name="Owner" type="Object"&gt;&lt;instance class="Win32_Trustee"&gt;...&lt;/instance&gt;&lt;/property&gt;
    ///       &lt;method name="GetSecurityDescriptor"&gt;...out-parameters as property elements...&lt;/method&gt;
    ///     &lt;/instance&gt;
    ///   &lt;/namespace&gt;
    /// &lt;/wmi&gt;
    /// </code>
    /// type is a CimType name (String when absent); DateTime values are DMTF strings. The file is
    /// read again when its path or write time changes.
    /// </summary>
    internal static class WmiRepository
    {
        internal const string Setting = "WMI_REPOSITORY";
        private static readonly object Sync = new object();
        private static string _path;
        private static DateTime _written;
        private static XDocument _document;

        private static XDocument Document()
        {
            var path = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrEmpty(path))
            {
                throw new ManagementException($"No WMI repository: the {Setting} environment variable must name its XML file.");
            }
            lock (Sync)
            {
                var written = File.GetLastWriteTimeUtc(path);
                if (_document == null || path != _path || written != _written)
                {
                    _document = XDocument.Load(path);
                    _path = path;
                    _written = written;
                }
                return _document;
            }
        }

        /// <summary>
        /// The instances of a class (any case) in the scope's namespace, default root\cimv2.
        /// </summary>
        internal static IEnumerable<ManagementObject> Instances(ManagementScope scope, string className)
        {
            var ns = Normalize(scope.Path.NamespacePath);
            var nsElement = Document().Root.Elements("namespace")
                .FirstOrDefault(e => Normalize((string)e.Attribute("name")) == ns)
                ?? throw new ManagementException("Invalid namespace: " + scope.Path.NamespacePath);
            return nsElement.Elements("instance")
                .Where(e => string.Equals((string)e.Attribute("class"), className, StringComparison.OrdinalIgnoreCase))
                .Select(e => Read(e, new ManagementObject(scope, (string)e.Attribute("class"), e), scope))
                .ToList();
        }

        /// <summary>
        /// Adds the property children of element to obj, typed as WMI would hand them out.
        /// </summary>
        internal static T Read<T>(XElement element, T obj, ManagementScope scope) where T : ManagementBaseObject
        {
            foreach (var p in element.Elements("property"))
            {
                var type = (CimType)Enum.Parse(typeof(CimType), (string)p.Attribute("type") ?? "String", true);
                var isArray = (bool?)p.Attribute("array") == true;
                object value;
                if (isArray)
                {
                    var items = p.Elements().Select(v => Parse(v, type, scope)).ToArray();
                    var array = Array.CreateInstance(ClrType(type), items.Length);
                    Array.Copy(items, array, items.Length);
                    value = array;
                }
                else
                {
                    value = Parse(p, type, scope);
                }
                obj.Properties.Add(new PropertyData((string)p.Attribute("name"), value, type));
            }
            return obj;
        }

        internal static Type ClrType(CimType type)
        {
            switch (type)
            {
                case CimType.Boolean: return typeof(bool);
                case CimType.SInt8: return typeof(sbyte);
                case CimType.UInt8: return typeof(byte);
                case CimType.SInt16: return typeof(short);
                case CimType.UInt16: return typeof(ushort);
                case CimType.SInt32: return typeof(int);
                case CimType.UInt32: return typeof(uint);
                case CimType.SInt64: return typeof(long);
                case CimType.UInt64: return typeof(ulong);
                case CimType.Real32: return typeof(float);
                case CimType.Real64: return typeof(double);
                case CimType.Char16: return typeof(char);
                case CimType.Object: return typeof(ManagementBaseObject);
                default: return typeof(string);
            }
        }

        private static object Parse(XElement v, CimType type, ManagementScope scope)
        {
            if (type == CimType.Object)
            {
                var instance = v.Name == "instance" ? v : v.Element("instance");
                return instance == null ? null : Read(instance, new ManagementBaseObject((string)instance.Attribute("class")), scope);
            }
            var text = v.Value.Trim();
            if (type == CimType.Boolean)
            {
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            }
            return type == CimType.String || type == CimType.DateTime || type == CimType.Reference
                ? v.Value
                : Convert.ChangeType(text, ClrType(type), CultureInfo.InvariantCulture);
        }

        private static string Normalize(string ns)
        {
            ns = (ns ?? string.Empty).Replace('/', '\\').Trim('\\').ToLowerInvariant();
            return ns.Length == 0 ? @"root\cimv2" : ns;
        }
    }
}
