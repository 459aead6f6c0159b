using System.Collections.Generic;

namespace Scap.Bridge.Oval.Model.Base
{
    /// <summary>
    /// A possible_value (Value) or a possible_restriction (Restrictions joined by RestrictionOperator)
    /// of an external variable.
    /// </summary>
    public class PossibleValueAndRestrictionType
    {
        public string Hint { get; set; }
        public string Value { get; set; }
        public OperatorEnumeration RestrictionOperator { get; set; } = OperatorEnumeration.AND;
        public List<RestrictionType> Restrictions { get; } = new List<RestrictionType>();
    }

    public class RestrictionType
    {
        public OperationEnumeration Operation { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// One component of a local variable or of a function: a literal, an object, a variable or a
    /// function, as Type says.
    /// </summary>
    public class ComponentGroup
    {
        public ComponentGroupEnumeration Type { get; set; }
        public LiteralComponentType LiteralComponent { get; set; }
        public ObjectComponentType ObjectComponent { get; set; }
        public VariableComponentType VariableComponent { get; set; }
        public FunctionGroup Function { get; set; }
    }

    public class LiteralComponentType
    {
        public DatatypeEnumeration Datatype { get; set; }
        public string Value { get; set; }
    }

    public class ObjectComponentType
    {
        public string ObjectRef { get; set; }
        public string ItemField { get; set; }
        public string RecordField { get; set; }
    }

    public class VariableComponentType
    {
        public string VarRef { get; set; }
    }

    /// <summary>
    /// One of the OVAL functions, with the attributes of all of them; Type says which one.
    /// </summary>
    public class FunctionGroup
    {
        public FunctionGroupEnumeration Type { get; set; }
        public List<ComponentGroup> Values { get; } = new List<ComponentGroup>();
        public ArithmeticEnumeration ArithmeticOperation { get; set; }
        public string Character { get; set; }
        public string Delimiter { get; set; }
        public int SubstringStart { get; set; }
        public int SubstringLength { get; set; }
        public string Format1 { get; set; } = "year_month_day";
        public string Format2 { get; set; } = "year_month_day";
        public string Pattern { get; set; }
        public bool GlobNoEscape { get; set; }
    }
}
