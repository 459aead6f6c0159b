/*
 * Gives the flag for a set built from two other sets by complement, intersection or union, reading
 * it from one of three lookup tables according to each operand set's flag. The constructor fills
 * the tables once through LoadMatrixFlags, and afterwards GetNewFlagForSet only reads them. Each
 * table holds 36 entries, one for every ordered pair of the flags error, complete, incomplete,
 * doesnotexist, notcollected and notapplicable, under a string key built by GetNameCombination.
 * Complement is the only operator whose lookup swaps the operands, and the only one whose result
 * depends on their order.
 */
using System.Collections.Generic;
using Scap.Bridge.Oval.Model;

namespace Scap.Logic.Utils
{
    internal class SetHelper
    {
        /// <summary>
        /// Keys are "first-second" flag names, "second-first" in the complement table, so operand
        /// order matters: complete minus doesnotexist gives complete, but doesnotexist minus
        /// complete gives doesnotexist.
        /// </summary>
        private readonly Dictionary<string, FlagEnumeration> _matrixComplementFlags;
        /// <summary>
        /// Intersection table, keyed first-second. It is symmetric, so A with B gives the same flag
        /// as B with A: complete-incomplete and incomplete-complete both give incomplete.
        /// </summary>
        private readonly Dictionary<string, FlagEnumeration> _matrixIntersectionFlags;
        /// <summary>
        /// Union table, keyed first-second and symmetric like the intersection table. It differs
        /// mainly in letting error win over every flag, and in turning complete or doesnotexist
        /// paired with notcollected into incomplete.
        /// </summary>
        private readonly Dictionary<string, FlagEnumeration> _matrixUnionFlags;

        public SetHelper()
        {
            // These dictionaries use the default string comparer, which is ordinal and
            // case-sensitive, so a lookup key must match the stored key exactly.
            _matrixComplementFlags = new Dictionary<string, FlagEnumeration>();
            _matrixIntersectionFlags = new Dictionary<string, FlagEnumeration>();
            _matrixUnionFlags = new Dictionary<string, FlagEnumeration>();

            // Runs after the three dictionaries are created because it adds straight into them.
            // Dictionary.Add throws ArgumentException on a repeated key, so each flag pair may be
            // added only once per table.
            LoadMatrixFlags();
        }

        /// <summary>
        /// Returns the flag for the result of the operation applied to two sets, with one
        /// dictionary lookup per call. For example, UNION of complete and notcollected builds
        /// "complete-notcollected" and returns incomplete, while INTERSECTION of the same pair
        /// returns notcollected. A flag with no entry in the chosen table makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public FlagEnumeration GetNewFlagForSet(SetOperatorEnumeration operation,
            FlagEnumeration firstOperandFlag, FlagEnumeration secondOperandFlag)
        {
            // Built up front but used only by the intersection and union branches; the complement
            // branch builds its own swapped key.
            string key = GetNameCombination(firstOperandFlag, secondOperandFlag);

            switch (operation)
            {
                case SetOperatorEnumeration.COMPLEMENT:
                    // Swaps the operands to match the second-first keys of the complement table.
                    // For incomplete minus complete it looks up "complete-incomplete" and gets
                    // incomplete; the unswapped key "incomplete-complete" would give error.
                    return _matrixComplementFlags[GetNameCombination(secondOperandFlag, firstOperandFlag)];
                // The intersection and union tables are symmetric, so in these two branches
                // operand order does not change the result.
                case SetOperatorEnumeration.INTERSECTION:
                    return _matrixIntersectionFlags[key];
                case SetOperatorEnumeration.UNION:
                    return _matrixUnionFlags[key];
                default:
                    // Any operator other than these three yields error rather than an exception.
                    return FlagEnumeration.error;
            }
        }

        /// <summary>
        /// Builds the key from the enum member names joined by a hyphen, so complete and
        /// notcollected give "complete-notcollected". Filling and lookup both go through this
        /// method, so the key spelling always agrees between them.
        /// </summary>
        private string GetNameCombination(FlagEnumeration firstOperandFlag, FlagEnumeration secondOperandFlag)
        {
            // The string concatenation calls ToString on secondOperandFlag as well, so both halves
            // of the key are member names.
            return firstOperandFlag.ToString() + "-" + secondOperandFlag;
        }

