using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Results;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Bridge.Oval.Interfaces
{
    /// <summary>
    /// Evaluates tests and items against states; definitions run their criteria through it.
    /// </summary>
    public interface IEvaluator
    {
        bool IsWin { get; set; }

        ResultEnumeration Evaluate(TestType test, out TestResultType testResult);

        ResultEnumeration EvaluateItemByState(int itemId, string steId);

        ResultEnumeration EvaluateItemByState(ItemType item, string steId);
    }
}
