using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval.Interfaces;

namespace Scap.Bridge.Oval.Model.Executable
{
    /// <summary>
    /// An OVAL definition. Execute evaluates its criteria through the document it was loaded into.
    /// </summary>
    public class DefinitionType
    {
        private bool _running;

        public string Id { get; set; }
        public string Version { get; set; }
        /// <summary>The OVAL class token (compliance, inventory, miscellaneous, patch, vulnerability).</summary>
        public string Class { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool Deprecated { get; set; }
        /// <summary>Null for a deprecated definition without criteria.</summary>
        public CriteriaType Criteria { get; set; }
        public ResultEnumeration Result { get; set; } = ResultEnumeration.NotEvaluated;

        /// <summary>The document whose tests and definitions the criteria refer to.</summary>
        internal OvalDocument Document { get; set; }

        /// <summary>
        /// Evaluates the criteria and sets Result (and the result of every criteria node). Each test
        /// runs once per document; a definition that extends itself gives error.
        /// </summary>
        public void Execute(IEvaluator evaluator)
        {
            if (_running)
            {
                Result = ResultEnumeration.Error;
                return;
            }
            _running = true;
            try
            {
                Result = Criteria?.Execute(Document, evaluator) ?? ResultEnumeration.NotEvaluated;
            }
            finally
            {
                _running = false;
            }
        }
    }

    /// <summary>
    /// A node of a criteria tree. Result is the node's result after negation.
    /// </summary>
    public abstract class CriteriaNode
    {
        public bool Negate { get; set; }
        public string Comment { get; set; }
        public ResultEnumeration Result { get; set; } = ResultEnumeration.NotEvaluated;

        internal ResultEnumeration Execute(OvalDocument document, IEvaluator evaluator)
        {
            var result = Evaluate(document, evaluator);
            if (Negate && (result == ResultEnumeration.True || result == ResultEnumeration.False))
                result = result == ResultEnumeration.True ? ResultEnumeration.False : ResultEnumeration.True;
            return Result = result;
        }

        internal abstract ResultEnumeration Evaluate(OvalDocument document, IEvaluator evaluator);

        /// <summary>
        /// This node and every node below it, in document order.
        /// </summary>
        internal IEnumerable<CriteriaNode> DescendantsAndSelf()
        {
            var below = (this as CriteriaType)?.Items.SelectMany(i => i.DescendantsAndSelf()) ?? Enumerable.Empty<CriteriaNode>();
            return new[] { this }.Concat(below);
        }
    }

    public class CriteriaType : CriteriaNode
    {
        public OperatorEnumeration Operator { get; set; } = OperatorEnumeration.AND;
        public List<CriteriaNode> Items { get; } = new List<CriteriaNode>();

        internal override ResultEnumeration Evaluate(OvalDocument document, IEvaluator evaluator)
        {
            return Combine(Items.Select(i => i.Execute(document, evaluator)).ToList(), Operator);
        }

        /// <summary>
        /// Combines results by the OVAL operator tables; not applicable results are ignored, and
        /// only they (or none) give not applicable.
        /// </summary>
        internal static ResultEnumeration Combine(IList<ResultEnumeration> results, OperatorEnumeration op)
        {
            int Count(ResultEnumeration r) => results.Count(x => x == r);
            int t = Count(ResultEnumeration.True), f = Count(ResultEnumeration.False);
            int e = Count(ResultEnumeration.Error), u = Count(ResultEnumeration.Unknown), ne = Count(ResultEnumeration.NotEvaluated);
            if (t + f + e + u + ne == 0)
                return ResultEnumeration.NotApplicable;
            // Results that decide the operator whatever the others are.
            if (op == OperatorEnumeration.AND && f > 0 || op == OperatorEnumeration.ONE && t > 1)
                return ResultEnumeration.False;
            if (op == OperatorEnumeration.OR && t > 0)
                return ResultEnumeration.True;
            if (e > 0)
                return ResultEnumeration.Error;
            if (u > 0)
                return ResultEnumeration.Unknown;
            if (ne > 0)
                return ResultEnumeration.NotEvaluated;
            switch (op)
            {
                case OperatorEnumeration.AND:
                    return ResultEnumeration.True;
                case OperatorEnumeration.OR:
                    return ResultEnumeration.False;
                case OperatorEnumeration.ONE:
                    return t == 1 ? ResultEnumeration.True : ResultEnumeration.False;
                default:
                    return t % 2 == 1 ? ResultEnumeration.True : ResultEnumeration.False;
            }
        }
    }

    public class CriterionType : CriteriaNode
    {
        public string TestRef { get; set; }

        internal override ResultEnumeration Evaluate(OvalDocument document, IEvaluator evaluator)
        {
            return document.EvaluateTest(TestRef, evaluator);
        }
    }

    public class ExtendDefinitionType : CriteriaNode
    {
        public string DefinitionRef { get; set; }

        internal override ResultEnumeration Evaluate(OvalDocument document, IEvaluator evaluator)
        {
            if (!document.Definitions.TryGetValue(DefinitionRef, out var definition))
                return ResultEnumeration.Error;
            definition.Execute(evaluator);
            return definition.Result;
        }
    }
}
