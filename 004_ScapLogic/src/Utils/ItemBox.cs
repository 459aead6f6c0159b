/*
 * Stores ItemType objects without duplicates, judged by an equality comparer (ItemTypeComparer
 * unless one is passed), and numbers them 1, 2, 3 in insertion order. A dictionary serves
 * duplicate checks and lookups, while a list keeps the order. Add and Clear update both so they
 * stay in step.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Scap.Bridge.Oval.Model.Comparers;
using Scap.Bridge.Oval.Model.Sc;

#endregion

namespace Scap.Logic.Utils
{
    public class ItemBox : IEnumerable<ItemType>
    {
        #region Fields

        private readonly IDictionary<ItemType, ItemType> _dictionary;

        private readonly List<ItemType> _list;

        #endregion

        #region C'tors

        public ItemBox() : this(new ItemTypeComparer())
        {
        }

        public ItemBox(IEqualityComparer<ItemType> comparer)
        {
            _dictionary = new Dictionary<ItemType, ItemType>(comparer);
            _list = new List<ItemType>();
        }

        #endregion

        #region Props

        public ItemType this[int itemIndex]
        {
            // Positions are 1-based, matching the Id set in Add. this[1] is the first item, while
            // 0 or Count + 1 throws from the list.
            get { return _list[itemIndex - 1]; }
        }

        public ItemType this[ItemType item]
        {
            get { return _dictionary[item]; }
        }

        public int Count
        {
            get { return _list.Count; }
        }

        #endregion

        #region Methods

        public bool Add(ItemType item)
        {
            if (_dictionary.ContainsKey(item))
            {
                return false;
            }

            // The duplicate check runs first, so a rejected item keeps its Id. Clear restarts
            // numbering at 1.
            item.Id = _list.Count + 1;

            _dictionary.Add(item, item);
            _list.Add(item);

            return true;
        }

        public void Clear()
        {
            _list.Clear();
            _dictionary.Clear();
        }

        #endregion

        #region IEnumerable<ItemType> Member

        public IEnumerator<ItemType> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Member

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
