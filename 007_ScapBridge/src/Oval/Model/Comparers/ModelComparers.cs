using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Bridge.Oval.Model.Comparers
{
    /// <summary>
    /// Messages are equal when their level and text are.
    /// </summary>
    public class MessageTypeComparer : IEqualityComparer<MessageType>
    {
        public bool Equals(MessageType x, MessageType y)
        {
            return ReferenceEquals(x, y) || x != null && y != null && x.Level == y.Level && x.Value == y.Value;
        }

        public int GetHashCode(MessageType obj)
        {
            return (obj.Value ?? "").GetHashCode() ^ (int)obj.Level;
        }
    }

    /// <summary>
    /// Items are equal when their name, namespace, status and entities (with their fields) are; the
    /// item id is not compared.
    /// </summary>
    public class ItemTypeComparer : IEqualityComparer<ItemType>
    {
        public bool Equals(ItemType x, ItemType y)
        {
            return ReferenceEquals(x, y) || x != null && y != null && x.Name == y.Name && x.Namespace == y.Namespace &&
                   x.Status == y.Status && x.Entities.Count == y.Entities.Count &&
                   x.Entities.Zip(y.Entities, (a, b) => SameData(a, b) && a.Fields.Count == b.Fields.Count &&
                                                        a.Fields.Zip(b.Fields, SameData).All(s => s)).All(s => s);
        }

        public int GetHashCode(ItemType obj)
        {
            return obj.Entities.Aggregate((obj.Name ?? "").GetHashCode(), (h, e) => h * 31 + (e.Value ?? "").GetHashCode());
        }

        private static bool SameData(IDataElement a, IDataElement b)
        {
            return a.Name == b.Name && a.Value == b.Value && a.Status == b.Status && a.DataType == b.DataType;
        }
    }
}
