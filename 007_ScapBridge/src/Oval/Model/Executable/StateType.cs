/*
 * Holds the definitions-side states and tests that ReadState and ReadTest build. A test names its
 * object and states only by id, and VerifyLinks checks those ids against the document's
 * dictionaries.
 */
using System.Collections.Generic;

namespace Scap.Bridge.Oval.Model.Executable
{
    /// <summary>
    /// An OVAL state. Name is the element's local name (e.g. rpminfo_state).
    /// </summary>
    public class StateType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string Version { get; set; }
        public string Comment { get; set; }
        public OperatorEnumeration Operator { get; set; } = OperatorEnumeration.AND;
        /// <summary>
        /// The list is typed as IEntityElement, but the reader stores EntityType, so VerifyLinks
        /// and ReplaceOperationsForExternalVariable reach var_ref and record fields through
        /// OfType&lt;EntityType&gt;.
        /// </summary>
        public List<IEntityElement> Entities { get; } = new List<IEntityElement>();
    }

    /// <summary>
    /// An OVAL test.
    /// </summary>
    public class TestType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string Version { get; set; }
        public string Comment { get; set; }
        public string ObjectRef { get; set; }
        /// <summary>
        /// Holds one id per state child, in document order; a state child without state_ref adds
        /// null, which VerifyLinks reports as broken.
        /// </summary>
        public List<string> StateRefs { get; set; } = new List<string>();
        public CheckEnumeration Check { get; set; } = CheckEnumeration.All;
        public ExistenceEnumeration CheckExistence { get; set; } = ExistenceEnumeration.At_Least_One_Exists;
        public OperatorEnumeration StateOperator { get; set; } = OperatorEnumeration.AND;
    }
}
