using System.Collections.Generic;
using Scap.Bridge.Oval.Model;
using Scap.Logic.Utils;
using Xunit;

namespace Security.Tests.Logic
{
    /// <summary>
    /// The flag of a set object from the flags of its two operand sets, cell by cell against the
    /// OVAL set_operator tables.
    /// </summary>
    public class SetHelperTests
    {
        private static readonly FlagEnumeration[] Order =
        {
            FlagEnumeration.Error, FlagEnumeration.Complete, FlagEnumeration.Incomplete,
            FlagEnumeration.DoesNotExist, FlagEnumeration.NotCollected, FlagEnumeration.NotApplicable
        };

        private static readonly Dictionary<string, FlagEnumeration> Codes = new Dictionary<string, FlagEnumeration>
        {
            { "E", FlagEnumeration.Error }, { "C", FlagEnumeration.Complete }, { "I", FlagEnumeration.Incomplete },
            { "DNE", FlagEnumeration.DoesNotExist }, { "NC", FlagEnumeration.NotCollected }, { "NA", FlagEnumeration.NotApplicable }
        };

        /// <summary>
        /// Each row is the first operand and each column the second, both in the order E C I DNE NC
        /// NA. COMPLEMENT is A minus B: A \ empty keeps A's flag, empty \ B does not exist, and an
        /// incomplete B is an error.
        /// </summary>
        [Theory]
        [InlineData(SetOperatorEnumeration.UNION,
            "E E E E E E", "E C I C I C", "E I I I I I", "E C I DNE I DNE", "E I I I NC NC", "E C I DNE NC NA")]
        [InlineData(SetOperatorEnumeration.INTERSECTION,
            "E E E DNE E E", "E C I DNE NC C", "E I I DNE NC I", "DNE DNE DNE DNE DNE DNE", "E NC NC DNE NC NC", "E C I DNE NC NA")]
        [InlineData(SetOperatorEnumeration.COMPLEMENT,
            "E E E E E E", "E C E C NC E", "E I E I NC E", "DNE DNE DNE DNE DNE E", "E NC NC NC NC E", "E E E E E E")]
        public void FlagTable_FollowsOval(SetOperatorEnumeration op, string error, string complete, string incomplete,
            string doesNotExist, string notCollected, string notApplicable)
        {
            var rows = new[] { error, complete, incomplete, doesNotExist, notCollected, notApplicable };
            var helper = new SetHelper();
            var wrong = new List<string>();

            for (var first = 0; first < Order.Length; first++)
            {
                var cells = rows[first].Split(' ');
                for (var second = 0; second < Order.Length; second++)
                {
                    var actual = helper.GetNewFlagForSet(op, Order[first], Order[second]);
                    if (actual != Codes[cells[second]])
                    {
                        wrong.Add($"{op}({Order[first]}, {Order[second]}) = {actual}, expected {Codes[cells[second]]}");
                    }
                }
            }

            Assert.Empty(wrong);
        }
    }
}
