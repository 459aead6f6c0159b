using System;
using System.Globalization;
using Scap.Bridge.Oval.Model;

namespace Scap.Bridge.Oval.Comparers
{
    /// <summary>
    /// int: decimal integers (optional sign, up to 28 digits); equals, not equal, the orderings, and
    /// bitwise and / or on the 64-bit two's complement (values up to 2^64-1 are read as unsigned).
    /// Bitwise and is true when every bit of expected is set in actual, bitwise or when actual sets no
    /// bit outside expected.
    /// </summary>
    public class IntComparer : Comparer
    {
        public IntComparer() : base(DatatypeEnumeration.Int)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            decimal left = Parse(actual), right = Parse(expected);
            switch (op)
            {
                case OperationEnumeration.BitwiseAnd:
                    return (Bits(left, actual) & Bits(right, expected)) == Bits(right, expected);
                case OperationEnumeration.BitwiseOr:
                    return (Bits(left, actual) | Bits(right, expected)) == Bits(right, expected);
                default:
                    return Relate(op, left.CompareTo(right));
            }
        }

        private decimal Parse(string value)
        {
            const NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;
            if (!decimal.TryParse(value, style, CultureInfo.InvariantCulture, out var number))
            {
                throw Invalid(value);
            }
            return number;
        }

        private long Bits(decimal number, string value)
        {
            if (number >= long.MinValue && number <= long.MaxValue)
            {
                return (long)number;
            }
            if (number > 0 && number <= ulong.MaxValue)
            {
                return unchecked((long)(ulong)number);
            }
            throw Invalid(value);
        }
    }

    /// <summary>
    /// float: decimal with optional exponent, INF, -INF, NaN; equals, not equal and the orderings.
    /// NaN equals NaN and sorts below every number.
    /// </summary>
    public class FloatComparer : Comparer
    {
        public FloatComparer() : base(DatatypeEnumeration.Float)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            return Relate(op, Parse(actual).CompareTo(Parse(expected)));
        }

        private double Parse(string value)
        {
            switch (value?.Trim())
            {
                case "INF":
                case "+INF":
                    return double.PositiveInfinity;
                case "-INF":
                    return double.NegativeInfinity;
                case "NaN":
                    return double.NaN;
            }
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                throw Invalid(value);
            }
            return number;
        }
    }
}
