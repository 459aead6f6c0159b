/*
 * Models system-characteristics items as the evaluator reads them: an item holds its entities, and
 * a record entity holds its fields, each in a DataElementCollection. That collection keys elements
 * by name. Adding an element whose name is already present replaces the earlier one in place,
 * unless AllowDuplicateName is set. Readers look elements up with Element, which gives the first
 * match, or with Elements, which gives every match as IDataElement.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Scap.Bridge.Oval.Model.Sc
{
    /// <summary>
    /// An item entity or a record field, as the evaluator reads it.
    /// </summary>
    public interface IDataElement
    {
        string Name { get; }
        string Value { get; }
        StatusEnumeration Status { get; }
        DatatypeEnumeration DataType { get; }
    }

    /// <summary>
    /// The entities of an item or the fields of a record entity. Unless AllowDuplicateName is set, an
    /// element replaces the one of the same name.
    /// </summary>
    public class DataElementCollection<T> : Collection<T> where T : IDataElement
    {
        /// <summary>
        /// Off by default, so each non-null name is stored at most once; set it before adding when
        /// an item may repeat an entity name.
        /// </summary>
        public bool AllowDuplicateName { get; set; }

        public T Element(string name)
        {
            // Gives the first element with that name, or default(T) (null for these classes) when
            // none has it.
            return this.FirstOrDefault(e => e.Name == name);
        }

        public IEnumerable<IDataElement> Elements(string name)
        {
            return this.Where(e => e.Name == name).Cast<IDataElement>();
        }

        public void Add(IEnumerable<T> elements)
        {
            foreach (var element in elements)
            {
                Add(element);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            // With duplicates disallowed, this finds the position of the first element with the
            // same name; a new name gives -1.
            var same = AllowDuplicateName ? -1 : IndexOf(Element(item.Name));
            // A null name never replaces anything, so entities without names are all kept. A
            // replacement keeps the old position: adding a1, b, then a2 with the same name as a1
            // leaves a2, b.
            if (same >= 0 && item.Name != null)
            {
                SetItem(same, item);
                return;
            }
            // Inserts at the requested index when duplicates are allowed or the name is new.
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// The attributes every item entity carries.
    /// </summary>
    public class EntityAttributeGroup
    {
        /// <summary>
        /// An entity built without these attributes reads as an existing string with no mask.
        /// </summary>
        public StatusEnumeration Status { get; set; } = StatusEnumeration.Exists;
        public DatatypeEnumeration DataType { get; set; } = DatatypeEnumeration.String;
        public bool Mask { get; set; }
    }

    public class EntityItemType : EntityAttributeGroup, IDataElement
    {
        public EntityItemType() { }

        public EntityItemType(string name, string value = null)
        {
            Name = name;
            Value = value;
        }

        public EntityItemType(string name, string value, DatatypeEnumeration dataType) : this(name, value)
        {
            DataType = dataType;
        }

        public EntityItemType(string name, string value, StatusEnumeration status) : this(name, value)
        {
            Status = status;
        }

        /// <summary>
        /// Chains through the other constructors: ("path", DoesNotExist) gives Name "path", Value
        /// null, DataType String, and Status DoesNotExist.
        /// </summary>
        public EntityItemType(string name, StatusEnumeration status, DatatypeEnumeration dataType = DatatypeEnumeration.String)
            : this(name, null, dataType)
        {
            Status = status;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public bool XsiNil { get; set; }
        /// <summary>
        /// Fields of a record entity, one per name unless the collection is told to allow
        /// duplicates.
        /// </summary>
        public DataElementCollection<ItemFieldType> Fields { get; } = new DataElementCollection<ItemFieldType>();
    }

    public class ItemFieldType : EntityAttributeGroup, IDataElement
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A system-characteristics item. Id is its 1-based number in the item box.
    /// </summary>
    public class ItemType
    {
        /// <summary>
        /// Matches ReferenceScType.ItemRef and the keys of TestResultType.TestedItems.
        /// </summary>
        public int Id { get; set; }
        public string Name { get; set; }
        public XNamespace Namespace { get; set; }
        public StatusEnumeration Status { get; set; } = StatusEnumeration.Exists;
        public DataElementCollection<EntityItemType> Entities { get; } = new DataElementCollection<EntityItemType>();
        public List<MessageType> Messages { get; set; } = new List<MessageType>();
    }
}
