using System;
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;

namespace Scap.Bridge.Oval.Comparers
{
    /// <summary>
    /// The EVR algorithm for evr_string values: rpmvercmp (Default and Rpm) or the dpkg algorithm.
    /// </summary>
    public enum AlgorithmType
    {
        Default,
        Rpm,
        Dpkg
    }

    /// <summary>
    /// Options of one comparison. Null options mean the defaults.
    /// </summary>
    public class CompareOptions
    {
        /// <summary>Text comparisons (equals, not equal, pattern match) ignore case.</summary>
        public bool IgnoreCase { get; set; }

        /// <summary>The algorithm for evr_string values.</summary>
        public AlgorithmType AlgorithmType { get; set; }
    }

    /// <summary>
    /// Compares two values of one OVAL datatype with an OVAL operation. The actual (item) value is on
    /// the left: "greater than" means actual &gt; expected. Comparers hold no state and are shared.
    /// </summary>
    public abstract class Comparer
    {
        protected Comparer(DatatypeEnumeration datatype)
        {
            Datatype = datatype;
        }

        /// <summary>The datatype whose values this comparer reads.</summary>
        public DatatypeEnumeration Datatype { get; }

        /// <summary>
        /// Applies the operation; Undefined means equals. Throws <see cref="FormatException"/> for a value
        /// that is not of the datatype, <see cref="NotSupportedException"/> for an operation the datatype
        /// does not define, and <see cref="InvalidOperationException"/> for addresses with different prefixes.
        /// </summary>
        public bool Compare(OperationEnumeration op, string actual, string expected, CompareOptions options = null)
        {
            return Apply(op == OperationEnumeration.Undefined ? OperationEnumeration.Equals : op, actual, expected, options ?? new CompareOptions());
        }

        /// <summary>
        /// As <see cref="Compare"/>, with True or False, and Error where Compare throws.
        /// </summary>
        public ResultEnumeration CompareResultEnum(OperationEnumeration op, string itemValue, string stateValue, CompareOptions options)
        {
            try
            {
                return Compare(op, itemValue, stateValue, options) ? ResultEnumeration.True : ResultEnumeration.False;
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException || e is InvalidOperationException)
            {
                return ResultEnumeration.Error;
            }
        }

        protected abstract bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options);

        /// <summary>
        /// The result of equals or not equal, and with <paramref name="ordered"/> of the four orderings,
        /// from a three-way comparison of actual with expected.
        /// </summary>
        protected bool Relate(OperationEnumeration op, int cmp, bool ordered = true)
        {
            switch (op)
            {
                case OperationEnumeration.Equals:
                    return cmp == 0;
                case OperationEnumeration.NotEqual:
                    return cmp != 0;
            }
            if (ordered)
            {
                switch (op)
                {
                    case OperationEnumeration.GreaterThan:
                        return cmp > 0;
                    case OperationEnumeration.GreaterThanOrEqual:
                        return cmp >= 0;
                    case OperationEnumeration.LessThan:
                        return cmp < 0;
                    case OperationEnumeration.LessThanOrEqual:
                        return cmp <= 0;
                }
            }
            throw Unsupported(op);
        }

        protected NotSupportedException Unsupported(OperationEnumeration op)
        {
            return new NotSupportedException($"The operation \"{op.GetNameOrDescription()}\" does not apply to the datatype \"{Datatype.GetNameOrDescription()}\".");
        }

        protected FormatException Invalid(string value)
        {
            return new FormatException($"\"{value}\" is not a valid value of the datatype \"{Datatype.GetNameOrDescription()}\".");
        }
    }

    /// <summary>
    /// The shared comparer of each OVAL datatype.
    /// </summary>
    public sealed class ComparerProvider
    {
        private readonly Dictionary<DatatypeEnumeration, Comparer> _comparers;

        private ComparerProvider()
        {
            var all = new Comparer[]
            {
                new StrComparer(), new BinaryComparer(), new BooleanComparer(), new EvrStringComparer(),
                new DebianEvrStringComparer(), new FilesetRevisionComparer(), new FloatComparer(), new IntComparer(),
                new IosVersionComparer(), new IPComparer(DatatypeEnumeration.Ipv4_Address),
                new IPComparer(DatatypeEnumeration.Ipv6_Address), new VersionComparer(), new RecordComparer()
            };
            _comparers = all.ToDictionary(c => c.Datatype);
        }

        public static ComparerProvider Instance { get; } = new ComparerProvider();

        public Comparer this[DatatypeEnumeration datatype]
        {
            get
            {
                if (_comparers.TryGetValue(datatype, out var comparer))
                {
                    return comparer;
                }
                throw new ArgumentOutOfRangeException(nameof(datatype), datatype, "No comparer for this datatype.");
            }
        }
    }
}
