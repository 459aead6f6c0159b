/*
 * Tests the file-system and registry fixation executor. An XML request made of path and key
 * elements is parsed into parameters, executed, and turned back into XML. In the result, file
 * elements carry a path plus either a hash or an error, and key elements carry value elements or
 * an error. The constructor creates a.txt and sub/c.txt containing "abc" and b.log containing "x".
 * Tests that need the registry create the key themselves. A missing path, a missing key, an
 * unknown hive and an unknown algorithm are all reported in error attributes rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Check.R.Crawlers.Fix;
using Check.R.Crawlers.Fix.Hashing;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests.Fixation
{
    /// <summary>
    /// Fixate over a temporary folder and a temporary HKEY_CURRENT_USER key, both removed after
    /// each test. Hashes are checked against the published test vectors for "abc".
    /// </summary>
    public class FixationTests : IDisposable
    {
        const string AbcMd5 = "900150983cd24fb0d6963f7d28e17f72";
        const string AbcSha256 = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";

        readonly string _dir = Path.Combine(Path.GetTempPath(), "fix-" + Guid.NewGuid().ToString("N"));
        readonly string _subKey = @"Software\SecurityTests-fix-" + Guid.NewGuid().ToString("N");

        public FixationTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "sub"));
            File.WriteAllText(Path.Combine(_dir, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(_dir, "b.log"), "x");
            File.WriteAllText(Path.Combine(_dir, "sub", "c.txt"), "abc");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
            // Passing false makes the delete silent when no test created the key.
            Registry.CurrentUser.DeleteSubKeyTree(_subKey, false);
        }

        static XElement Fixate(string request)
        {
            return FileSystemAndRegistryFixationExecutor.New.Fixate(XElement.Parse(request).ToFixationParameters()).ToXml();
        }

        static string Hash(XElement result, string path)
        {
            // Single throws unless exactly one file element has this path, so each file must
            // appear only once.
            return (string)result.Elements("file").Single(f => (string)f.Attribute("path") == path).Attribute("hash");
        }

        [Fact]
        public void Fixate_RecordsFileHashesAndKeyValues_AndSeesAChangedFile()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_subKey))
            {
                key.SetValue("Name", "agent");
                // A DWord of −1 is stored as 32 set bits, and the result reports it unsigned as
                // 4294967295.
                key.SetValue("Count", -1, RegistryValueKind.DWord);
                key.SetValue("Data", new byte[] { 1, 0xab }, RegistryValueKind.Binary);
            }
            // The path element has neither a mask nor a recursive attribute. The count of two
            // below, a.txt and b.log, shows that every file at the top level is taken and sub is
            // not entered.
            var request = $@"<fixation><path path=""{_dir}"" algorithm=""sha256""/><key path=""HKEY_CURRENT_USER\{_subKey}""/></fixation>";
            var file = Path.Combine(_dir, "a.txt");

            var result = Fixate(request);

            Assert.Equal(AbcSha256, Hash(result, file));
            Assert.Equal(2, result.Elements("file").Count());
            var values = result.Element("key").Elements("value").ToDictionary(v => (string)v.Attribute("name"));
            Assert.Equal("agent", values["Name"].Value);
            Assert.Equal("String", (string)values["Name"].Attribute("kind"));
            Assert.Equal("4294967295", values["Count"].Value);
            // Binary values are written as lowercase hex, two digits per byte.
            Assert.Equal("01ab", values["Data"].Value);

            File.WriteAllText(file, "abd");
            // The same request is run again after the content changes, and the hash must differ.
            Assert.NotEqual(AbcSha256, Hash(Fixate(request), file));
        }

        [Fact]
        public void GetRegisteredHashers_ListsDotNetAlgorithms()
        {
            // The list must match exactly, including this order.
            Assert.Equal(new[] { "MD5", "SHA1", "SHA256", "SHA512" }, HasherFactory.GetRegisteredHashers().ToArray());
        }

        [Fact]
        public void Fixate_MissingPathAndKey_AreRecordedAsErrors()
        {
            var missing = Path.Combine(_dir, "none");
            var result = Fixate($@"<fixation><path path=""{missing}"" algorithm=""MD5""/><key path=""HKEY_CURRENT_USER\{_subKey}\none""/><key path=""HKEY_NOWHERE\x""/></fixation>");

            // A missing path still yields one file element, with an error and no hash.
            Assert.Equal("Path not found.", (string)result.Element("file").Attribute("error"));
            Assert.Null(result.Element("file").Attribute("hash"));
            // Key errors appear in request order, and the unknown-hive message names the hive it
            // could not resolve.
            Assert.Equal(new[] { "Key not found.", "Unknown hive 'HKEY_NOWHERE'." }, result.Elements("key").Select(k => (string)k.Attribute("error")));
        }

        [Fact]
        public void Fixate_UnknownAlgorithm_IsRecordedAsError()
        {
            // Algorithm names are looked up among the registered hashers, and lowercase "sha256"
            // works in the first test. CRC32 is not registered, so the error lands on the file
            // element.
            var result = Fixate($@"<fixation><path path=""{_dir}"" algorithm=""CRC32""/></fixation>");

            Assert.Equal("Unknown hash algorithm 'CRC32'.", (string)result.Element("file").Attribute("error"));
        }

        [Theory]
        [InlineData("false", 1)]
        [InlineData("true", 2)]
        public void Fixate_MaskAndRecursion_SelectFiles(string recursive, int count)
        {
            // The mask drops b.log. Without recursion only a.txt is hashed; with recursion
            // sub/c.txt is added. Both hold "abc", so every hash must equal the MD5 vector.
            var result = Fixate($@"<fixation><path path=""{_dir}"" algorithm=""MD5"" mask=""*.txt"" recursive=""{recursive}""/></fixation>");

            Assert.Equal(count, result.Elements("file").Count());
            Assert.All(result.Elements("file"), f => Assert.Equal(AbcMd5, (string)f.Attribute("hash")));
        }
    }
}
