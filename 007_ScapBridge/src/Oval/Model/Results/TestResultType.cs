/*
 * Holds a test's outcome as EvaluateTest caches it in TestResults. The evaluator may fill one in,
 * and otherwise ResultsWriter.NewTestResult builds it. EvaluateTest then overwrites Result with
 * the value the evaluator returned.
 */
using System.Collections.Generic;

namespace Scap.Bridge.Oval.Model.Results
{
    /// <summary>
    /// The result of one test with the messages, variables and items it was evaluated on.
    /// </summary>
    public class TestResultType
    {
        public string TestId { get; set; }
        public string Version { get; set; }
        public ExistenceEnumeration CheckExistence { get; set; }
        public CheckEnumeration Check { get; set; }
        public OperatorEnumeration StateOperator { get; set; }
        /// <summary>
        /// Set explicitly because the zero value of ResultEnumeration is True. Check,
        /// CheckExistence and StateOperator have no initializer and start at all, all_exist and
        /// AND.
        /// </summary>
        public ResultEnumeration Result { get; set; } = ResultEnumeration.NotEvaluated;
        public List<MessageType> Messages { get; set; } = new List<MessageType>();
        public List<TestedVariableType> TestedVariables { get; set; } = new List<TestedVariableType>();
        /// <summary>
        /// Keyed by item id, so each item appears at most once per test.
        /// </summary>
        public Dictionary<int, TestedItemType> TestedItems { get; set; } = new Dictionary<int, TestedItemType>();
    }

    public class TestedVariableType
    {
        public string VariableId { get; set; }
        public string Value { get; set; }
        public bool Mask { get; set; }
    }

    public class TestedItemType
    {
        public int ItemId { get; set; }
        public ResultEnumeration Result { get; set; } = ResultEnumeration.NotEvaluated;
    }
}
