// Stand-in for System.Management, the WMI client, which Mono does not implement. Instances are read
// from the repository XML named by the WMI_REPOSITORY environment variable (see WmiRepository);
// StdRegProv answers from the real registry. Only the members the agent's code calls exist.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// CIM types of properties, with WMI's numeric values. The repository names them in its type
    /// attribute (String when absent).
    /// </summary>
    public enum CimType
    {
        None = 0,
        SInt16 = 2,
        SInt32 = 3,
        Real32 = 4,
        Real64 = 5,
        String = 8,
        Boolean = 11,
        Object = 13,
        SInt8 = 16,
        UInt8 = 17,
        UInt16 = 18,
        UInt32 = 19,
        SInt64 = 20,
        UInt64 = 21,
        DateTime = 101,
        Reference = 102,
        Char16 = 103
    }

    /// <summary>
    /// One property: DateTime values are DMTF strings and Object values embedded
    /// ManagementBaseObjects, as WMI hands them out.
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(string name, object value, CimType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public string Name { get; }
        public object Value { get; internal set; }
        public CimType Type { get; }
    }

    /// <summary>
    /// The properties of an object in their repository order. Names compare without case.
    /// </summary>
    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly List<PropertyData> _items = new List<PropertyData>();

        /// <summary>
        /// Throws ManagementException "Not found" for a property the object does not hold.
        /// </summary>
        internal PropertyData this[string propertyName]
        {
            get { return Find(propertyName) ?? throw new ManagementException("Not found: " + propertyName); }
        }

        internal PropertyData Find(string name)
        {
            return _items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal void Add(PropertyData property)
        {
            _items.Add(property);
        }

        public IEnumerator<PropertyData> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A WMI object: an instance, an embedded object or a method's parameters (class
    /// "__PARAMETERS").
    /// </summary>
    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; }

        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        /// <summary>
        /// Reading or writing a property the object does not hold throws "Not found", as WMI does.
        /// </summary>
        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
            set { Properties[propertyName].Value = value; }
        }

        public void Dispose()
        {
        }
    }
}
