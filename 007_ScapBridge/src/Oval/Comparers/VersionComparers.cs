using System;
using System.Text.RegularExpressions;
using Scap.Bridge.Oval.Model;

namespace Scap.Bridge.Oval.Comparers
{
    /// <summary>
    /// version: non-negative integers, each pair split by one non-digit character ("1.2-3"); compared
    /// component by component, the shorter padded with zeros. Equals, not equal and the orderings.
    /// The file search and the SID probes also use this comparer on names, so pattern match and the case
    /// insensitive operations, and equals / not equal where a value is no version, compare as strings.
    /// </summary>
    public class VersionComparer : Comparer
    {
        private static readonly Regex Shape = new Regex("^[0-9]+(?:[^0-9][0-9]+)*$");
        private static readonly Regex Delimiter = new Regex("[^0-9]");
        private static readonly StrComparer Text = new StrComparer();

        public VersionComparer() : base(DatatypeEnumeration.Version)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            string[] left = Components(actual), right = Components(expected);
            var textual = op == OperationEnumeration.PatternMatch || op == OperationEnumeration.CaseInsensitiveEquals ||
                          op == OperationEnumeration.CaseInsensitiveNotEqual ||
                          (op == OperationEnumeration.Equals || op == OperationEnumeration.NotEqual) && (left == null || right == null);
            if (textual)
            {
                return Text.Compare(op, actual, expected, options);
            }
            if (left == null || right == null)
            {
                throw Invalid(left == null ? actual : expected);
            }
            var cmp = 0;
            for (var i = 0; cmp == 0 && i < Math.Max(left.Length, right.Length); i++)
            {
                cmp = VersionAlgorithms.CompareDigits(i < left.Length ? left[i] : "0", i < right.Length ? right[i] : "0");
            }
            return Relate(op, cmp);
        }

