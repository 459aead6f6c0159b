/*
 * Attribute that labels code elements with a data provider name, kept in a settable Name property.
 */
using System;

namespace Scap.Probes.Collection.SQL
{
    public class DataProviderAttribute : Attribute
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The name is stored as given, so null or empty values are accepted.
        /// </summary>
        public DataProviderAttribute(string name)
        {
            Name = name;
        }
    }
}
