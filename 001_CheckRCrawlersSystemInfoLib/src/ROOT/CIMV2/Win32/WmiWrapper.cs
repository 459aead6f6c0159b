using System;
using System.Globalization;
using System.Linq;
using System.Management;

namespace ROOT.CIMV2.Win32
{
    /// <summary>
    /// Reads the properties of one WMI object for the typed wrappers. As in generated wrappers, a
    /// null value reads as the type's default, NULL_ENUM_VALUE or DateTime.MinValue; so does a
    /// property the object lacks (a query with a select list).
    /// </summary>
    internal abstract class WmiWrapper
    {
        protected WmiWrapper(ManagementBaseObject obj)
        {
            Object = obj;
        }

        protected ManagementBaseObject Object { get; }

        protected T Get<T>(string name)
        {
            var value = Object.Properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))?.Value;
            return value == null ? default(T) : value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        protected TEnum GetEnum<TEnum>(string name, TEnum nullValue)
        {
            var value = Get<object>(name);
            return value == null ? nullValue : (TEnum)Enum.ToObject(typeof(TEnum), Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// DMTF datetime text to local time.
        /// </summary>
        protected DateTime GetDate(string name)
        {
            var value = Get<string>(name);
            return string.IsNullOrEmpty(value) ? DateTime.MinValue : ManagementDateTimeConverter.ToDateTime(value);
        }
    }
}
