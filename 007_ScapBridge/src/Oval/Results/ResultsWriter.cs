/*
 * Builds the oval_results element for a document whose definitions and tests are already
 * evaluated. Write asks the directives, by each definition's class and result, whether to report
 * it and in full, then adds thin entries for definitions that full ones extend and collects the
 * tests that full criteria reference. Only those definitions and tests are written, next to the
 * given system-characteristics element sc, under a root that also holds the generator, the default
 * and per-class directives and, when asked, a copy of the source definitions. Thin definitions
 * carry no criteria and pull in no tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Directives;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Results;
using Scap.Bridge.Oval.Schema;

namespace Scap.Bridge.Oval.Results
{
    /// <summary>
    /// Writes the oval_results document of an evaluated OvalDocument, as its directives say.
    /// </summary>
    internal static class ResultsWriter
    {
        private static readonly XNamespace Res = Ns.OvalRes;

        public static XElement Write(OvalDocument document, bool includeSource, XElement sc)
        {
            var directives = document.Directives;
            // Reported definitions, true when in full. A full definition's extended definitions are
            // written too (thin unless reported), as the results schema's keys require.
            var written = new Dictionary<string, bool>();
            foreach (var definition in document.Definitions.Values)
            {
                var directive = directives.Get(definition.Class, definition.Result);
                // Unreported definitions never enter the dictionary, so they and any tests only
                // they reference are left out.
                if (directive.Reported)
                    written[definition.Id] = directive.Content == ContentEnumeration.Full;
            }
            // Only full definitions are flattened; ToList walks each criteria tree once for both
            // the extend and the test passes below.
            var fullNodes = written.Where(w => w.Value).SelectMany(w => Nodes(document.Definitions[w.Key])).ToList();
            foreach (var extend in fullNodes.OfType<ExtendDefinitionType>())
            {
                // The added entries are thin and are not flattened, so only one level is followed:
                // A (full) extending B extending C writes B thin but not C. An entry already
                // present keeps its own setting, and references to unknown definitions are
                // dropped.
                if (extend.DefinitionRef != null && document.Definitions.ContainsKey(extend.DefinitionRef) && !written.ContainsKey(extend.DefinitionRef))
                    written[extend.DefinitionRef] = false;
            }
            // The set removes duplicates when several criteria reference one test, so each test is
            // written once.
            var testIds = new HashSet<string>(fullNodes.OfType<CriterionType>().Select(c => c.TestRef));

            // Definitions come out in the order of document.Definitions, not the order in which
            // they were chosen.
            var definitions = document.Definitions.Values.Where(d => written.ContainsKey(d.Id))
                                      .Select(d => WriteDefinition(document, d, written[d.Id])).ToList();
            // A referenced test with no stored result still appears, with a fresh record from
            // NewTestResult.
            var tests = document.Tests.Values.Where(t => testIds.Contains(t.Id))
                                .Select(t => WriteTest(t, document.TestResults.TryGetValue(t.Id, out var r) ? r : NewTestResult(t))).ToList();
            // XElement ignores null content, so an empty definitions or tests section is left out
            // rather than written empty.
            var system = new XElement(Res + "system",
                definitions.Count > 0 ? new XElement(Res + "definitions", definitions) : null,
                tests.Count > 0 ? new XElement(Res + "tests", tests) : null,
                sc);

            // The source is deep-copied so the document's own tree is not attached to the output;
            // the include flag is also recorded on the directives element.
            return new XElement(Res + "oval_results",
                new XAttribute(XNamespace.Xmlns + "oval", Ns.OvalCommon),
                new XAttribute(XNamespace.Xmlns + "oval-res", Res),
                About.Instance.GetGenerator(Res),
                WriteDirectives(Res + "directives", directives.Directives, new XAttribute("include_source_definitions", includeSource.ToOvalString())),
                directives.ClassDirectives.Select(c => WriteDirectives(Res + "class_directives", c.Value, new XAttribute("class", c.Key))),
                includeSource ? new XElement(document.Source) : null,
                new XElement(Res + "results", system));
        }

        /// <summary>
        /// The result record of a test that was not evaluated.
        /// </summary>
        public static TestResultType NewTestResult(TestType test)
        {
            // Only the test id, version and check attributes are copied; every other member keeps
            // the type's initial value.
            return new TestResultType
            {
                TestId = test.Id,
                Version = test.Version,
                Check = test.Check,
                CheckExistence = test.CheckExistence,
                StateOperator = test.StateOperator
            };
        }

        /// <summary>
        /// The element name of a result's directive, e.g. definition_not_evaluated.
        /// </summary>
        public static string DirectiveName(ResultEnumeration result)
        {
            // Spaces become underscores: a result whose name is "not evaluated" gives
            // definition_not_evaluated.
            return "definition_" + result.GetNameOrDescription().Replace(' ', '_');
        }

        private static IEnumerable<CriteriaNode> Nodes(DefinitionType definition)
        {
            // A definition without criteria yields an empty sequence rather than null, so the LINQ
            // in Write needs no check.
            return definition.Criteria?.DescendantsAndSelf() ?? Enumerable.Empty<CriteriaNode>();
        }

        private static XElement WriteDirectives(XName name, Dictionary<ResultEnumeration, DirectiveType> directives, XAttribute attribute)
        {
            // One element per entry of OvalDirectives.Results, in that order; the dictionary must
            // hold each of those results or its indexer throws KeyNotFoundException.
            return new XElement(name, attribute, OvalDirectives.Results.Select(r => new XElement(Res + DirectiveName(r),
                new XAttribute("reported", directives[r].Reported.ToOvalString()),
                new XAttribute("content", directives[r].Content.GetNameOrDescription()))));
        }

        private static XElement WriteDefinition(OvalDocument document, DefinitionType definition, bool full)
        {
            return new XElement(Res + "definition",
                new XAttribute("definition_id", definition.Id),
                new XAttribute("version", definition.Version ?? "0"),
                definition.Class == null ? null : new XAttribute("class", definition.Class),
                new XAttribute("result", definition.Result.GetNameOrDescription()),
                full && definition.Criteria != null ? WriteCriteria(document, definition.Criteria) : null);
        }

        private static XElement WriteCriteria(OvalDocument document, CriteriaNode node)
        {
            XElement e;
            if (node is CriteriaType criteria)
            {
                e = new XElement(Res + "criteria", new XAttribute("operator", criteria.Operator.GetNameOrDescription()));
            }
            else if (node is CriterionType criterion)
            {
                // An empty key stands in for a null reference to avoid the dictionary's null-key
                // exception; an unknown test gives version "0".
                document.Tests.TryGetValue(criterion.TestRef ?? "", out var test);
                e = new XElement(Res + "criterion", new XAttribute("test_ref", criterion.TestRef), new XAttribute("version", test?.Version ?? "0"));
            }
            else
            {
                // Any node that is neither criteria nor criterion is taken as an
                // extend_definition; another node type would throw InvalidCastException here.
                var extend = (ExtendDefinitionType)node;
                document.Definitions.TryGetValue(extend.DefinitionRef ?? "", out var definition);
                e = new XElement(Res + "extend_definition", new XAttribute("definition_ref", extend.DefinitionRef),
                    new XAttribute("version", definition?.Version ?? "0"));
            }
            // The negate attribute is only written when it is true.
            if (node.Negate)
                e.Add(new XAttribute("negate", "true"));
            e.Add(new XAttribute("result", node.Result.GetNameOrDescription()));
            // Children follow the result attribute and are written recursively, so the output
            // mirrors the tree's depth and order.
            if (node is CriteriaType parent)
                e.Add(parent.Items.Select(i => WriteCriteria(document, i)));
            return e;
        }

        private static XElement WriteTest(TestType test, TestResultType result)
        {
            return new XElement(Res + "test",
                new XAttribute("test_id", test.Id),
                new XAttribute("version", test.Version ?? "0"),
                new XAttribute("check_existence", test.CheckExistence.GetNameOrDescription()),
                new XAttribute("check", test.Check.GetNameOrDescription()),
                new XAttribute("state_operator", test.StateOperator.GetNameOrDescription()),
                new XAttribute("result", result.Result.GetNameOrDescription()),
                result.Messages.Select(m => new XElement(Res + "message", new XAttribute("level", m.Level.GetNameOrDescription()), m.Value)),
                result.TestedItems.Values.Select(i => new XElement(Res + "tested_item",
                    new XAttribute("item_id", i.ItemId), new XAttribute("result", i.Result.GetNameOrDescription()))),
                result.TestedVariables.Select(v => new XElement(Res + "tested_variable", new XAttribute("variable_id", v.VariableId), v.Value)));
        }
    }
}
