/*
 * Reduces collections of per-part outcomes to a single outcome. Each method first tallies how many
 * entries carry each enumeration value. It then picks the result from those tallies through an
 * ordered chain of checks, so the order of entries in the input never matters. Criterion results
 * are combined under a logical operator, item statuses become the flag of a collected object, and
 * several flags merge into one. No state is shared, so the methods can be called in any order.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;

#endregion

namespace Scap.Logic.Utils
{
    internal static class Helper
    {
        #region combining results

        /// <summary>
        /// matches the results of every single criteria to
        /// a general result
        /// </summary>
        /// <param name="input"></param>
        /// <param name="termCombine"></param>
        /// <returns></returns>
        public static ResultEnumeration CombineResultsByOperator(this List<ResultEnumeration> input,
            OperatorEnumeration termCombine)
        {
            // Each Count is a separate pass over input. The branches below look only at these six
            // tallies.
            var trueResultsCount = input.Count(i => i == ResultEnumeration.True);
            var falseResultsCount = input.Count(i => i == ResultEnumeration.False);
            var unknownResultsCount = input.Count(i => i == ResultEnumeration.Unknown);
            var notEvaluatedResultCount = input.Count(i => i == ResultEnumeration.NotEvaluated);
            var notApplicableResultCount = input.Count(i => i == ResultEnumeration.NotApplicable);
            var errorResultCount = input.Count(i => i == ResultEnumeration.Error);
            // Unknown is the fallback. It is returned for an empty list, for an operator outside
            // the four handled cases, and for any mix that no branch matches.
            var returnResult = ResultEnumeration.Unknown;

            switch (termCombine)
            {
                case OperatorEnumeration.AND:

                    // Terms written as >= 0 never restrict anything, since counts cannot be
                    // negative. Because the branches are tried in order, any False decides AND,
                    // then any Error, then Unknown, then NotEvaluated. NotApplicable entries are
                    // ignored unless they are all there is. Example: [True, NotApplicable] gives
                    // True, [True, Error, False] gives False, and [True, Unknown] gives Unknown.
                    if (trueResultsCount >= 1 && falseResultsCount == 0 && unknownResultsCount == 0 &&
                        notEvaluatedResultCount == 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.True;
                    }
                    else if (trueResultsCount >= 0 && falseResultsCount >= 1 && unknownResultsCount >= 0 &&
                             notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 && errorResultCount >= 0)
                    {
                        returnResult = ResultEnumeration.False;
                    }
                    else if (trueResultsCount >= 0 && falseResultsCount == 0 && unknownResultsCount >= 0 &&
                             notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 && errorResultCount >= 1)
                    {
                        returnResult = ResultEnumeration.Error;
                    }
                    else if (trueResultsCount >= 0 && falseResultsCount == 0 && unknownResultsCount >= 1 &&
                             notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.Unknown;
                    }
                    else if (trueResultsCount >= 0 && falseResultsCount == 0 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount >= 1 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotEvaluated;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount == 0 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount == 0 &&
                             notApplicableResultCount >= 1 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotApplicable;
                    }


                    break;

                case OperatorEnumeration.ONE:

                    // Exactly one True gives True only when nothing is Unknown, NotEvaluated or
                    // Error. False and NotApplicable entries do not matter here, so [True, False,
                    // NotApplicable] gives True.
                    if (trueResultsCount == 1 && falseResultsCount >= 0 && unknownResultsCount == 0 &&
                        notEvaluatedResultCount == 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.True;
                    }
                    else if (trueResultsCount >= 2 && falseResultsCount >= 0 && unknownResultsCount >= 0 &&
                             notEvaluatedResultCount >= 0 &&
                             notApplicableResultCount >= 0 && errorResultCount >= 0)
                    {
                        returnResult = ResultEnumeration.False;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount >= 1 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount == 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.False;
                    }
                    else if ((trueResultsCount == 0 || trueResultsCount == 1) && falseResultsCount >= 0 &&
                             unknownResultsCount >= 0 && notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 &&
                             errorResultCount >= 1)
                    {
                        returnResult = ResultEnumeration.Error;
                    }
                    else if ((trueResultsCount == 0 || trueResultsCount == 1) && falseResultsCount >= 0 &&
                             unknownResultsCount >= 1 && notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 &&
                             errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.Unknown;
                    }
                    else if ((trueResultsCount == 0 || trueResultsCount == 1) && falseResultsCount >= 0 &&
                             unknownResultsCount == 0 &&
                             notEvaluatedResultCount >= 1 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotEvaluated;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount == 0 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount == 0 &&
                             notApplicableResultCount >= 1 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotApplicable;
                    }


                    break;
                case OperatorEnumeration.OR:

                    // Any True decides OR regardless of the other entries, so [True, Error] gives
                    // True.
                    if (trueResultsCount >= 1 && falseResultsCount >= 0 && unknownResultsCount >= 0 &&
                        notEvaluatedResultCount >= 0 &&
                        notApplicableResultCount >= 0 && errorResultCount >= 0)
                    {
                        returnResult = ResultEnumeration.True;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount >= 1 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount == 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.False;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount >= 0 && unknownResultsCount >= 0 &&
                             notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 && errorResultCount >= 1)
                    {
                        returnResult = ResultEnumeration.Error;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount >= 0 && unknownResultsCount >= 1 &&
                             notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.Unknown;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount >= 0 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount >= 1 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotEvaluated;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount == 0 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount == 0 &&
                             notApplicableResultCount >= 1 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotApplicable;
                    }

                    break;

                case OperatorEnumeration.XOR:

                    // XOR is decided by the parity of the True count, and only when nothing is
                    // Unknown, NotEvaluated or Error. [True, False, False] has one True and gives
                    // True, while [True, True, False] has two and gives False.
                    if (trueResultsCount % 2 != 0 && falseResultsCount >= 0 && unknownResultsCount == 0 &&
                        notEvaluatedResultCount == 0 &&
                        notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.True;
                    }
                    else if (trueResultsCount % 2 == 0 && trueResultsCount + falseResultsCount >= 1 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount == 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.False;
                    }
                    else if (trueResultsCount >= 0 && falseResultsCount >= 0 && unknownResultsCount >= 0 &&
                             notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 && errorResultCount >= 1)
                    {
                        returnResult = ResultEnumeration.Error;
                    }
                    else if (trueResultsCount >= 0 && falseResultsCount >= 0 && unknownResultsCount >= 1 &&
                             notEvaluatedResultCount >= 0 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.Unknown;
                    }
                    else if (trueResultsCount >= 0 && falseResultsCount >= 0 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount >= 1 && notApplicableResultCount >= 0 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotEvaluated;
                    }
                    else if (trueResultsCount == 0 && falseResultsCount == 0 && unknownResultsCount == 0 &&
                             notEvaluatedResultCount == 0 &&
                             notApplicableResultCount >= 1 && errorResultCount == 0)
                    {
                        returnResult = ResultEnumeration.NotApplicable;
                    }

                    break;
            }

            return returnResult;
        }

        #endregion

        #region matching status of collected items and building flag

        /// <summary>
        /// derives the flag of a collected object from the status of its items
        /// </summary>
        /// <param name="targetList"></param>
        /// <returns></returns>
        public static FlagEnumeration MatchStatusItemsToCollectedObj(IEnumerable<ItemType> targetList)
        {
            var existsItemsCount = 0;
            var doesNotExistItemsCount = 0;
            var notCollectedItemsCount = 0;
            var errorItemsCount = 0;

            // Statuses are tallied in one pass over targetList. A status outside the four handled
            // ones throws ArgumentOutOfRangeException before any flag is chosen.
            foreach (var item in targetList)
            {
                switch (item.Status)
                {
                    case StatusEnumeration.Exists:
                        existsItemsCount++;
                        break;
                    case StatusEnumeration.DoesNotExist:
                        doesNotExistItemsCount++;
                        break;
                    case StatusEnumeration.NotCollected:
                        notCollectedItemsCount++;
                        break;
                    case StatusEnumeration.Error:
                        errorItemsCount++;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Error only when every item is Error. An Error mixed with other statuses falls
            // through to the later checks.
            if (errorItemsCount >= 1 && existsItemsCount == 0 && doesNotExistItemsCount == 0 &&
                notCollectedItemsCount == 0)
            {
                return FlagEnumeration.Error;
            }
            // doesNotExistItemsCount >= 0 places no bound, so this also matches an empty list.
            // Both no items and only DoesNotExist items yield DoesNotExist.
            if (errorItemsCount == 0 && existsItemsCount == 0 && doesNotExistItemsCount >= 0 &&
                notCollectedItemsCount == 0)
            {
                return FlagEnumeration.DoesNotExist;
            }
            // NotCollected only when every item is NotCollected.
            if (errorItemsCount == 0 && existsItemsCount == 0 && doesNotExistItemsCount == 0 &&
                notCollectedItemsCount >= 1)
            {
                return FlagEnumeration.NotCollected;
            }
            // What remains is a mix of statuses. It is Complete if no item is NotCollected, else
            // Incomplete. For example, [Exists, NotCollected] gives Incomplete and [Exists,
            // DoesNotExist] gives Complete. [DoesNotExist, Error] also gives Complete, since each
            // earlier check needs the other count to be zero.
            return notCollectedItemsCount < 1 ? FlagEnumeration.Complete : FlagEnumeration.Incomplete;
        }

        /// <summary>
        /// combines the flags of several items to
        /// a general flag
        /// </summary>
        /// <param name="flags"></param>
        /// <returns></returns>
        public static FlagEnumeration MatchFlagItemsToFlagsVariables(this List<FlagEnumeration> flags)
        {
            // Every later check requires the higher-ranked counts to be zero, so the outcome
            // follows a fixed precedence: Error, then NotApplicable, then NotCollected, then
            // DoesNotExist, then Incomplete, then Complete.
            var errorFlagCount = flags.Count(flag => flag == FlagEnumeration.Error);
            var completeFlagCount = flags.Count(flag => flag == FlagEnumeration.Complete);
            var incompleteFlagCount = flags.Count(flag => flag == FlagEnumeration.Incomplete);
            var doesNotExistFlagCount = flags.Count(flag => flag == FlagEnumeration.DoesNotExist);
            var notCollectedFlagCount = flags.Count(flag => flag == FlagEnumeration.NotCollected);
            var notApplicableFlagCount = flags.Count(flag => flag == FlagEnumeration.NotApplicable);

            if (errorFlagCount >= 1 && completeFlagCount >= 0 && incompleteFlagCount >= 0 &&
                doesNotExistFlagCount >= 0 && notCollectedFlagCount >= 0 && notApplicableFlagCount >= 0)
            {
                return FlagEnumeration.Error;
            }
            // Complete only when every entry is Complete.
            if ((errorFlagCount == 0 && completeFlagCount >= 1 && incompleteFlagCount == 0 &&
                 doesNotExistFlagCount == 0 &&
                 notCollectedFlagCount == 0 && notApplicableFlagCount == 0))
            {
                return FlagEnumeration.Complete;
            }
            if ((errorFlagCount == 0 && completeFlagCount >= 0 && incompleteFlagCount >= 1 &&
                 doesNotExistFlagCount == 0 &&
                 notCollectedFlagCount == 0 && notApplicableFlagCount == 0))
            {
                return FlagEnumeration.Incomplete;
            }
            // Example: [Complete, Incomplete, DoesNotExist] gives DoesNotExist. Adding a
            // NotCollected entry to it would give NotCollected instead.
            if ((errorFlagCount == 0 && completeFlagCount >= 0 && incompleteFlagCount >= 0 &&
                 doesNotExistFlagCount >= 1 &&
                 notCollectedFlagCount == 0 && notApplicableFlagCount == 0))
            {
                return FlagEnumeration.DoesNotExist;
            }
            if ((errorFlagCount == 0 && completeFlagCount >= 0 && incompleteFlagCount >= 0 &&
                 doesNotExistFlagCount >= 0 &&
                 notCollectedFlagCount >= 1 && notApplicableFlagCount == 0))
            {
                return FlagEnumeration.NotCollected;
            }
            if ((errorFlagCount == 0 && completeFlagCount >= 0 && incompleteFlagCount >= 0 &&
                 doesNotExistFlagCount >= 0 &&
                 notCollectedFlagCount >= 0 && notApplicableFlagCount >= 1))
            {
                return FlagEnumeration.NotApplicable;
            }
            // Reached when none of the six counted flags is present, which includes an empty list;
            // the result is then Error.
            return FlagEnumeration.Error;
        }

        #endregion
    }
}
