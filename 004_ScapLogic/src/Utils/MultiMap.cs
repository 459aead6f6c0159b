/*
 * Maps each string key to a list of values, creating the list on the first Add for that key and
 * appending to it afterwards.
 */
#region

using System.Collections.Generic;
using System.Linq;

#endregion

namespace Scap.Logic.Utils
{
    public class MultiMap<V>
    {
        private readonly Dictionary<string, List<V>> _dictionary = new Dictionary<string, List<V>>();

        public void Add(string key, V value)
        {
            List<V> list;
            if (_dictionary.TryGetValue(key, out list))
            {
                list.Add(value);
            }
            else
            {
                list = new List<V> {value};
                _dictionary[key] = list;
            }
        }

        public void Add(string key, IEnumerable<V> values)
        {
            List<V> list;
            if (_dictionary.TryGetValue(key, out list))
            {
                list.AddRange(values);
            }
            else
            {
                // ToList stores a new list, so adding to the passed collection later does not
                // change the map.
                list = values.ToList();
                _dictionary[key] = list;
            }
        }

        public bool ContainsKey(string key)
        {
            return _dictionary.ContainsKey(key);
        }

        public IEnumerable<string> Keys
        {
            get { return _dictionary.Keys; }
        }

        public List<V> this[string key]
        {
            get
            {
                List<V> list;

                if (!_dictionary.TryGetValue(key, out list))
                {
                    // A missing key yields a fresh empty list that is not stored, so adding to it
                    // does not create the key. An existing key returns the stored list itself, so
                    // edits to it show in the map.
                    return new List<V>();
                }

                return list;
            }
        }
    }
}