        /// <summary>
        /// Fills each table row by row, six entries per row, grouped by the first name in the key;
        /// in the complement table that first name is the second operand.
        /// </summary>
        private void LoadMatrixFlags()
        {
            // Complement table, keyed second-first: the result holds the first set's items minus
            // those in the second set, so the first operand (the column) mostly decides the flag.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.error),
                FlagEnumeration.error);
            // This row fixes error as the second operand, which makes the result error for five of
            // the six first flags.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.complete),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.incomplete),
                FlagEnumeration.error);
            // A first operand of doesnotexist gives doesnotexist whatever the second flag is,
            // unless that is notapplicable.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.notcollected),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // A complete second set leaves the first set's flag unchanged, except that a
            // notapplicable first set gives error.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.complete),
                FlagEnumeration.complete);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            // A notapplicable first set gives error in every row of this table, so a complement
            // with notapplicable on either side always ends in error.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // With an incomplete second set, only doesnotexist and notcollected first sets keep
            // their flag, and the other four first flags give error.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.error),
                FlagEnumeration.error);
            // A complete first set minus an incomplete one gives error, not incomplete.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.complete),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.incomplete),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // A doesnotexist second set produces the same row as a complete one: each first flag
            // passes through, except notapplicable, which gives error.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.complete),
                FlagEnumeration.complete);
            _matrixComplementFlags.Add(
                GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixComplementFlags.Add(
                GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // A notcollected second set turns a complete or incomplete first set into
            // notcollected, while error, doesnotexist and notcollected keep their own flag.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.complete),
                FlagEnumeration.notcollected);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.incomplete),
                FlagEnumeration.notcollected);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // A second operand of notapplicable gives error in the complement table whatever the
            // first flag is.
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.complete),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.incomplete),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.doesnotexist),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.notcollected),
                FlagEnumeration.error);
            _matrixComplementFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // In the intersection table, error wins over every flag except doesnotexist.
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.complete),
                FlagEnumeration.error);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.incomplete),
                FlagEnumeration.error);
            // doesnotexist wins over every flag in this table, including error, so any pair
            // holding doesnotexist gives doesnotexist.
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.notcollected),
                FlagEnumeration.error);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // complete yields to the other flag, so complete with notcollected gives notcollected.
            // With notapplicable it stays complete.
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.complete),
                FlagEnumeration.complete);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.notapplicable),
                FlagEnumeration.complete);

            // incomplete yields only to error, doesnotexist and notcollected; with complete,
            // incomplete or notapplicable it stays incomplete.
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.complete),
                FlagEnumeration.incomplete);
            _matrixIntersectionFlags.Add(
                GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixIntersectionFlags.Add(
                GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.notapplicable),
                FlagEnumeration.incomplete);

            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.error),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.complete),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(
                GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.incomplete),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(
                GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.notcollected),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.notapplicable),
                FlagEnumeration.doesnotexist);

            // notcollected wins over complete, incomplete and notapplicable, but gives way to
            // error and doesnotexist.
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.complete),
                FlagEnumeration.notcollected);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.incomplete),
                FlagEnumeration.notcollected);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.notapplicable),
                FlagEnumeration.notcollected);

            // notapplicable is neutral here: paired with any flag it returns that flag, and the
            // notapplicable entry in every other row does the same.
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.complete),
                FlagEnumeration.complete);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.notcollected),
                FlagEnumeration.notcollected);
            _matrixIntersectionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.notapplicable),
                FlagEnumeration.notapplicable);

            // In the union table error wins over every flag, including doesnotexist, unlike in the
            // intersection table.
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.complete),
                FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.incomplete),
                FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.doesnotexist),
                FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.notcollected), FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.error, FlagEnumeration.notapplicable),
                FlagEnumeration.error);

            // complete stays complete with complete, doesnotexist or notapplicable. It drops to
            // incomplete with incomplete or notcollected, and gives error with error.
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.error), FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.complete), FlagEnumeration.complete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.doesnotexist),
                FlagEnumeration.complete);
            // The intersection table gives notcollected for this same pair, whereas union gives
            // incomplete.
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.notcollected), FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.complete, FlagEnumeration.notapplicable), FlagEnumeration.complete);

            // incomplete wins over every flag except error.
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.complete),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.doesnotexist),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.notcollected),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.incomplete, FlagEnumeration.notapplicable),
                FlagEnumeration.incomplete);

            // doesnotexist gives way to error, complete and incomplete, and stays doesnotexist
            // with itself or notapplicable. With notcollected it becomes incomplete.
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.complete),
                FlagEnumeration.complete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.notcollected),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.doesnotexist, FlagEnumeration.notapplicable),
                FlagEnumeration.doesnotexist);

            // notcollected with complete, incomplete or doesnotexist gives incomplete; it stays
            // notcollected only with itself or notapplicable.
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.error), FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.complete), FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.doesnotexist),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.notcollected), FlagEnumeration.notcollected);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notcollected, FlagEnumeration.notapplicable), FlagEnumeration.notcollected);

            // notapplicable is neutral in union as it is in intersection, so the result is always
            // the other flag.
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.error),
                FlagEnumeration.error);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.complete), FlagEnumeration.complete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.incomplete),
                FlagEnumeration.incomplete);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.doesnotexist),
                FlagEnumeration.doesnotexist);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.notcollected), FlagEnumeration.notcollected);
            _matrixUnionFlags.Add(GetNameCombination(FlagEnumeration.notapplicable, FlagEnumeration.notapplicable), FlagEnumeration.notapplicable);
        }
    }
}
