using System.Collections.Generic;

namespace Scap.Bridge.Oval.Model
{
    /// <summary>
    /// One entity of a definitions-side object or state, or one field of a record entity, with the
    /// OVAL entity attributes.
    /// </summary>
    public interface IEntityElement
    {
        string Name { get; }
        string Value { get; }
        bool XsiNil { get; }
        bool Mask { get; }
        DatatypeEnumeration DataType { get; }
        OperationEnumeration Operation { get; }
        string VarRef { get; }
        CheckEnumeration VarCheck { get; }
        CheckEnumeration EntityCheck { get; }
        ExistenceEnumeration CheckExistence { get; }
    }

    /// <summary>
    /// A record field of an object or state entity. The defaults are those of the OVAL schema.
    /// </summary>
    public class FieldType : IEntityElement
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool XsiNil { get; set; }
        public bool Mask { get; set; }
        public DatatypeEnumeration DataType { get; set; } = DatatypeEnumeration.String;
        public OperationEnumeration Operation { get; set; } = OperationEnumeration.Equals;
        public string VarRef { get; set; }
        public CheckEnumeration VarCheck { get; set; } = CheckEnumeration.All;
        public CheckEnumeration EntityCheck { get; set; } = CheckEnumeration.All;
        public ExistenceEnumeration CheckExistence { get; set; } = ExistenceEnumeration.At_Least_One_Exists;
    }

    /// <summary>
    /// An object or state entity; a record entity holds its fields.
    /// </summary>
    public class EntityType : FieldType
    {
        public List<FieldType> Fields { get; } = new List<FieldType>();
    }
}
