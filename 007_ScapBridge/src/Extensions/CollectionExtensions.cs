using System.Collections.Generic;
using System.Linq;

namespace Scap.Bridge.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the item unless the collection already holds one equal to it.
        /// </summary>
        public static void Add<T>(this ICollection<T> collection, T item, IEqualityComparer<T> comparer)
        {
            if (!collection.Contains(item, comparer))
            {
                collection.Add(item);
            }
        }
    }
}
