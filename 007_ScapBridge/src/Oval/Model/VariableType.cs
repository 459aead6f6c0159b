using System.Collections.Generic;
using Scap.Bridge.Oval.Model.Base;

namespace Scap.Bridge.Oval.Model
{
    /// <summary>
    /// A constant, external or local OVAL variable.
    /// </summary>
    public class VariableType
    {
        public string Id { get; set; }
        public string Version { get; set; }
        public string Comment { get; set; }
        public VariableTypeEnumeration Type { get; set; }
        public DatatypeEnumeration Datatype { get; set; }
        /// <summary>Values of a constant variable, or the given values of an external one.</summary>
        public List<string> Values { get; set; } = new List<string>();
        /// <summary>The component of a local variable (one element).</summary>
        public List<ComponentGroup> Components { get; } = new List<ComponentGroup>();
        public List<PossibleValueAndRestrictionType> PossibleValues { get; } = new List<PossibleValueAndRestrictionType>();
        public List<PossibleValueAndRestrictionType> PossibleRestrictions { get; } = new List<PossibleValueAndRestrictionType>();
    }
}
