/*
 * Equality comparer that treats two VariableValueType entries as equal when both Id and Value
 * match, and hashes the same two fields.
 */
using System.Collections.Generic;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Logic.Comparers
{
    internal class VariableValueTypeComparer : IEqualityComparer<VariableValueType>
    {
        public bool Equals(VariableValueType x, VariableValueType y)
        {
            return x.Id == y.Id && x.Value == y.Value;
        }

        public int GetHashCode(VariableValueType obj)
        {
            // A null Value hashes like an empty string.
            return obj.Id.GetHashCode() ^ (obj.Value == null ? "".GetHashCode() : obj.Value.GetHashCode());
        }
    }
}
