using System;
using System.Text.RegularExpressions;
using Scap.Logic.VarProcessor;
using Xunit;

namespace Security.Tests.Logic
{
    /// <summary>
    /// glob_to_regex conversion, checked by what the produced regex matches.
    /// </summary>
    public class GlobTests
    {
        [Theory]
        // [!...] negates the class.
        [InlineData("[!a]*", false, false, "b.txt", true)]
        [InlineData("[!a]*", false, false, "a.txt", false)]
        // Unix: '*' and '?' stay inside one path segment and skip a leading dot.
        [InlineData("/etc/*.conf", false, false, "/etc/x.conf", true)]
        [InlineData("/etc/*.conf", false, false, "/etc/d/x.conf", false)]
        [InlineData("/etc/*.conf", false, false, "/etc/.x.conf", false)]
        [InlineData("/tmp/?.log", false, false, "/tmp/a.log", true)]
        [InlineData("/tmp/?.log", false, false, "/tmp/ab.log", false)]
        [InlineData("?x", false, false, ".x", false)]
        // Windows: '*' and '?' match any character, separators and a leading dot included.
        [InlineData(@"C:\Windows\*.dll", true, true, @"C:\Windows\System32\k.dll", true)]
        [InlineData("*", true, false, ".profile", true)]
        [InlineData("?x", true, false, ".x", true)]
        // A backslash escapes a glob character unless glob_noescape is set.
        [InlineData(@"a\*b", false, false, "a*b", true)]
        [InlineData(@"a\*b", false, false, "axb", false)]
        [InlineData(@"a\*b", false, true, @"a\xb", true)]
        [InlineData(@"C:\Windows\*.dll", true, false, @"C:\Windows\k.dll", false)]
        public void ToRegex_Matches(string glob, bool isWindows, bool noEscape, string input, bool expected)
        {
            Assert.Equal(expected, Regex.IsMatch(input, Glob.ToRegex(glob, isWindows, noEscape)));
        }

        [Fact]
        public void ToRegex_UnbalancedBracket_Throws()
        {
            Assert.Throws<Exception>(() => Glob.ToRegex("[ab", false, false));
        }
    }
}
