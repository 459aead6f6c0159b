using System;
using System.Linq;
using System.Text.RegularExpressions;
using Scap.Bridge.Oval.Model;

namespace Scap.Bridge.Oval.Comparers
{
    /// <summary>
    /// string: equals, not equal, case insensitive (not) equal and pattern match (.NET Regex, unanchored).
    /// With <see cref="CompareOptions.IgnoreCase"/> equals, not equal and pattern match ignore case too.
    /// </summary>
    public class StrComparer : Comparer
    {
        public StrComparer() : base(DatatypeEnumeration.String)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            var comparison = options.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            switch (op)
            {
                case OperationEnumeration.Equals:
                    return string.Equals(actual, expected, comparison);
                case OperationEnumeration.NotEqual:
                    return !string.Equals(actual, expected, comparison);
                case OperationEnumeration.CaseInsensitiveEquals:
                    return string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
                case OperationEnumeration.CaseInsensitiveNotEqual:
                    return !string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
                case OperationEnumeration.PatternMatch:
                    return Regex.IsMatch(actual, expected, options.IgnoreCase ? RegexOptions.IgnoreCase | RegexOptions.CultureInvariant : RegexOptions.None);
                default:
                    throw Unsupported(op);
            }
        }
    }

    /// <summary>
    /// binary: hex octets (an even count of hex digits, either case); equals and not equal.
    /// </summary>
    public class BinaryComparer : Comparer
    {
        public BinaryComparer() : base(DatatypeEnumeration.Binary)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            return Relate(op, string.Compare(Parse(actual), Parse(expected), StringComparison.OrdinalIgnoreCase), false);
        }

        private string Parse(string value)
        {
            var hex = value?.Trim();
            if (hex == null || hex.Length % 2 != 0 || !hex.All(Uri.IsHexDigit))
            {
                throw Invalid(value);
            }
            return hex;
        }
    }

    /// <summary>
    /// boolean: true, false, 1 or 0 in any case; equals and not equal.
    /// </summary>
    public class BooleanComparer : Comparer
    {
        public BooleanComparer() : base(DatatypeEnumeration.Boolean)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            return Relate(op, Parse(actual).CompareTo(Parse(expected)), false);
        }

        private bool Parse(string value)
        {
            switch (value?.Trim().ToLowerInvariant())
            {
                case "true":
                case "1":
                    return true;
                case "false":
                case "0":
                    return false;
                default:
                    throw Invalid(value);
            }
        }
    }

    /// <summary>
    /// record: its values are compared field by field by the evaluator, never here; every operation fails.
    /// </summary>
    public class RecordComparer : Comparer
    {
        public RecordComparer() : base(DatatypeEnumeration.Record)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            throw Unsupported(op);
        }
    }
}
