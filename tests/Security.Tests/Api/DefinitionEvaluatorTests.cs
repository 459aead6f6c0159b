/*
 * Runs the OVAL definition evaluator end to end against a temporary folder. The folder holds two
 * small config files, and the definitions come from a test data file whose "{dir}" placeholder is
 * replaced by that folder. The first test checks that loading from a path, from XmlReaders, or
 * from a prebuilt OvalDocument gives the same five results. The second test saves the
 * system-characteristics and results documents, inspects their contents, and then loads again with
 * the saved sc file to check that the results match. xUnit creates one instance per test, so the
 * constructor and Dispose bracket every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using Scap.Api;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Schema;
using Xunit;

namespace Security.Tests.Api
{
    /// <summary>
    /// DefinitionEvaluator as the agent drives it: load, collect on this machine, evaluate, save.
    /// </summary>
    public class DefinitionEvaluatorTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder under the temp path, so parallel or repeated runs never share files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "e2e-" + Guid.NewGuid().ToString("N"));
        private readonly string _defs;
        private readonly string _vars;

        public DefinitionEvaluatorTests()
        {
            Directory.CreateDirectory(_dir);
            // These key=value lines are the on-disk data the definitions are collected and
            // evaluated against.
            File.WriteAllText(Path.Combine(_dir, "a.conf"), "a=on\nb=on");
            File.WriteAllText(Path.Combine(_dir, "b.conf"), "c=on\nd=comment");
            _defs = Path.Combine(_dir, "definitions.xml");
            // Replacing "{dir}" makes every path inside the definitions point at this instance's
            // folder.
            File.WriteAllText(_defs, File.ReadAllText(DataPath("e2e-definitions.xml")).Replace("{dir}", _dir));
            // The variables file is used as it is, straight from the data folder.
            _vars = DataPath("e2e-variables.xml");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// These are compared in the order Evaluate returns its values: five definitions, with only
        /// the fifth false.
        /// </summary>
        private static readonly ResultEnumeration[] Expected =
        {
            ResultEnumeration.True, ResultEnumeration.True, ResultEnumeration.True, ResultEnumeration.True, ResultEnumeration.False
        };

        [Fact]
        public void Evaluate_FromFileReaderAndDocument_GivesTheSameResults()
        {
            var fromFile = new DefinitionEvaluator(new Ns(_dir));
            fromFile.Load(_defs, null, ValidationKind.VerifyLinks, _vars);
            Assert.Equal(Expected, fromFile.Evaluate().Values.ToArray());

            var fromReader = new DefinitionEvaluator(new Ns(_dir));
            // Both readers are disposed as soon as Load returns, before Evaluate is called.
            using (var reader = XmlReader.Create(_defs))
            using (var extVars = XmlReader.Create(_vars))
            {
                fromReader.Load(reader, null, extVars);
            }
            Assert.Equal(Expected, fromReader.Evaluate().Values.ToArray());

            var fromDocument = new DefinitionEvaluator(new Ns(_dir));
            fromDocument.Load(OvalDocument.Load(_defs, _vars, null), null);
            Assert.Equal(Expected, fromDocument.Evaluate().Values.ToArray());
        }

        [Fact]
        public void Documents_AreSavedAndTheCachedScGivesTheSameResults()
        {
            var evaluator = new DefinitionEvaluator(new Ns(_dir));
            evaluator.Load(_defs, null, ValidationKind.None, _vars);
            // The documents are fetched only after Evaluate has run.
            evaluator.Evaluate();

            var sc = evaluator.GetOvalScDocument(null);
            var results = evaluator.GetOvalResultsDocument(null);
            sc.Save(Path.Combine(_dir, "sc.xml"));
            results.Save(Path.Combine(_dir, "results.xml"));
            // The overload taking true writes the file that is later searched as text for a
            // definition id.
            results.Save(Path.Combine(_dir, "results.html"), true);

            XNamespace indSc = Ns.IndSc;
            // At least one collected subexpression item must have the value "on", which the config
            // files supply.
            Assert.Contains(XDocument.Load(Path.Combine(_dir, "sc.xml")).Descendants(indSc + "subexpression"), e => e.Value == "on");
            var definitions = XDocument.Load(Path.Combine(_dir, "results.xml")).Descendants(Ns.OvalRes + "definition").ToList();
            // The saved result for def:5 must be "false", matching the last entry of Expected.
            Assert.Equal("false", definitions.Single(d => (string)d.Attribute("definition_id") == "oval:e2e:def:5").Attribute("result").Value);
            Assert.Contains("oval:e2e:def:2", File.ReadAllText(Path.Combine(_dir, "results.html")));

            var cached = new DefinitionEvaluator(new Ns(_dir));
            // This load also takes the sc.xml saved above, and its results must still equal
            // Expected.
            cached.Load(_defs, Path.Combine(_dir, "sc.xml"), false, ValidationKind.None, _vars);
            Assert.Equal(Expected, cached.Evaluate().Values.ToArray());
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time with this source file's path, so Data is
        /// found next to the Api folder. For example,
        /// .../Security.Tests/Api/DefinitionEvaluatorTests.cs resolves to
        /// .../Security.Tests/Data/e2e-variables.xml.
        /// </summary>
        private static string DataPath(string name, [CallerFilePath] string source = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "Data", name));
        }
    }
}
