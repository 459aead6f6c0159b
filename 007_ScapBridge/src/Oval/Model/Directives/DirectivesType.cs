using System.Collections.Generic;
using System.ComponentModel;

namespace Scap.Bridge.Oval.Model.Directives
{
    /// <summary>
    /// Which directives a results document is written with.
    /// </summary>
    public enum DirectivesType
    {
        /// <summary>The document's directives: those of oval-directives.xml, else the OVAL defaults.</summary>
        Default,
        /// <summary>The document's directives without the copy of the source oval_definitions.</summary>
        NonSource
    }

    public enum ContentEnumeration
    {
        [Description("full")] Full,
        [Description("thin")] Thin
    }

    /// <summary>
    /// Whether definitions of one result are reported, and with (full) or without (thin) their
    /// criteria and tests.
    /// </summary>
    public class DirectiveType
    {
        public bool Reported { get; set; } = true;
        public ContentEnumeration Content { get; set; } = ContentEnumeration.Full;
    }

    /// <summary>
    /// The directives of an oval_directives document: one directive per definition result, globally
    /// and per definition class. The defaults are the OVAL ones: everything reported in full, with
    /// the source definitions.
    /// </summary>
    public class OvalDirectives
    {
        /// <summary>The definition results in the order of the directives elements.</summary>
        public static readonly ResultEnumeration[] Results =
        {
            ResultEnumeration.True, ResultEnumeration.False, ResultEnumeration.Unknown, ResultEnumeration.Error,
            ResultEnumeration.NotEvaluated, ResultEnumeration.NotApplicable
        };

        public bool IncludeSourceDefinitions { get; set; } = true;
        public Dictionary<ResultEnumeration, DirectiveType> Directives { get; } = NewDirectives();
        /// <summary>Directives of a definition class (its OVAL token), which replace the global ones.</summary>
        public Dictionary<string, Dictionary<ResultEnumeration, DirectiveType>> ClassDirectives { get; } =
            new Dictionary<string, Dictionary<ResultEnumeration, DirectiveType>>();

        /// <summary>
        /// The directive for a definition of that class and result.
        /// </summary>
        public DirectiveType Get(string definitionClass, ResultEnumeration result)
        {
            return definitionClass != null && ClassDirectives.TryGetValue(definitionClass, out var directives)
                       ? directives[result]
                       : Directives[result];
        }

        public static Dictionary<ResultEnumeration, DirectiveType> NewDirectives()
        {
            var directives = new Dictionary<ResultEnumeration, DirectiveType>();
            foreach (var result in Results)
                directives[result] = new DirectiveType();
            return directives;
        }
    }
}