        private static string[] Components(string value)
        {
            var text = value?.Trim();
            return text != null && Shape.IsMatch(text) ? Delimiter.Split(text) : null;
        }
    }

    /// <summary>
    /// fileset_revision (HP-UX, "A.03.61.00"): runs of digits (numerically) and of letters, split by
    /// anything else, compared left to right as rpmvercmp does. Equals, not equal and the orderings.
    /// </summary>
    public class FilesetRevisionComparer : Comparer
    {
        public FilesetRevisionComparer() : base(DatatypeEnumeration.Fileset_Revision)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            return Relate(op, VersionAlgorithms.RpmVerCmp(VersionAlgorithms.Segmented(actual, Invalid), VersionAlgorithms.Segmented(expected, Invalid)));
        }
    }

    /// <summary>
    /// ios_version (Cisco IOS train, "12.2(31)SB2"): compared as fileset_revision is, so "(31)" is the
    /// number 31 and "SB2" the letters SB, then 2. Equals, not equal and the orderings.
    /// </summary>
    public class IosVersionComparer : Comparer
    {
        public IosVersionComparer() : base(DatatypeEnumeration.Ios_Version)
        {
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            return Relate(op, VersionAlgorithms.RpmVerCmp(VersionAlgorithms.Segmented(actual, Invalid), VersionAlgorithms.Segmented(expected, Invalid)));
        }
    }

    /// <summary>
    /// evr_string ("EPOCH:VERSION-RELEASE", a missing epoch is 0): the epochs numerically, then version
    /// and release by rpmvercmp, or by the dpkg algorithm when <see cref="CompareOptions.AlgorithmType"/>
    /// is Dpkg. Equals, not equal and the orderings.
    /// </summary>
    public class EvrStringComparer : Comparer
    {
        public EvrStringComparer() : this(DatatypeEnumeration.Evr_String)
        {
        }

        protected EvrStringComparer(DatatypeEnumeration datatype) : base(datatype)
        {
        }

        protected virtual bool IsDpkg(CompareOptions options)
        {
            return options.AlgorithmType == AlgorithmType.Dpkg;
        }

        protected override bool Apply(OperationEnumeration op, string actual, string expected, CompareOptions options)
        {
            Func<string, string, int> compare = IsDpkg(options) ? VersionAlgorithms.DpkgVerRevCmp : VersionAlgorithms.RpmVerCmp;
            string[] left = Split(actual), right = Split(expected);
            var cmp = VersionAlgorithms.CompareDigits(left[0], right[0]);
            if (cmp == 0)
            {
                cmp = compare(left[1], right[1]);
            }
            if (cmp == 0)
            {
                cmp = compare(left[2], right[2]);
            }
            return Relate(op, cmp);
        }

        /// <summary>Epoch (0 when missing), version and release (empty when missing).</summary>
        private string[] Split(string value)
        {
            var text = value?.Trim() ?? "";
            var colon = text.IndexOf(':');
            var epoch = colon < 0 ? "0" : text.Substring(0, colon);
            var rest = text.Substring(colon + 1);
            var dash = rest.LastIndexOf('-');
            var version = dash < 0 ? rest : rest.Substring(0, dash);
            if (!Regex.IsMatch(epoch, "^[0-9]+$") || version.Length == 0)
            {
                throw Invalid(value);
            }
            return new[] { epoch, version, dash < 0 ? "" : rest.Substring(dash + 1) };
        }
    }

    /// <summary>
    /// debian_evr_string ("EPOCH:UPSTREAM_VERSION-DEBIAN_REVISION"): always the dpkg algorithm
    /// (Debian Policy 5.6.12). Equals, not equal and the orderings.
    /// </summary>
    public class DebianEvrStringComparer : EvrStringComparer
    {
        public DebianEvrStringComparer() : base(DatatypeEnumeration.Debian_Evr_String)
        {
        }

        protected override bool IsDpkg(CompareOptions options)
        {
            return true;
        }
    }

    /// <summary>
    /// The version orderings: rpmvercmp (librpm) and verrevcmp (dpkg).
    /// </summary>
    internal static class VersionAlgorithms
    {
        /// <summary>Compares two strings of digits as numbers of any size.</summary>
        public static int CompareDigits(string a, string b)
        {
            a = a.TrimStart('0');
            b = b.TrimStart('0');
            return a.Length != b.Length ? a.Length.CompareTo(b.Length) : Math.Sign(string.CompareOrdinal(a, b));
        }

        /// <summary>The value itself when it holds a letter or digit, else the exception.</summary>
        public static string Segmented(string value, Func<string, Exception> invalid)
        {
            var text = value?.Trim();
            if (string.IsNullOrEmpty(text) || !Regex.IsMatch(text, "[0-9A-Za-z]"))
            {
                throw invalid(value);
            }
            return text;
        }

        /// <summary>
        /// rpmvercmp: separators are skipped; digit runs compare numerically, letter runs by code, and a
        /// digit run is newer than a letter run; "~" sorts before anything, even the end, and "^" after the
        /// end but before anything else; when one side runs out the longer one is newer.
        /// </summary>
        public static int RpmVerCmp(string a, string b)
        {
            if (string.Equals(a, b, StringComparison.Ordinal))
            {
                return 0;
            }
            int i = 0, j = 0;
            while (i < a.Length || j < b.Length)
            {
                while (i < a.Length && !IsAlnum(a[i]) && a[i] != '~' && a[i] != '^')
                {
                    i++;
                }
                while (j < b.Length && !IsAlnum(b[j]) && b[j] != '~' && b[j] != '^')
                {
                    j++;
                }
                char x = At(a, i), y = At(b, j);
                if (x == '~' || y == '~')
                {
                    if (x != '~')
                    {
                        return 1;
                    }
                    if (y != '~')
                    {
                        return -1;
                    }
                    i++;
                    j++;
                    continue;
                }
                if (x == '^' || y == '^')
                {
                    if (i == a.Length)
                    {
                        return -1;
                    }
                    if (j == b.Length)
                    {
                        return 1;
                    }
                    if (x != '^')
                    {
                        return 1;
                    }
                    if (y != '^')
                    {
                        return -1;
                    }
                    i++;
                    j++;
                    continue;
                }
                if (i == a.Length || j == b.Length)
                {
                    break;
                }
                var numeric = IsDigit(x);
                int si = i, sj = j;
                while (i < a.Length && (numeric ? IsDigit(a[i]) : IsAlpha(a[i])))
                {
                    i++;
                }
                while (j < b.Length && (numeric ? IsDigit(b[j]) : IsAlpha(b[j])))
                {
                    j++;
                }
                if (j == sj)
                {
                    return numeric ? 1 : -1;
                }
                string sa = a.Substring(si, i - si), sb = b.Substring(sj, j - sj);
                var cmp = numeric ? CompareDigits(sa, sb) : Math.Sign(string.CompareOrdinal(sa, sb));
                if (cmp != 0)
                {
                    return cmp;
                }
            }
            if (i >= a.Length && j >= b.Length)
            {
                return 0;
            }
            return i >= a.Length ? -1 : 1;
        }

        /// <summary>
        /// dpkg verrevcmp: alternately a non-digit part, compared character by character with "~" lowest,
        /// then the end, then letters, then other characters; and a digit part, compared numerically.
        /// </summary>
        public static int DpkgVerRevCmp(string a, string b)
        {
            int i = 0, j = 0;
            while (i < a.Length || j < b.Length)
            {
                while ((i < a.Length && !IsDigit(a[i])) || (j < b.Length && !IsDigit(b[j])))
                {
                    int x = Order(At(a, i)), y = Order(At(b, j));
                    if (x != y)
                    {
                        return Math.Sign(x - y);
                    }
                    i++;
                    j++;
                }
                int si = i, sj = j;
                while (IsDigit(At(a, i)))
                {
                    i++;
                }
                while (IsDigit(At(b, j)))
                {
                    j++;
                }
                var cmp = CompareDigits(a.Substring(si, i - si), b.Substring(sj, j - sj));
                if (cmp != 0)
                {
                    return cmp;
                }
            }
            return 0;
        }

        private static int Order(char c)
        {
            return IsDigit(c) ? 0 : IsAlpha(c) ? c : c == '~' ? -1 : c == '\0' ? 0 : c + 256;
        }

        private static char At(string s, int i)
        {
            return i < s.Length ? s[i] : '\0';
        }

        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }

        private static bool IsAlpha(char c)
        {
            return c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z';
        }

        private static bool IsAlnum(char c)
        {
            return IsDigit(c) || IsAlpha(c);
        }
    }
}
