/*
 * Evaluates OVAL tests against collected system characteristics and produces both a
 * ResultEnumeration and a TestResultType. The TestResultType records messages, tested variables
 * and a result for each item. Evaluate first screens the collected object's flag, then counts item
 * statuses against check_existence. Only when existence holds does it compare each item with the
 * test's states: entity results are combined by the state's operator, state results by
 * state_operator, and item results by the check. Each combining step is a count-based truth table
 * in EvaluateCheckExistence, EvaluateCheck or CombineIndividualResultsByOperator. The mutable
 * fields _testResult and _algorithmType are shared by all these methods, so calls on one instance
 * are not independent of each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Interfaces;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Comparers;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Results;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Logic.Comparers;
using Scap.Logic.Utils;
using Scap.Logic.VarProcessor;

namespace Scap.Logic
{
    /// <summary>
    /// Holds the OVAL document, the collected objects and the item store for its whole lifetime,
    /// and every test it evaluates reads from these same three sources.
    /// </summary>
    public class Evaluator : IEvaluator
    {
        /// <summary>
        /// Shared by all instances; here it logs only the conversions of the deprecated none exist
        /// check, at debug level.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly OvalDocument _ovalDoc;
        /// <summary>
        /// Collected objects keyed by OVAL object id. Evaluate and EvaluateTestCheckExistence check
        /// membership before indexing, and GetItemsForObj relies on those checks having been made.
        /// </summary>
        private readonly Dictionary<string, CollectedObjectType> _collectedObjs;
        /// <summary>
        /// Item store indexed by item reference; EvaluateItemByState(int, string) accepts ids from
        /// 1 through _items.Count.
        /// </summary>
        private readonly ItemBox _items;

        private readonly VariableProcessor _varProcessor;
        /// <summary>
        /// Supplies one comparer per datatype; EvaluateValuesWithCasting chooses it by the state
        /// entity's datatype, not the item's.
        /// </summary>
        private readonly ComparerProvider _comparator;
        /// <summary>
        /// Passed to the Add calls on the message list by AddMessage and both AddMessageError
        /// overloads.
        /// </summary>
        private readonly MessageTypeComparer _comparerMessage;
        /// <summary>
        /// Passed to the Add calls on the tested-variable list in ResolveVariable.
        /// </summary>
        private readonly TestedVariableTypeComparer _comparerVarVal;

        /// <summary>
        /// Result under construction for the current test. Each Evaluate call replaces it. The
        /// message and variable helpers write into whatever instance it holds at that moment,
        /// including when they are reached through the public EvaluateItemByState overloads.
        /// </summary>
        private TestResultType _testResult;
        /// <summary>
        /// Set from the state name at the start of each single-state evaluation and read when
        /// values are compared, so it reflects the state currently being evaluated.
        /// </summary>
        private AlgorithmType _algorithmType;

        public Evaluator(OvalDocument ovalDoc, Dictionary<string, CollectedObjectType> collectedObjs, ItemBox items,
            VariableProcessor varProcessor)
        {
            _ovalDoc = ovalDoc;
            _collectedObjs = collectedObjs;
            _items = items;
            // The provider is a shared singleton, so every Evaluator uses the same comparers.
            _comparator = ComparerProvider.Instance;
            _varProcessor = varProcessor;
            // Gives _testResult a value before the first Evaluate call; Evaluate replaces it with
            // one built from the test.
            _testResult = new TestResultType();
            _comparerMessage = new MessageTypeComparer();
            _comparerVarVal = new TestedVariableTypeComparer();
        }

        /// <summary>
        /// When true, String EQUALS on a state entity becomes CASE_INSENSITIVE_EQUALS. Pattern
        /// matches on the filepath, path and filename entities also ignore case. It is read when
        /// values are compared, so it can change between evaluations.
        /// </summary>
        public bool IsWin { get; set; }

        /// <summary>
        /// Runs one test end to end and returns its result. The same result is stored on the
        /// TestResultType handed back through testResult.
        /// </summary>
        public ResultEnumeration Evaluate(TestType test, out TestResultType testResult)
        {
            // The out parameter refers to the same instance as _testResult, so later additions
            // (messages, per-item results, the final Result) are visible to the caller.
            _testResult = GenerateTestType(test);
            testResult = _testResult;
            var objRef = test.ObjectRef;
            var steRefs = test.StateRefs;

            // An empty or unknown object ref gives Unknown, and no messages, variables or items
            // are copied into the result.
            if (string.IsNullOrEmpty(objRef) || !_collectedObjs.ContainsKey(objRef))
            {
                return GetTestResult(ResultEnumeration.Unknown);
            }

            // A new list is built so that the warnings added below do not change the collected
            // object's own message list.
            _testResult.Messages = new List<MessageType>(_collectedObjs[objRef].Messages);
            _testResult.TestedVariables = GetTestedVariables(_collectedObjs[objRef].VariableValues);
            // TestedItems is keyed by item id and starts without results; EvaluateObjectByStates
            // fills in each item's Result once states are compared.
            _testResult.TestedItems = GetTestedItems(_collectedObjs[objRef].References);

            var flag = _collectedObjs[objRef].Flag;

            // The Error, NotCollected and NotApplicable flags decide the result before
            // check_existence is considered, so no states are compared and tested items keep no
            // result.
            if (flag == FlagEnumeration.Error)
            {
                return GetTestResult(ResultEnumeration.Error);
            }

            if (flag == FlagEnumeration.NotCollected)
            {
                return GetTestResult(ResultEnumeration.Unknown);
            }

            if (flag == FlagEnumeration.NotApplicable)
            {
                return GetTestResult(ResultEnumeration.NotApplicable);
            }

            CheckEnumeration termCheck;
            ExistenceEnumeration termExistence;

            ResultEnumeration checkExistenceResult;

            // The warning is added directly to Messages, without the _comparerMessage that
            // AddMessage passes.
            if (test.Check == CheckEnumeration.None_Exist)
            {
                const string message =
                    "Converting deprecated check=\"none exist\" attribute value to check_existence=\"none_exist\" and check=\"none satisfy\".";
                Logger.Debug(message + " Test with id=\"" + test.Id + "\"");
                _testResult.Messages.Add(new MessageType {Level = MessageLevelEnumeration.Warning, Value = message });
            }
            // Example: a test with check None_Exist is evaluated as check None_Satisfy with
            // check_existence None_Exist. Any other check keeps the test's own check and
            // check_existence.
            termCheck = test.Check == CheckEnumeration.None_Exist ? CheckEnumeration.None_Satisfy : test.Check;
            termExistence = test.Check == CheckEnumeration.None_Exist ? ExistenceEnumeration.None_Exist : test.CheckExistence;
            
            // Counts the statuses of the object's items. For example, three items with status
            // Exists under All_Exist give True.
            checkExistenceResult = EvaluateTestCheckExistence(test.ObjectRef, termExistence);

            // With DoesNotExist the existence result is final. For example, no items under
            // None_Exist give True, and no items under All_Exist give False.
            if (flag == FlagEnumeration.DoesNotExist)
            {
                return GetTestResult(checkExistenceResult);
            }

            // For an incomplete collection, a False existence result is kept only for None_Exist
            // and Only_One_Exists. Every other result that is not True becomes Unknown.
            if (flag == FlagEnumeration.Incomplete && checkExistenceResult != ResultEnumeration.True)
            {
                return GetTestResult(checkExistenceResult == ResultEnumeration.False
                                         ? (termExistence == ExistenceEnumeration.None_Exist ||
                                            termExistence == ExistenceEnumeration.Only_One_Exists
                                                ? ResultEnumeration.False
                                                : ResultEnumeration.Unknown)
                                         : ResultEnumeration.Unknown);
            }

            if (checkExistenceResult == ResultEnumeration.True)
            {
                if (steRefs != null && steRefs.Count != 0)
                {
                    // Each item is compared with every state, and the per-item results are then
                    // combined by the check.
                    var result = EvaluateObjectByStates(objRef, steRefs, test.StateOperator, termCheck);

                    // With an incomplete set, False stands, and True stands only for At_Least_One
                    // because one satisfying item is enough whatever else is missing. Every other
                    // result becomes Unknown.
                    if (flag == FlagEnumeration.Incomplete)
                    {
                        if (result == ResultEnumeration.False ||
                            result == ResultEnumeration.True && termCheck == CheckEnumeration.At_Least_One)
                        {
                            return GetTestResult(result);
                        }

                        return GetTestResult(ResultEnumeration.Unknown);
                    }

                    return GetTestResult(result);
                }

                // The test has no state refs, so the test is True as soon as existence holds.
                return GetTestResult(ResultEnumeration.True);
            }

            // The existence result is not True, so it becomes the test result and no states are
            // compared.
            return GetTestResult(checkExistenceResult);
        }

        /// <summary>
        /// Gives Error when the id is outside 1 through _items.Count or the state id is unknown,
        /// and otherwise delegates to the item-and-state overload. Any messages are recorded in the
        /// current _testResult.
        /// </summary>
        public ResultEnumeration EvaluateItemByState(int itemId, string steId)
        {
            if (itemId <= 0 || itemId > _items.Count || !_ovalDoc.States.ContainsKey(steId))
            {
                return ResultEnumeration.Error;
            }

            return EvaluateItemByState(_items[itemId], _ovalDoc.States[steId]);
        }

        /// <summary>
        /// Gives Error for a null item or an unknown state id. Otherwise it evaluates the item
        /// against that single state.
        /// </summary>
        public ResultEnumeration EvaluateItemByState(ItemType item, string idSte)
        {
            return item == null || !_ovalDoc.States.ContainsKey(idSte)
                       ? ResultEnumeration.Error
                       : EvaluateItemByState(item, _ovalDoc.States[idSte]);
        }

        /// <summary>
        /// Evaluate like at Test x
        /// 7.3 Check Existence 
        /// </summary>
        private ResultEnumeration EvaluateTestCheckExistence(string idObj, ExistenceEnumeration termExistence)
        {
            // The initial Error is always overwritten. The flag branches mirror Evaluate's
            // screening; on the path from Evaluate the flag is already none of Error, NotCollected
            // or NotApplicable, so the item statuses are counted.
            var result = ResultEnumeration.Error;

            if (!_collectedObjs.ContainsKey(idObj))
            {
                return ResultEnumeration.Unknown;
            }
            var flag = _collectedObjs[idObj].Flag;

            if (flag == FlagEnumeration.Error)
            {
                result = ResultEnumeration.Error;
            }
            else if (flag == FlagEnumeration.NotCollected)
            {
                result = ResultEnumeration.Unknown;
            }
            else if (flag == FlagEnumeration.NotApplicable)
            {
                result = ResultEnumeration.NotApplicable;
            }
            else
            {
                var items = GetItemsForObj(idObj);
                // Only the statuses of the items matter here; their entity values are not read.
                result = EvaluateCheckExistence(items.Select(i => i.Status), termExistence);
            }

            return result;
        }


        ///<summary>
        ///<para>7.1 Determining the result of a test for the item "placeholder"</para>
        ///Methodology for evaluating an "object" ( oval-def:olvalObjectType) element 
        ///with respect to the set of collected items and response to existence and flag
        ///</summary>
        ///<returns>Result after evaluate external and internal conditions for an item</returns>
        private ResultEnumeration EvaluateCheckExistence(IEnumerable<StatusEnumeration> statuses,
            ExistenceEnumeration termExistence)
        {
            // Tallies the statuses, then applies the table for the requested check_existence. Any
            // status outside the four handled values throws ArgumentOutOfRangeException. The same
            // method serves object items (from Evaluate) and entity data elements (from
            // EvaluateItemByStateEntity).
            var countExists = 0;
            var countError = 0;
            var countNotExists = 0;
            var countNotCollected = 0;
            foreach (var status in statuses)
            {
                switch (status)
                {
                    case StatusEnumeration.Exists:
                        countExists++;
                        break;
                    case StatusEnumeration.Error:
                        countError++;
                        break;
                    case StatusEnumeration.Does_Not_Exist:
                        countNotExists++;
                        break;
                    case StatusEnumeration.Not_Collected:
                        countNotCollected++;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Error is the fallback when no row of the table matches.
            var result = ResultEnumeration.Error;

            // All scenarios from spec
            switch (termExistence)
            {
                // Examples: two Exists and one Does_Not_Exist give False, and an empty set gives
                // False. Exists with Not_Collected and nothing else gives Unknown, and Error with
                // Not_Collected but no Does_Not_Exist gives Error.
                case ExistenceEnumeration.All_Exist:
                    if (countExists >= 1 && countNotCollected == 0 && countError == 0 && countNotExists == 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countExists == 0 && countNotCollected == 0 && countError == 0 && countNotExists == 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countExists >= 0 && countNotCollected >= 0 && countError >= 0 && countNotExists >= 1)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countExists >= 0 && countNotCollected >= 0 && countError >= 1 && countNotExists == 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countExists >= 0 && countNotCollected >= 1 && countError == 0 && countNotExists == 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    break;

                // True whenever no status is Error, and that includes an empty set. When there are
                // errors, the result is True if at least one item exists and Error otherwise.
                case ExistenceEnumeration.Any_Exist:
                    if (countExists >= 0 && countNotCollected >= 0 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countExists >= 1 && countNotCollected >= 0 && countError >= 1 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countExists == 0 && countNotCollected >= 0 && countError >= 1 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    break;

                // One Exists gives True regardless of the other counts. With none existing, an
                // Error outranks Not_Collected, and only Does_Not_Exist statuses (or none at all)
                // give False.
                case ExistenceEnumeration.At_Least_One_Exists:
                    if (countExists >= 1 && countNotCollected >= 0 && countError >= 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countExists == 0 && countNotCollected == 0 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countExists == 0 && countNotCollected >= 0 && countError >= 1 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countExists == 0 && countNotCollected >= 1 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    break;

                // True when the set is empty or every status is Does_Not_Exist. Any Exists gives
                // False, even alongside errors.
                case ExistenceEnumeration.None_Exist:
                    if (countExists == 0 && countNotCollected == 0 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countExists >= 1 && countNotCollected >= 0 && countError >= 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countExists == 0 && countNotCollected >= 0 && countError >= 1 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countExists == 0 && countNotCollected >= 1 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }

                    break;

                // Examples: one Exists plus any number of Does_Not_Exist gives True, and two
                // Exists give False whatever else is present. One Exists with an Error gives
                // Error, and one Exists with a Not_Collected and no Error gives Unknown.
                case ExistenceEnumeration.Only_One_Exists:
                    if (countExists == 1 && countNotCollected == 0 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countExists >= 2 && countNotCollected >= 0 && countError >= 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countExists == 0 && countNotCollected == 0 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countExists == 0 && countNotCollected >= 0 && countError >= 1 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countExists == 1 && countNotCollected >= 0 && countError >= 1 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countExists == 0 && countNotCollected >= 1 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if (countExists == 1 && countNotCollected >= 1 && countError == 0 && countNotExists >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }

                    break;
            }

            return result;
        }


        /// <summary>
        /// Rules for combing the results from this step with the flag from the CollectedObject (The oval system characteristics) 
        /// 7.2 Evaluating an object element
        /// </summary>
        private ResultEnumeration EvaluateCheck(List<ResultEnumeration> input, CheckEnumeration termCheck)
        {
            // Counts each result kind over input, then applies the table for the check.
            // NotApplicable entries are ignored unless they are the only entries. An empty input
            // matches no row under any check and yields Error.
            int countTrue = input.Count(i => i == ResultEnumeration.True),
                countFalse = input.Count(i => i == ResultEnumeration.False),
                countUnknown = input.Count(i => i == ResultEnumeration.Unknown),
                countNotApplicable = input.Count(i => i == ResultEnumeration.NotApplicable),
                countError = input.Count(i => i == ResultEnumeration.Error),
                countNotEvaluated = input.Count(i => i == ResultEnumeration.NotEvaluated);

            // Error is the fallback when no row of the table matches.
            ResultEnumeration result = ResultEnumeration.Error;

            // All scenarios from spec
            switch (termCheck)
            {
                // Examples: two True and one NotApplicable give True. A single False gives False
                // even beside an Error, and Error outranks Unknown, which outranks NotEvaluated.
                case CheckEnumeration.All:
                    if (countTrue >= 1 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue >= 0 && countFalse >= 1 && countError >= 0 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue >= 0 && countFalse == 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countTrue >= 0 && countFalse == 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if (countTrue >= 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;

                // One True gives True over any mix. Without a True, False needs every other entry
                // to be False or NotApplicable, and otherwise Error outranks Unknown, which
                // outranks NotEvaluated.
                case CheckEnumeration.At_Least_One:
                    if (countTrue >= 1 && countFalse >= 0 && countError >= 0 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue == 0 && countFalse >= 1 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;

                // Exactly one True with only False or NotApplicable beside it gives True, and two
                // or more Trues give False even beside errors. With zero or one True, any Error
                // decides first, then Unknown, then NotEvaluated.
                case CheckEnumeration.Only_One:
                    if (countTrue == 1 && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue >= 2 && countFalse >= 0 && countError >= 0 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue == 0 && countFalse >= 1 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if ((countTrue == 0 || countTrue == 1) && countFalse >= 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if ((countTrue == 0 || countTrue == 1) && countFalse >= 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if ((countTrue == 0 || countTrue == 1) && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;

                // Any True gives False. True needs at least one False and no Error, Unknown or
                // NotEvaluated, so a list holding only NotApplicable gives NotApplicable rather
                // than True.
                case CheckEnumeration.None_Satisfy:
                    if (countTrue == 0 && countFalse >= 1 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue >= 1 && countFalse >= 0 && countError >= 0 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// 4.3.2.1 Style of Logical Operation Used to Combine Tests
        /// 4.4.1.2 resultantOperator
        /// 4.6.1.1.1 state_operator
        /// </summary>
        private ResultEnumeration CombineIndividualResultsByOperator(List<ResultEnumeration> input, OperatorEnumeration termCombine)
        {
            // Uses the same counting as EvaluateCheck, but the fallback is Unknown, so an empty
            // input (such as a state with no entities) gives Unknown for every operator. It
            // combines entity results within a state, state results for an item, and the fields of
            // a record.
            int countTrue = input.Count(i => i == ResultEnumeration.True),
                countFalse = input.Count(i => i == ResultEnumeration.False),
                countUnknown = input.Count(i => i == ResultEnumeration.Unknown),
                countNotApplicable = input.Count(i => i == ResultEnumeration.NotApplicable),
                countError = input.Count(i => i == ResultEnumeration.Error),
                countNotEvaluated = input.Count(i => i == ResultEnumeration.NotEvaluated);

            // Unknown, not Error, is what callers get when no row of the table matches.
            var result = ResultEnumeration.Unknown;

            // All scenarios from spec
            switch (termCombine)
            {
                // Examples: True, True and NotApplicable give True, True with Unknown gives
                // Unknown, and any False gives False even beside an Error.
                case OperatorEnumeration.AND:
                    if (countTrue >= 1 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue >= 0 && countFalse >= 1 && countError >= 0 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue >= 0 && countFalse == 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countTrue >= 0 && countFalse == 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if (countTrue >= 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;

                // Follows the same rows as the Only_One check in EvaluateCheck, with operator ONE
                // in place of the check.
                case OperatorEnumeration.ONE:
                    if (countTrue == 1 && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue >= 2 && countFalse >= 0 && countError >= 0 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue == 0 && countFalse >= 1 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if ((countTrue == 0 || countTrue == 1) && countFalse >= 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if ((countTrue == 0 || countTrue == 1) && countFalse >= 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if ((countTrue == 0 || countTrue == 1) && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;

                // Any True gives True, even beside an Error. Otherwise Error outranks Unknown,
                // which outranks NotEvaluated, and False needs every entry to be False or
                // NotApplicable.
                case OperatorEnumeration.OR:
                    if (countTrue >= 1 && countFalse >= 0 && countError >= 0 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue == 0 && countFalse >= 1 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Error;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if (countTrue == 0 && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;

                case OperatorEnumeration.XOR:
                    // For XOR, an odd count of True gives True and an even count gives False, with
                    // at least one True or False and no Error, Unknown or NotEvaluated entries.
                    // For example, three Trues and one False give True.
                    if (countTrue%2 != 0 && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.True;
                    }
                    else if (countTrue%2 == 0 && countTrue + countFalse >= 1 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 0)
                    {
                        // The sum test stops a list of only NotApplicable entries from counting as
                        // zero Trues and giving False; such a list falls through to NotApplicable.
                        result = ResultEnumeration.False;
                    }
                    else if (countTrue >= 0 && countFalse >= 0 && countError >= 1 && countUnknown >= 0 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        // Any Error rules out both True and False here, so it decides before
                        // Unknown and NotEvaluated whatever the True count.
                        result = ResultEnumeration.Error;
                    }
                    else if (countTrue >= 0 && countFalse >= 0 && countError == 0 && countUnknown >= 1 && countNotEvaluated >= 0 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.Unknown;
                    }
                    else if (countTrue >= 0 && countFalse >= 0 && countError == 0 && countUnknown == 0 && countNotEvaluated >= 1 && countNotApplicable >= 0)
                    {
                        result = ResultEnumeration.NotEvaluated;
                    }
                    else if (countTrue == 0 && countFalse == 0 && countError == 0 && countUnknown == 0 && countNotEvaluated == 0 && countNotApplicable >= 1)
                    {
                        result = ResultEnumeration.NotApplicable;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Apply generic behavior of the <state_operator> for all states from same test and compare with all items from objects 
        /// </summary>
        /// <param name="objId">objectLinkType</param>
        /// <param name="steIds">collection State reference</param>
        /// <param name="steOperator">state_Operator</param>
        /// <param name="termCheck">checkType</param>
        private ResultEnumeration EvaluateObjectByStates(string objId, List<string> steIds, OperatorEnumeration steOperator, CheckEnumeration termCheck)
        {
            // Evaluates every item of the object against all the test's states and records each
            // item's result in TestedItems. The item results are then combined with the check. The
            // states are looked up once and reused for every item.
            var resultByItems = new List<ResultEnumeration>();
            var items = GetItemsForObj(objId);
            var states = GetStatesForTest(steIds);
            // The results from this step are combined with the flag from The Oval Definition  
            foreach (var item in items)
            {
                var res = EvaluateItemByStates(item, states, steOperator);
                resultByItems.Add(res);

                // Items that have no entry in TestedItems are still counted in the combined
                // result, but no per-item result is recorded for them.
                if (_testResult.TestedItems.ContainsKey(item.Id))
                {
                    _testResult.TestedItems[item.Id].Result = res;
                }
            }

            // Example: item results True, False and True under check All give False; under
            // At_Least_One they give True.
            return EvaluateCheck(resultByItems, termCheck);
        }

        /// <summary>
        /// Evaluate states contained in one test
        /// </summary>
        private ResultEnumeration EvaluateItemByStates(ItemType item, IEnumerable<StateType> stes, OperatorEnumeration steOperator)
        {
            // Produces one result per state, in state order, and combines them by the test's
            // state_operator. For example, state results True and False combined with OR give
            // True.
            var input = new List<ResultEnumeration>();

            foreach (var ste in stes)
            {
                input.Add(EvaluateItemByState(item, ste));
            }

            return CombineIndividualResultsByOperator(input, steOperator);
        }

        /// <summary>
        /// Evaluate one state
        /// </summary>
        private ResultEnumeration EvaluateItemByState(ItemType item, StateType ste)
        {
            // Error and Not_Collected items give Error, and Does_Not_Exist items give False,
            // before any entity is compared.
            var results = new List<ResultEnumeration>();

            // Set before the status checks so that comparisons for this state use its algorithm.
            // Rpm and dpkg states select their own version schemes.
            _algorithmType = GetAlgorithmType(ste.Name);

            if (item.Status == StatusEnumeration.Error || item.Status == StatusEnumeration.Not_Collected)
            {
                return ResultEnumeration.Error;
            }
            if (item.Status == StatusEnumeration.Does_Not_Exist)
            {
                return ResultEnumeration.False;
            }

            foreach (var entity in ste.Entities)
            {
                results.Add(EvaluateItemByStateEntity(item, entity));
            }

            // Entity results are combined by the state's own operator, not the test's
            // state_operator.
            return CombineIndividualResultsByOperator(results, ste.Operator);
        }

        /// <summary>
        /// Evaluates one state entity, or one field of a record when recordItemEntity is given,
        /// against the matching item data. It resolves the entity's variable, applies
        /// check_existence to the matching data elements, compares each element, and combines the
        /// results with the entity check. Record entities call this method again once per field,
        /// reading from the current record element.
        /// </summary>
        private ResultEnumeration EvaluateItemByStateEntity(ItemType item, IEntityElement steEntityOrField, EntityItemType recordItemEntity = null)
        {
            // Resolve variable in state
            List<string> variableValues;

            // A variable whose flag marks it as unusable makes the entity Error before any data is
            // read.
            if (!ResolveVariable(steEntityOrField.VarRef, out variableValues))
            {
                return ResultEnumeration.Error;
            }

            // Get Item data
            var dataElements = recordItemEntity == null 
                                    ? item.Entities.Elements(steEntityOrField.Name)
                                    : recordItemEntity.Fields.Elements(steEntityOrField.Name);

            // Materialized once, because the statuses, the emptiness test and the comparison loop
            // each enumerate the elements.
            List<IDataElement> dataElmts = dataElements.ToList();

            // Entity Check Existence
            if (steEntityOrField.EntityCheck == CheckEnumeration.None_Exist)
            {
                // This is the same deprecated conversion as in Evaluate, applied per entity, and
                // its warning goes through AddMessage.
                string message =
                    "Converting deprecated check=\"none exist\" attribute value of \"" + steEntityOrField.Name + "\" to check_existence=\"none_exist\" and check=\"none satisfy\".";
                Logger.Debug(message + " Test Id=\"" + _testResult.TestId + "\".");

                AddMessage(message, MessageLevelEnumeration.Warning);
            }

            var termCheck = steEntityOrField.EntityCheck == CheckEnumeration.None_Exist
                                ? CheckEnumeration.None_Satisfy
                                : steEntityOrField.EntityCheck;

            ExistenceEnumeration termExistence = steEntityOrField.EntityCheck == CheckEnumeration.None_Exist
                                                     ? ExistenceEnumeration.None_Exist
                                                     : steEntityOrField.CheckExistence;

            // When existence is not True, that result becomes the entity's result and no values
            // are compared.
            var checkExistenceResult = EvaluateCheckExistence(dataElmts.Select(de => de.Status), termExistence);

            if (checkExistenceResult != ResultEnumeration.True)
            {
                return checkExistenceResult;
            }

            // the case of not existed or error/no collected datum from real system
            // http://markmail.org/message/vc4ugarlza5zrit6
            if (!dataElmts.Any() || dataElmts.All(de => de.Status == StatusEnumeration.Does_Not_Exist))
            {
                // Here checkExistenceResult is True, so an entity with no data, or only
                // Does_Not_Exist data, that passed its existence check counts as satisfied.
                return checkExistenceResult;
            }

            List<ResultEnumeration> results = new List<ResultEnumeration>();

            // Its item have data
            foreach (var dataElmt in dataElmts)
            {
                // Comparing a record goes field by field. The state entity must be an EntityType
                // and each data element an EntityItemType, or the casts throw
                // InvalidCastException.
                if (steEntityOrField.DataType == DatatypeEnumeration.Record)
                {
                    EntityType steEntity = (EntityType)steEntityOrField;

                    List<ResultEnumeration> resultFieldList = new List<ResultEnumeration>();

                    foreach (var field in steEntity.Fields)
                    {
                        resultFieldList.Add(EvaluateItemByStateEntity(item, field, (EntityItemType)dataElmt));
                    }

                    // The field results of one record element are combined with AND, so every
                    // field must hold for that element to be True.
                    results.Add(CombineIndividualResultsByOperator(resultFieldList, OperatorEnumeration.AND));
                }
                else
                {
                    // Scalar entities compare the element's value with the state's value or the
                    // resolved variable values.
                    results.Add(EvaluateEntityOrField(dataElmt, steEntityOrField, variableValues));
                }
            }

            // Element results are combined with the entity check; with At_Least_One, for example,
            // one matching element is enough.
            return EvaluateCheck(results, termCheck);
        }

        /// <summary>
        /// Compares one data element with a state entity or field. It first rejects mismatched
        /// names and unusable statuses, then compares against the etalon values and combines the
        /// per-value results with VarCheck.
        /// </summary>
        private ResultEnumeration EvaluateEntityOrField(IDataElement dataElmt, IEntityElement steEntity, List<string> variableValues)
        {
            // Validation state
            if (!string.Equals(dataElmt.Name, steEntity.Name))
            {
                // A name mismatch records an error message and returns Error without comparing any
                // value.
                AddMessageError("Evaluator: Item entity (field) name \"" + dataElmt.Name +
                                "\" doesn't match state entity name \"" + steEntity.Name + "\".");

                return ResultEnumeration.Error;
            }

            // Validation additional information
            if (dataElmt.Status == StatusEnumeration.Error)
            {
                // The format string receives the element's name.
                AddMessageError(dataElmt, "Evaluator: Entity or field \"{0}\" has incorrect status: \"error\".");
                return ResultEnumeration.Error;
            }
            
            // Not_Collected and Does_Not_Exist elements give False here. EvaluateItemByState, by
            // contrast, gives Error for Not_Collected items.
            if (dataElmt.Status == StatusEnumeration.Not_Collected || dataElmt.Status == StatusEnumeration.Does_Not_Exist)
            {
                return ResultEnumeration.False;
            }

            // With a variable, the etalon list holds every resolved value, and an empty variable
            // yields an empty list that EvaluateCheck turns into Error. Without a variable, the
            // list holds the single literal value.
            List<string> etalonValues = !string.IsNullOrEmpty(steEntity.VarRef) ? variableValues : new List<string>{ steEntity.Value };

            // Workaround for using windows file pathes in state
            // but real win directory has case-insensitive
            OperationEnumeration operation = IsWin && steEntity.DataType == DatatypeEnumeration.String && steEntity.Operation == OperationEnumeration.EQUALS
                                                 ? OperationEnumeration.CASE_INSENSITIVE_EQUALS
                                                 : steEntity.Operation;

            // Each etalon value yields one result and VarCheck decides among them. For example,
            // with VarCheck All and two variable values, the item value must satisfy the operation
            // against both.
            return EvaluateCheck(
                EvaluateValuesWithCasting(
                    dataElmt.Name, etalonValues, steEntity.DataType, 
                    operation, dataElmt.Value, dataElmt.DataType),
                steEntity.VarCheck);

        }

        /// <summary>
        /// Returns one result per etalon value, or a single Error when the datatypes cannot be
        /// compared. The comparer is chosen by the etalon datatype and receives the target value
        /// before the etalon value.
        /// </summary>
        private List<ResultEnumeration> EvaluateValuesWithCasting(string entityName, IEnumerable<string> etalonValues, DatatypeEnumeration etalonDataType, OperationEnumeration operation, string targetValue, DatatypeEnumeration targetDataType)
        {
            List<ResultEnumeration> results = new List<ResultEnumeration>();

            // Validating compatible of datatypes
            if (etalonDataType != targetDataType)
            {
                // Only differing datatypes are checked. Record never converts, and Version or
                // Evr_String convert only to or from String. Example: etalon Version with target
                // String passes, while etalon Version with any other target is rejected.
                if (
                    etalonDataType == DatatypeEnumeration.Record || 
                    (etalonDataType == DatatypeEnumeration.Version && targetDataType != DatatypeEnumeration.String) || 
                    (etalonDataType == DatatypeEnumeration.Evr_String && targetDataType != DatatypeEnumeration.String) ||
                    (targetDataType == DatatypeEnumeration.Version && etalonDataType != DatatypeEnumeration.String) ||
                    (targetDataType == DatatypeEnumeration.Evr_String && etalonDataType != DatatypeEnumeration.String)
                    )
                {
                    results.Add(ResultEnumeration.Error);
                    AddMessageError("Evaluator: Prohibited casting \"" + targetDataType.GetNameOrDescription() + "\" to \"" + etalonDataType.GetNameOrDescription() + "\".");
                    return results;
                }
            }

            // Case is ignored for pattern matches only when IsWin is set, and only for the
            // filepath, path and filename entities, matched by the item element's name.
            bool icase = IsWin &&
                         operation == OperationEnumeration.PATTERN_MATCH &&
                         (entityName == "filepath" || entityName == "path" || entityName == "filename");

            foreach (var etalonValue in etalonValues)
            {
                // CompareOptions carries the algorithm type of the state being evaluated, set
                // earlier in EvaluateItemByState.
                var result = _comparator[etalonDataType].CompareResultEnum(operation, targetValue, etalonValue, new CompareOptions
                {
                    IgnoreCase = icase,
                    AlgorithmType = _algorithmType
                });

                // Results other than Error, False included, are kept as they are; only an Error
                // adds a message naming both values, both datatypes and the operation.
                if (result != ResultEnumeration.Error)
                {
                    results.Add(result);
                    continue;
                }

                // Its datatype incompatible
                results.Add(ResultEnumeration.Error);
                AddMessageError(string.Format("Evaluator: Failed evaluation the value of \"{0}\" datatype - \"{1}\" by \"{2}\" datatype - \"{3}\" and operation - \"{4}\".", targetValue, targetDataType.GetNameOrDescription(), etalonValue, etalonDataType.GetNameOrDescription(), operation));
            }
        return results;
        }

        /// <summary>
        /// Find items in CollectedObj by object references
        /// </summary>
        private List<ItemType> GetItemsForObj(string idObj)
        {
            // Callers must already have confirmed that idObj is in _collectedObjs, because the
            // Dictionary indexer throws KeyNotFoundException otherwise. Items come back in
            // reference order, one per reference.
            var items = new List<ItemType>();

            // object may have many item

            foreach (var reference in _collectedObjs[idObj].References)
            {
                items.Add(_items[reference.ItemRef]);
            }

            return items;
        }

        private List<StateType> GetStatesForTest(IEnumerable<string> ids)
        {
            // Each id is indexed directly, without the membership check that the public
            // EvaluateItemByState overloads make.
            var steList = new List<StateType>();

            foreach (var id in ids)
            {
                steList.Add(_ovalDoc.States[id]);
            }

            return steList;
        }

        /// <summary>
        /// Returns true with an empty list when varId is null or empty. Otherwise every resolved
        /// value is recorded as a tested variable, even when the variable's flag then makes the
        /// method return false.
        /// </summary>
        private bool ResolveVariable(string varId, out List<string> variableValues)
        {
            VariableInfo variable = null;
            variableValues = new List<string>();

            if (!string.IsNullOrEmpty(varId))
            {
                // May give null for an id the processor does not know, and that case is treated
                // like having no variable.
                variable = _varProcessor[varId];

                if (variable != null && variable.Values != null)
                {
                    variableValues.AddRange(variable.Values);
                }


                foreach (var varValue in variableValues)
                {
                    _testResult.TestedVariables.Add(new TestedVariableType
                    {
                        VariableId = varId,
                        Value = varValue
                    }, _comparerVarVal);                    
                }

            }

            // True when there is no variable, or when its flag is none of NotCollected,
            // DoesNotExist, Error and NotApplicable; an Incomplete flag, for example, passes.
            if (variable == null || // external variable not will be resolved
                variable.Flag != FlagEnumeration.NotCollected &&
                variable.Flag != FlagEnumeration.DoesNotExist &&
                variable.Flag != FlagEnumeration.Error &&
                variable.Flag != FlagEnumeration.NotApplicable)
            {
                return true;
            }

            // A variable that is not collected or does not exist may carry no message.
            AddMessageError("Evaluator: Variable \"" + varId + "\" has incorrect status - \"" + variable.Flag.GetNameOrDescription() + "\". Reason: \"" + variable.Message?.Value + "\".");
            return false;
        }

        /// <summary>
        /// Maps the state element name to a version comparison scheme; any other name gets Default.
        /// </summary>
        private static AlgorithmType GetAlgorithmType(string steName)
        {
            switch (steName)
            {
                case "rpminfo_state":
                case "rpmverifyfile_state":
                    return AlgorithmType.Rpm;
                case "dpkginfo_state":
                    return AlgorithmType.Dpkg;
                default:
                    return AlgorithmType.Default;
            }
        }
        
        /// <summary>
        /// Evaluator Internal result generator
        /// </summary>
        private static TestResultType GenerateTestType(TestType test)
        {
            // Copies only the test's header attributes, and Evaluate fills in messages, variables,
            // items and the result afterwards. Check is copied before the deprecated None_Exist
            // conversion, so the result keeps the value as written.
            return new TestResultType
            {
                TestId = test.Id,
                Version = test.Version,
                CheckExistence = test.CheckExistence,
                Check = test.Check,
                StateOperator = test.StateOperator
            };
        }

        /// <summary>
        /// Makes one entry per collected variable value, mask included. These are added with plain
        /// List.Add, so repeated values are kept.
        /// </summary>
        private static List<TestedVariableType> GetTestedVariables(IEnumerable<VariableValueType> inputVariables)
        {
            var testedVariables = new List<TestedVariableType>();

            foreach (var inputVariable in inputVariables)
            {
                testedVariables.Add(new TestedVariableType
                    {
                        VariableId = inputVariable.Id,
                        Value = inputVariable.Value,
                        Mask = inputVariable.Mask
                    });
            }

            return testedVariables;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if two references share an ItemRef. Each entry
        /// starts with only its ItemId, and EvaluateObjectByStates sets its Result later.
        /// </summary>
        private static Dictionary<int, TestedItemType> GetTestedItems(IEnumerable<ReferenceScType> inputRefs)
        {
            var testedItems = new Dictionary<int, TestedItemType>();

            foreach (var inputRef in inputRefs)
            {
                testedItems.Add(inputRef.ItemRef,
                                new TestedItemType
                                    {
                                        ItemId = inputRef.ItemRef
                                    });
            }
            return testedItems;
        }

        /// <summary>
        /// Wraps the text in a MessageType of the given level and adds it to the current test's
        /// messages through the Add overload that takes _comparerMessage.
        /// </summary>
        private void AddMessage(string message, MessageLevelEnumeration messageLevel)
        {
            var messageTypeToAdd = new MessageType
                {
                    Level = messageLevel,
                    Value = message
                };

            _testResult.Messages.Add(messageTypeToAdd, _comparerMessage);
        }

        /// <summary>
        /// errorFormat must contain a {0} placeholder, which is filled with the element's name; the
        /// message is added at Error level.
        /// </summary>
        private void AddMessageError(IDataElement errorDataElmt, string errorFormat)
        {
            var messageTypeToAdd = new MessageType
                {
                    Level = MessageLevelEnumeration.Error,
                    Value = string.Format(errorFormat, errorDataElmt.Name)
                };

            _testResult.Messages.Add(messageTypeToAdd, _comparerMessage);
        }

        /// <summary>
        /// Adds the given text as an Error-level message to the current test result.
        /// </summary>
        private void AddMessageError(string message)
        {
            var messageTypeToAdd = new MessageType
            {
                Level = MessageLevelEnumeration.Error,
                Value = message
            };

            _testResult.Messages.Add(messageTypeToAdd, _comparerMessage);
        }

        /// <summary>
        /// Every exit from Evaluate passes through here, so the returned value and the Result on
        /// the out TestResultType always agree.
        /// </summary>
        private ResultEnumeration GetTestResult(ResultEnumeration result)
        {
            _testResult.Result = result;
            return result;
        }
    }
}
