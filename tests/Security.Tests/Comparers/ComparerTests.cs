/*
 * Table-driven tests of the per-datatype comparers that ComparerProvider.Instance hands out. Each
 * theory row gives an operation, an item value, a state value and the expected ResultEnumeration,
 * and the comparison reads as "item op state". Run looks up the comparer by datatype and calls
 * CompareResultEnum. Unparsable values and operations a datatype does not support give Error
 * there, while the boolean Compare method raises exceptions for the same cases. The provider tests
 * check that the indexer covers every enum member, shares one instance between alias members, and
 * rejects values outside the enum.
 */
using System;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Xunit;
using Op = Scap.Bridge.Oval.Model.OperationEnumeration;
using R = Scap.Bridge.Oval.Model.ResultEnumeration;

namespace Security.Tests.Comparers
{
    public class ComparerTests
    {
        /// <summary>
        /// options defaults to null. Only the String, EvrString and DebianEvrString rows pass
        /// options.
        /// </summary>
        private static R Run(DatatypeEnumeration datatype, Op op, string item, string state, CompareOptions options = null)
        {
            return ComparerProvider.Instance[datatype].CompareResultEnum(op, item, state, options);
        }

        [Fact]
        public void Provider_GivesOneSharedComparerPerDatatype_AliasesIncluded()
        {
            // Enum.GetValues also yields alias members, so every alias must map to a comparer
            // reporting the requested datatype.
            foreach (DatatypeEnumeration datatype in Enum.GetValues(typeof(DatatypeEnumeration)))
            {
                Assert.Equal(datatype, ComparerProvider.Instance[datatype].Datatype);
            }
            // One object whose Datatype equals both String and string_type means these two members
            // share one underlying value.
            Assert.Same(ComparerProvider.Instance[DatatypeEnumeration.String], ComparerProvider.Instance[DatatypeEnumeration.string_type]);
            Assert.IsType<StrComparer>(ComparerProvider.Instance[DatatypeEnumeration.string_type]);
            Assert.IsType<IntComparer>(ComparerProvider.Instance[DatatypeEnumeration.int_type]);
            Assert.IsType<IPComparer>(ComparerProvider.Instance[DatatypeEnumeration.ipv4_address]);
            Assert.IsType<IPComparer>(ComparerProvider.Instance[DatatypeEnumeration.Ipv6_Address]);
            // 99 is not a member of the enum, so the indexer throws instead of returning a
            // comparer.
            Assert.Throws<ArgumentOutOfRangeException>(() => ComparerProvider.Instance[(DatatypeEnumeration)99]);
        }

        [Fact]
        public void Compare_ThrowsWhereCompareResultEnumGivesError()
        {
            var provider = ComparerProvider.Instance;
            // Undefined is accepted, and "7" and "007" both parse to 7, so the result is true.
            Assert.True(provider[DatatypeEnumeration.Int].Compare(Op.Undefined, "7", "007"));
            // Each cause maps to its own exception type. An unparsable value gives
            // FormatException, and an operation the datatype lacks gives NotSupportedException, as
            // does any comparison on Record. Ordering networks with different prefix lengths gives
            // InvalidOperationException.
            Assert.Throws<FormatException>(() => provider[DatatypeEnumeration.Int].Compare(Op.Equals, "seven", "7"));
            Assert.Throws<NotSupportedException>(() => provider[DatatypeEnumeration.Boolean].Compare(Op.LessThan, "0", "1"));
            Assert.Throws<NotSupportedException>(() => provider[DatatypeEnumeration.Record].Compare(Op.Equals, "a", "a"));
            Assert.Throws<InvalidOperationException>(() => provider[DatatypeEnumeration.Ipv4_Address].Compare(Op.GreaterThan, "10.0.0.0/8", "10.0.0.0/16"));
        }

