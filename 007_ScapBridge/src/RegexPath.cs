using System;
using System.Text;

namespace Scap.Bridge
{
    /// <summary>
    /// A path pattern (regular expression) and the literal prefix every match starts with, so that
    /// a search can start at the deepest known folder or key instead of the root.
    /// </summary>
    public class RegexPath
    {
        private const string MetaChars = "^$.|?*+()[]{}";
        private const string Quantifiers = "?*+{";

        private RegexPath(string pattern, string constant)
        {
            Pattern = pattern;
            Constant = constant;
        }

        /// <summary>
        /// The pattern as given.
        /// </summary>
        public string Pattern { get; }

        /// <summary>
        /// The text every match begins with, unescaped ("^C:\\Windows\\.*\.dll$" gives "C:\Windows\");
        /// empty when the pattern is not anchored, has a top-level alternation, or isRootedConstant
        /// rejects the prefix.
        /// </summary>
        public string Constant { get; }

        public static RegexPath Parse(string pattern, Func<string, bool> isRootedConstant)
        {
            var constant = new StringBuilder();
            if (pattern.StartsWith("^") && !HasTopLevelAlternation(pattern))
            {
                var i = 1;
                while (i < pattern.Length)
                {
                    var c = pattern[i];
                    int next;
                    if (c == '\\')
                    {
                        // An escaped letter or digit is a class or back reference (\d, \w, \1), not a literal.
                        if (i + 1 >= pattern.Length || char.IsLetterOrDigit(pattern[i + 1]))
                            break;
                        c = pattern[i + 1];
                        next = i + 2;
                    }
                    else if (MetaChars.IndexOf(c) >= 0)
                        break;
                    else
                        next = i + 1;

                    // A quantified character may be absent or repeated, so the prefix ends before it.
                    if (next < pattern.Length && Quantifiers.IndexOf(pattern[next]) >= 0)
                        break;
                    constant.Append(c);
                    i = next;
                }
            }

            var text = constant.ToString();
            if (isRootedConstant != null && !isRootedConstant(text))
                text = string.Empty;
            return new RegexPath(pattern, text);
        }

        private static bool HasTopLevelAlternation(string pattern)
        {
            var depth = 0;
            var inClass = false;
            for (var i = 0; i < pattern.Length; i++)
            {
                switch (pattern[i])
                {
                    case '\\':
                        i++;
                        break;
                    case '[':
                        inClass = true;
                        break;
                    case ']':
                        inClass = false;
                        break;
                    case '(':
                        if (!inClass) depth++;
                        break;
                    case ')':
                        if (!inClass) depth--;
                        break;
                    case '|':
                        if (!inClass && depth == 0) return true;
                        break;
                }
            }
            return false;
        }
    }
}
