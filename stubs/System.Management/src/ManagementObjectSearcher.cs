// Stand-in for System.Management (WMI) on Mono: queries run against the repository's instances.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; set; }
    }

    /// <summary>
    /// "select * from &lt;class&gt; [where &lt;condition&gt;]", or a whole WQL text when the
    /// first argument already starts with select.
    /// </summary>
    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string className)
            : this(className, null)
        {
        }

        public SelectQuery(string className, string condition)
            : base(className.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase)
                ? className
                : "select * from " + className + (string.IsNullOrEmpty(condition) ? string.Empty : " where " + condition))
        {
        }
    }

    /// <summary>
    /// Runs a WQL query on a scope (root\cimv2 when none is given).
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope _scope;
        private readonly ObjectQuery _query;

        public ManagementObjectSearcher(ObjectQuery query)
            : this(new ManagementScope(), query)
        {
        }

        public ManagementObjectSearcher(string scope, string queryString)
            : this(new ManagementScope(scope), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _scope = scope ?? new ManagementScope();
            _query = query;
        }

        /// <summary>
        /// Evaluates the query at once: the where condition filters the class's instances, and a
        /// select list keeps only the named properties, in its order (one the instance lacks reads
        /// as null). A malformed query throws "Invalid query", and a namespace the repository does
        /// not hold throws "Invalid namespace"; a class without instances gives an empty
        /// collection.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            _scope.Connect();
            var query = new WqlQuery(_query.QueryString);
            return new ManagementObjectCollection(WmiRepository.Instances(_scope, query.ClassName)
                .Where(query.Matches).Select(query.Project).ToList());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        private readonly List<ManagementObject> _items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        public IEnumerator<ManagementBaseObject> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
