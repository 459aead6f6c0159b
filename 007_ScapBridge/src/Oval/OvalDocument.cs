using System.Collections.Generic;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Executable;

namespace Scap.Bridge.Oval
{
    /// <summary>
    /// An oval_definitions document with its external variables and directives.
    /// </summary>
    public class OvalDocument
    {
        public Dictionary<string, StateType> States { get; } = new Dictionary<string, StateType>();

        public Dictionary<string, VariableType> Variables { get; } = new Dictionary<string, VariableType>();
    }
}
