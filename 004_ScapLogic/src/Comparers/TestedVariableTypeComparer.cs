/*
 * Equality comparer that treats two TestedVariableType entries as equal when both VariableId and
 * Value match, and hashes the same two fields.
 */
using System.Collections.Generic;
using Scap.Bridge.Oval.Model.Results;

namespace Scap.Logic.Comparers
{
    internal class TestedVariableTypeComparer : IEqualityComparer<TestedVariableType>
    {
        public bool Equals(TestedVariableType x, TestedVariableType y)
        {
            return x.VariableId == y.VariableId && x.Value == y.Value;
        }

        public int GetHashCode(TestedVariableType obj)
        {
            // A null Value hashes like an empty string.
            return obj.VariableId.GetHashCode() ^ (obj.Value == null ? "".GetHashCode() : obj.Value.GetHashCode());
        }
    }
}
