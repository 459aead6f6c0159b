/*
 * Translates a glob pattern into an anchored regular-expression string in a single pass over the
 * pattern, tracking bracket nesting and using Next and Previous to inspect neighbouring
 * characters. The static ToRegex builds an instance and calls the instance method. With IsWindows
 * set, wildcards may cross separators; otherwise they stay inside one path segment and cannot
 * match a leading dot.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace Scap.Logic.VarProcessor
{
    internal class Glob
    {
        public Glob() { }

        public Glob(string globPattern, bool isWindows, bool noEscape)
        {
            GlobPattern = globPattern;
            IsWindows = isWindows;
            // The separator comes from the running platform's Path constants: the primary one for
            // Windows patterns, the alternate one otherwise.
            DirectoryPathSeparator = isWindows ? Path.DirectorySeparatorChar : Path.AltDirectorySeparatorChar;
            NoEscape = noEscape;
        }

        public string GlobPattern { get; set; }

        public char DirectoryPathSeparator { get; set; }

        public bool NoEscape { get; set; }

        public bool IsWindows { get; set; }

        private static readonly char[] GlobChars = { '*', '?', '[', ']' };

        /// <summary>
        /// Outside brackets these are prefixed with a backslash so they match literally; the space
        /// is included.
        /// </summary>
        private static readonly HashSet<char> RegexChars = new HashSet<char>("\\.*+?|{}[]()^$# ".ToCharArray());

        private const char ESCAPE_CHAR = '\\';

        public static string ToRegex(string globPattern, bool isWindows, bool noEscape)
        {
            return new Glob(globPattern, isWindows, noEscape).ToRegex();
        }

        public string ToRegex()
        {
            // For a '/' separator these are "[^/]" (one in-segment character), "[^./]" (the same,
            // but not a dot) and a lookahead that rejects a leading dot.
            string nonSeparator = $"[^{DirectoryPathSeparator}]";
            string startOnly = $"[^.{DirectoryPathSeparator}]";
            string notEmpty = "(?=[^.])";

            // While above zero, wildcards and regex characters are copied unchanged.
            int bracketDepth = 0;
            var sb = new StringBuilder();
            sb.Append('^');

            for (int i = 0; i < GlobPattern.Length; ++i)
            {
                if (GlobPattern[i] == ESCAPE_CHAR)
                {
                    if (Next(i, GlobChars) && !NoEscape && bracketDepth <= 0)
                    {
                        // The backslash and the escaped glob character are copied together and
                        // skipped, so "\*" stays a literal star.
                        sb.Append(GlobPattern[i]);

                        if (i < GlobPattern.Length)
                        {
                            sb.Append(GlobPattern[i + 1]);
                        }

                        i++;
                        continue;
                    }
                    // Together with the append at the end of the loop, this doubles a backslash
                    // that escapes nothing, so it matches a literal backslash.
                    sb.Append(ESCAPE_CHAR);
                }
                else if (GlobPattern[i] == '[' || GlobPattern[i] == '{')
                {
                    bracketDepth++;

                    // "[!" negates the class, as "[^" does in a regex.
                    if (GlobPattern[i] == '[' && Next(i, "!"))
                    {
                        sb.Append("[^");
                        i++;
                        continue;
                    }
                }
                else if (GlobPattern[i] == ']' || GlobPattern[i] == '}')
                {
                    bracketDepth--;
                }
                else if (GlobPattern[i] == '*' && bracketDepth == 0)
                {
                    if (IsWindows)
                    {
                        sb.Append(".*");
                        continue;
                    }

                    // With a '/' separator, "*.txt" becomes "^(?=[^.])[^/]*\.txt$", which rejects
                    // ".a.txt".
                    if (i == 0 || Previous(i, DirectoryPathSeparator))
                    {
                        sb.Append(notEmpty);
                    }

                    sb.Append($"{nonSeparator}*");
                    continue;
                }
                else if (GlobPattern[i] == '?' && bracketDepth == 0)
                {
                    if (IsWindows)
                    {
                        sb.Append(".");
                        continue;
                    }

                    // At the start, or after a separator or backslash, '?' cannot match a dot.
                    sb.Append(i == 0 || Previous(i, new[] { DirectoryPathSeparator, ESCAPE_CHAR }) ? startOnly : nonSeparator);
                    continue;
                }
                else if (RegexChars.Contains(GlobPattern[i]) && bracketDepth == 0)
                {
                    sb.Append(ESCAPE_CHAR);
                }

                sb.Append(GlobPattern[i]);
            }

            // '[' and '{' share one counter, so any imbalance between openers and closers is
            // rejected.
            if (bracketDepth != 0)
            {
                throw new Exception($"Invalid glob pattern '{GlobPattern}'. Check brackets.");
            }

            sb.Append('$');
            return sb.ToString();
        }

        private bool Next(int inx, IEnumerable<char> specificChars)
        {
            // False at the last index, so a trailing backslash is never treated as an escape.
            if (inx < 0 || inx >= GlobPattern.Length - 1)
            {
                return false;
            }

            return specificChars.Any(sc => GlobPattern[inx + 1] == sc);
        }

        private bool Previous(int inx, char specificChar)
        {
            if (inx <= 0 || inx >= GlobPattern.Length)
            {
                return false;
            }

            return GlobPattern[inx - 1] == specificChar;
        }

        private bool Previous(int inx, IEnumerable<char> specificChars)
        {
            if (inx <= 0 || inx >= GlobPattern.Length)
            {
                return false;
            }

            return specificChars.Any(sc => GlobPattern[inx - 1] == sc);
        }
    }
}