        /// <summary>
        /// IgnoreCase affects Equals, NotEqual and PatternMatch, while the CaseInsensitive
        /// operations ignore case whatever it is set to. PatternMatch is a regex search, not a
        /// whole-string match: \d+$ finds "1234" at the end of "build 1234". An invalid pattern
        /// such as "[", and any ordering or bitwise operation, give Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "abc", "abc", false, R.True)]
        [InlineData(Op.Undefined, "abc", "abc", false, R.True)]
        [InlineData(Op.Equals, "abc", "ABC", false, R.False)]
        [InlineData(Op.Equals, "abc", "ABC", true, R.True)]
        [InlineData(Op.NotEqual, "abc", "ABC", false, R.True)]
        [InlineData(Op.NotEqual, "abc", "ABC", true, R.False)]
        [InlineData(Op.CaseInsensitiveEquals, "abc", "ABC", false, R.True)]
        [InlineData(Op.CaseInsensitiveNotEqual, "abc", "ABC", false, R.False)]
        [InlineData(Op.CaseInsensitiveNotEqual, "abc", "abd", false, R.True)]
        [InlineData(Op.PatternMatch, "build 1234", @"\d+$", false, R.True)]
        [InlineData(Op.PatternMatch, @"C:\Windows\System32", @"^c:\\windows", false, R.False)]
        [InlineData(Op.PatternMatch, @"C:\Windows\System32", @"^c:\\windows", true, R.True)]
        [InlineData(Op.PatternMatch, "abc", "[", false, R.Error)]
        [InlineData(Op.GreaterThan, "b", "a", false, R.Error)]
        [InlineData(Op.BitwiseAnd, "1", "1", false, R.Error)]
        public void String(Op op, string item, string state, bool ignoreCase, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.String, op, item, state, new CompareOptions { IgnoreCase = ignoreCase }));
        }

        /// <summary>
        /// Values are compared as numbers, so "010" equals 10 and 10 &gt; 9. BitwiseAnd is true
        /// when item &amp; state == state: 6 &amp; 4 = 4 is true, and 1 &amp; 4 = 0 is false.
        /// BitwiseOr is true when item | state == state: 6 | 14 = 14 is true, and 1 | 14 = 15 is
        /// false. 2^64−1 still works, but 2^65 gives Error, as do hex and fractional input.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "10", "010", R.True)]
        [InlineData(Op.NotEqual, "1", "2", R.True)]
        [InlineData(Op.GreaterThan, "10", "9", R.True)]
        [InlineData(Op.GreaterThan, "9", "10", R.False)]
        [InlineData(Op.GreaterThanOrEqual, "5", "5", R.True)]
        [InlineData(Op.LessThan, "-3", "2", R.True)]
        [InlineData(Op.LessThanOrEqual, "6", "5", R.False)]
        [InlineData(Op.BitwiseAnd, "6", "4", R.True)]
        [InlineData(Op.BitwiseAnd, "1", "4", R.False)]
        [InlineData(Op.BitwiseAnd, "18446744073709551615", "255", R.True)]
        [InlineData(Op.BitwiseOr, "6", "14", R.True)]
        [InlineData(Op.BitwiseOr, "1", "14", R.False)]
        [InlineData(Op.Equals, "0x10", "16", R.Error)]
        [InlineData(Op.Equals, "1.5", "1", R.Error)]
        [InlineData(Op.BitwiseAnd, "36893488147419103232", "1", R.Error)]
        [InlineData(Op.PatternMatch, "1", "1", R.Error)]
        public void Int(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Int, op, item, state));
        }

        /// <summary>
        /// Values are compared as numbers, so 1.0 equals 1 and 2.5 equals 2.50. Exponents and the
        /// tokens INF, -INF and NaN are accepted. NaN equals NaN here, unlike IEEE comparison. A
        /// comma as decimal separator and any bitwise operation give Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "1.0", "1", R.True)]
        [InlineData(Op.NotEqual, "2.5", "2.50", R.False)]
        [InlineData(Op.GreaterThan, "1e3", "999.5", R.True)]
        [InlineData(Op.GreaterThanOrEqual, "-0.1", "0", R.False)]
        [InlineData(Op.LessThan, "-INF", "-1E300", R.True)]
        [InlineData(Op.LessThanOrEqual, "INF", "1", R.False)]
        [InlineData(Op.Equals, "NaN", "NaN", R.True)]
        [InlineData(Op.Equals, "1,5", "1.5", R.Error)]
        [InlineData(Op.BitwiseAnd, "1", "1", R.Error)]
        public void Float(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Float, op, item, state));
        }

        /// <summary>
        /// "TRUE", "true" and "1" are all the same value, and "0" matches "false". Other words such
        /// as "yes", and any ordering operation, give Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "TRUE", "1", R.True)]
        [InlineData(Op.Equals, "0", "false", R.True)]
        [InlineData(Op.NotEqual, "true", "False", R.True)]
        [InlineData(Op.Equals, "yes", "true", R.Error)]
        [InlineData(Op.GreaterThan, "1", "0", R.Error)]
        public void Boolean(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Boolean, op, item, state));
        }

        /// <summary>
        /// Hex digits compare case-insensitively, but length counts, so "00" differs from "0000".
        /// An odd number of digits or a non-hex character gives Error, as does any ordering
        /// operation.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "0aFF", "0AFF", R.True)]
        [InlineData(Op.NotEqual, "00", "0000", R.True)]
        [InlineData(Op.Equals, "ABC", "ABC", R.Error)]
        [InlineData(Op.Equals, "GG", "GG", R.Error)]
        [InlineData(Op.GreaterThan, "01", "00", R.Error)]
        public void Binary(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Binary, op, item, state));
        }

        [Theory]
        [InlineData(Op.Equals, "1.2", "1.2.0.0", R.True)]
        [InlineData(Op.Equals, "1-2_3", "1.2.3", R.True)]
        [InlineData(Op.NotEqual, "1.2", "1.2.1", R.True)]
        [InlineData(Op.GreaterThan, "1.10", "1.9", R.True)]
        [InlineData(Op.GreaterThan, "4.23.6", "4.23.6", R.False)]
        [InlineData(Op.GreaterThanOrEqual, "2.0", "10.0", R.False)]
        [InlineData(Op.LessThan, "6.1.7601.17514", "6.1.7601.24545", R.True)]
        [InlineData(Op.LessThanOrEqual, "5.7.23", "5.8.0", R.True)]
        [InlineData(Op.GreaterThan, "1.a", "1.0", R.Error)]
        [InlineData(Op.LessThan, "1..2", "1.3", R.Error)]
        [InlineData(Op.BitwiseAnd, "1", "1", R.Error)]
        // Names, as the file search and SID probes pass them: compared as strings.
        [InlineData(Op.PatternMatch, "setup.exe", @"\.exe$", R.True)]
        [InlineData(Op.NotEqual, "S-1-5-32-544", "S-1-5-32-544", R.False)]
        public void Version(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Version, op, item, state));
        }

        /// <summary>
        /// The leading letter compares first, so B.11.23 &gt; A.03.61.00. Numeric parts ignore
        /// leading zeros, so A.03.61.00 equals A.3.61.0. A shorter revision is lower when the rest
        /// matches: A.03.61 &lt; A.03.61.01. Empty parts and PatternMatch give Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "A.03.61.00", "A.3.61.0", R.True)]
        [InlineData(Op.GreaterThan, "B.11.23", "A.03.61.00", R.True)]
        [InlineData(Op.LessThan, "A.03.61", "A.03.61.01", R.True)]
        [InlineData(Op.LessThanOrEqual, "A.03.62", "A.03.61.01", R.False)]
        [InlineData(Op.Equals, "..", "A.1", R.Error)]
        [InlineData(Op.PatternMatch, "A.1", "A", R.Error)]
        public void FilesetRevision(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Fileset_Revision, op, item, state));
        }

        /// <summary>
        /// The version numbers compare first, so 12.4(2)T &gt; 12.2(31)SB2. The number in
        /// parentheses compares numerically, so 4 &lt; 31. The numeric tail of the train suffix is
        /// compared as a number, so SB2 &lt; SB10. An empty item and set operations give Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "15.0(1)M", "15.0(1)M", R.True)]
        [InlineData(Op.LessThan, "12.2(31)SB2", "12.2(31)SB10", R.True)]
        [InlineData(Op.GreaterThan, "12.4(2)T", "12.2(31)SB2", R.True)]
        [InlineData(Op.GreaterThanOrEqual, "12.2(4)", "12.2(31)", R.False)]
        [InlineData(Op.Equals, "", "12.2", R.Error)]
        [InlineData(Op.SubsetOf, "12.2", "12.2", R.Error)]
        public void IosVersion(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Ios_Version, op, item, state));
        }

        /// <summary>
        /// A missing epoch is 0, and the epoch dominates, so 1:1.0 &gt; 0:2.0. For rpm, "~" sorts
        /// below the end of the string, "^" sorts above it, and letters sort below digits, so 1.0a
        /// &lt; 1.0.1. Release 1 is below 1.el8. A non-numeric epoch, an empty version or
        /// PatternMatch gives Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "0:1.0-1", "1.0-1", AlgorithmType.Default, R.True)]
        [InlineData(Op.GreaterThan, "1:1.0-1", "0:2.0-1", AlgorithmType.Rpm, R.True)]
        [InlineData(Op.GreaterThan, "0:1.10-1", "0:1.9-1", AlgorithmType.Default, R.True)]
        [InlineData(Op.LessThan, "0:1.0~rc1-1", "0:1.0-1", AlgorithmType.Rpm, R.True)]
        [InlineData(Op.GreaterThan, "0:1.0^git1-1", "0:1.0-1", AlgorithmType.Rpm, R.True)]
        [InlineData(Op.LessThan, "0:1.0a-1", "0:1.0.1-1", AlgorithmType.Rpm, R.True)]
        [InlineData(Op.GreaterThanOrEqual, "0:2.0-1", "0:2.0-1.el8", AlgorithmType.Rpm, R.False)]
        [InlineData(Op.LessThanOrEqual, "0:2.0-1", "0:2.0-1", AlgorithmType.Rpm, R.True)]
        // Separators: rpmvercmp skips them, dpkg orders them. A missing release: below any for rpm, "0" for dpkg.
        [InlineData(Op.Equals, "1.0-1", "1_0-1", AlgorithmType.Rpm, R.True)]
        [InlineData(Op.Equals, "1.0-1", "1_0-1", AlgorithmType.Dpkg, R.False)]
        [InlineData(Op.NotEqual, "1.0", "1.0-0", AlgorithmType.Rpm, R.True)]
        [InlineData(Op.NotEqual, "1.0", "1.0-0", AlgorithmType.Dpkg, R.False)]
        [InlineData(Op.Equals, "x:1.0-1", "1.0-1", AlgorithmType.Default, R.Error)]
        [InlineData(Op.Equals, "0:-1", "0:1-1", AlgorithmType.Default, R.Error)]
        [InlineData(Op.PatternMatch, "0:1-1", "1", AlgorithmType.Default, R.Error)]
        public void EvrString(Op op, string item, string state, AlgorithmType algorithm, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Evr_String, op, item, state, new CompareOptions { AlgorithmType = algorithm }));
        }

        /// <summary>
        /// The epoch is numeric ("01" = 1), and a missing revision equals "-0". "~" sorts before
        /// the end, and the epoch outranks the version. In dpkg order letters sort before "+", so
        /// 1.0a &lt; 1.0+. Numbers compare as numbers, so 2.30 &gt; 2.4. A non-numeric epoch and
        /// case-insensitive operations give Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "01:1.0", "1:1.0-0", R.True)]
        [InlineData(Op.LessThan, "1.0~rc1-1", "1.0-1", R.True)]
        [InlineData(Op.GreaterThan, "1:0.1-1", "2.0-1", R.True)]
        [InlineData(Op.LessThan, "1.0-1", "1.0-1ubuntu1", R.True)]
        [InlineData(Op.LessThan, "1.0a", "1.0+", R.True)]
        [InlineData(Op.GreaterThanOrEqual, "2.30-1", "2.4-1", R.True)]
        [InlineData(Op.NotEqual, "1.0-1", "1_0-1", R.True)]
        [InlineData(Op.Equals, "1.0", "a:1.0", R.Error)]
        [InlineData(Op.CaseInsensitiveEquals, "1.0", "1.0", R.Error)]
        public void DebianEvrString(Op op, string item, string state, R expected)
        {
            // The datatype fixes the algorithm: an rpm option changes nothing.
            Assert.Equal(expected, Run(DatatypeEnumeration.Debian_Evr_String, op, item, state, new CompareOptions { AlgorithmType = AlgorithmType.Rpm }));
        }

        [Theory]
        [InlineData(Op.Equals, "10.0.0.10", "10.0.0.010", R.True)]
        [InlineData(Op.Equals, "192.168.1.7/24", "192.168.1.0/255.255.255.0", R.True)]
        [InlineData(Op.Equals, "192.168.1.0/24", "192.168.1.0", R.False)]
        [InlineData(Op.NotEqual, "192.168.1.0/24", "192.168.1.0", R.True)]
        [InlineData(Op.GreaterThan, "200.0.0.1", "10.0.0.1", R.True)]
        [InlineData(Op.GreaterThanOrEqual, "10.0.0.1", "10.0.0.2", R.False)]
        [InlineData(Op.LessThan, "9.255.255.255", "10.0.0.0", R.True)]
        [InlineData(Op.LessThanOrEqual, "10.1.0.0/16", "10.1.255.255/16", R.True)]
        [InlineData(Op.GreaterThan, "10.0.0.0/8", "10.0.0.0/16", R.Error)]
        [InlineData(Op.SubsetOf, "10.1.2.0/24", "10.0.0.0/8", R.True)]
        [InlineData(Op.SubsetOf, "10.1.0.0/16", "10.1.0.0/24", R.False)]
        [InlineData(Op.SubsetOf, "11.0.0.0/24", "10.0.0.0/8", R.False)]
        [InlineData(Op.SupersetOf, "10.0.0.0/8", "10.1.2.3", R.True)]
        [InlineData(Op.Equals, "256.0.0.1", "1.2.3.4", R.Error)]
        [InlineData(Op.Equals, "10.0.0.0/33", "10.0.0.0", R.Error)]
        [InlineData(Op.Equals, "10.0.0.0/255.0.255.0", "10.0.0.0", R.Error)]
        [InlineData(Op.Equals, "10.0.0.1", "::1", R.Error)]
        [InlineData(Op.PatternMatch, "10.0.0.1", "10", R.Error)]
        public void Ipv4Address(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Ipv4_Address, op, item, state));
        }

        /// <summary>
        /// Zero compression, letter case and leading zeros are normalised, and a prefix masks host
        /// bits, so 2001:db8::1/32 equals 2001:db8::/32. Ordering is numeric (fe80 &gt; 2001), but
        /// it gives Error when prefix lengths differ. A prefix above 128 or a prefix written as a
        /// mask gives Error.
        /// </summary>
        [Theory]
        [InlineData(Op.Equals, "2001:db8::1", "2001:0DB8:0:0:0:0:0:1", R.True)]
        [InlineData(Op.Equals, "2001:db8::1/32", "2001:db8::/32", R.True)]
        [InlineData(Op.GreaterThan, "fe80::1", "2001:db8::1", R.True)]
        [InlineData(Op.LessThan, "2001:db8::/32", "2001:db8::/48", R.Error)]
        [InlineData(Op.SubsetOf, "2001:db8:1::/48", "2001:db8::/32", R.True)]
        [InlineData(Op.SupersetOf, "2001:db8:1::/48", "2001:db8::/32", R.False)]
        [InlineData(Op.Equals, "2001:db8::/129", "2001:db8::", R.Error)]
        [InlineData(Op.Equals, "2001:db8::/ffff::", "2001:db8::", R.Error)]
        public void Ipv6Address(Op op, string item, string state, R expected)
        {
            Assert.Equal(expected, Run(DatatypeEnumeration.Ipv6_Address, op, item, state));
        }

        [Fact]
        public void Record_HasNoValueComparison()
        {
            // Record values are never compared directly, so even equal strings give Error.
            Assert.Equal(R.Error, Run(DatatypeEnumeration.Record, Op.Equals, "a", "a"));
        }
    }
}
