/*
 * Resolves variables with a VariableProcessor and checks the VariableInfo that its indexer
 * returns. Most cases wrap one component in a local string variable under LocalId, build a new
 * processor over the shared dictionaries and read that id. External cases instead put a
 * declaration with its checks under ExternalId and the supplied values in the externals
 * dictionary. Object components get their items through the delegate, which indexes _objects by
 * object id. The constructor adds constant oval:t:var:1 with "x", "y", "x", whose repeated "x"
 * shows which functions keep duplicates and which drop them. The last theory calls
 * CombineResultsByOperator directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Logic.Utils;
using Scap.Logic.VarProcessor;
using Xunit;

namespace Security.Tests.Logic
{
    /// <summary>
    /// Local variable functions, external variable checks and object components, each resolved
    /// through the processor's indexer.
    /// </summary>
    public class VariableProcessorTests
    {
        /// <summary>
        /// Id of the local variable that Resolve overwrites on each call.
        /// </summary>
        private const string LocalId = "oval:t:var:100";
        /// <summary>
        /// Id shared by the external variable's declaration and its supplied values.
        /// </summary>
        private const string ExternalId = "oval:t:var:200";

        /// <summary>
        /// Variable declarations by id, handed to every processor built here.
        /// </summary>
        private readonly Dictionary<string, VariableType> _variables = new Dictionary<string, VariableType>();
        /// <summary>
        /// Values supplied for external variables, keyed by the same id as the declaration.
        /// </summary>
        private readonly Dictionary<string, VariableType> _externals = new Dictionary<string, VariableType>();
        /// <summary>
        /// Items and flag per object id, read only through the processor's delegate.
        /// </summary>
        private readonly Dictionary<string, ItemsPacket> _objects = new Dictionary<string, ItemsPacket>();

        public VariableProcessorTests()
        {
            // Three values with "x" twice, used by the Begin, Concat, Count, End and Unique cases.
            Constant("oval:t:var:1", "x", "y", "x");
        }

        /// <summary>
        /// Example: 1.5 + 2 gives "3.5", and 1.5 * 2 gives "3", written without a decimal part.
        /// </summary>
        [Theory]
        [InlineData(ArithmeticEnumeration.Add, "3.5")]
        [InlineData(ArithmeticEnumeration.Multiply, "3")]
        public void Arithmetic(ArithmeticEnumeration operation, string expected)
        {
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.Arithmetic,
                ArithmeticOperation = operation,
                Values = { Literal("1.5"), Literal("2") }
            }), expected);
        }

        [Fact]
        public void Begin_AddsPrefixWhereMissing()
        {
            // Each value keeps its place: "x" already starts with "x" and stays, while "y" becomes
            // "xy".
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.Begin,
                Character = "x",
                Values = { Var("oval:t:var:1") }
            }), "x", "xy", "x");
        }

        [Fact]
        public void Concat_JoinsEveryCombination()
        {
            // One result per combination in order: "a" joined with "x", "y", "x" gives "ax", "ay",
            // "ax", duplicate included.
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.Concat,
                Values = { Literal("a"), Var("oval:t:var:1") }
            }), "ax", "ay", "ax");
        }

        [Fact]
        public void Count_CountsAllValues()
        {
            // Counts values across all components, duplicates included: three from the variable
            // plus one literal gives "4".
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.Count,
                Values = { Var("oval:t:var:1"), Literal("z") }
            }), "4");
        }

        [Fact]
        public void End_AddsSuffixWhereMissing()
        {
            // "x" gains the suffix and becomes "xy", while "y" already ends with it and is left
            // alone.
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.End,
                Character = "y",
                Values = { Var("oval:t:var:1") }
            }), "xy", "y", "xy");
        }

        [Fact]
        public void EscapeRegex_EscapesMetacharacters()
        {
            // The dot, star and both brackets get a backslash; the letters are left as they are.
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.EscapeRegex,
                Values = { Literal("a.b*c[d]") }
            }), @"a\.b\*c\[d\]");
        }

        [Fact]
        public void Split_KeepsEmptyParts()
        {
            // Splitting "-abc-" on "-" gives three parts, with the empty text before the first and
            // after the last delimiter kept.
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.Split,
                Delimiter = "-",
                Values = { Literal("-abc-") }
            }), "", "abc", "");
        }

        [Fact]
        public void Substring_IsOneBased()
        {
            // Positions count from 1: start 2 is "b", and three characters from it give "bcd".
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.Substring,
                SubstringStart = 2,
                SubstringLength = 3,
                Values = { Literal("abcdef") }
            }), "bcd");
        }

        /// <summary>
        /// OVAL: the value of the first component is subtracted from the value of the second.
        /// </summary>
        [Fact]
        public void TimeDifference_IsSecondMinusFirst()
        {
            // The two literals lie one day apart, so the second minus the first is 86400 seconds;
            // taking them the other way round would give a negative number.
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.TimeDifference,
                Values = { Literal("20240101"), Literal("20240102") }
            }), "86400");
        }

        [Fact]
        public void Unique_KeepsFirstOccurrences()
        {
            // From "x", "y", "x", "y", "z" only first occurrences survive, in their order: "x",
            // "y", "z".
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.Unique,
                Values = { Var("oval:t:var:1"), Literal("y"), Literal("z") }
            }), "x", "y", "z");
        }

        [Fact]
        public void RegexCapture_TakesFirstGroup()
        {
            // Only the first match, "1.2", is used, and of it only group 1, so "3" and group 2 are
            // not returned.
            AssertResolves(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.RegexCapture,
                Pattern = @"(\d+)\.(\d+)",
                Values = { Literal("version 1.2.3") }
            }), "1");
        }

        [Fact]
        public void GlobToRegex_GivesMatchingRegex()
        {
            // The produced regex is judged by what it matches, not by its exact text.
            var info = Resolve(Fn(new FunctionGroup
            {
                Type = FunctionGroupEnumeration.GlobToRegex,
                Values = { Literal("/etc/*.conf") }
            }));

            Assert.Equal(FlagEnumeration.Complete, info.Flag);
            // A file directly in /etc matches, but one in a subdirectory does not, because '*'
            // stays inside one path segment.
            Assert.Matches(info.Values.Single(), "/etc/a.conf");
            Assert.DoesNotMatch(info.Values.Single(), "/etc/d/a.conf");
        }

        /// <summary>
        /// The object's items are read through the delegate: existing entities named item_field of
        /// existing items give the values, and the object's flag is carried over.
        /// </summary>
        [Fact]
        public void ObjectComponent_ReadsItemField()
        {
            // This item has a "path" entity but an Error status, so its value must not be read.
            var skipped = Item(new EntityItemType("path", "/b"));
            skipped.Status = StatusEnumeration.Error;
            // The packet holds an existing item, the Error item and an item whose "path" entity
            // has status DoesNotExist; only "/a" qualifies, and the Incomplete flag is kept.
            _objects.Add("oval:t:obj:1", new ItemsPacket(FlagEnumeration.Incomplete, new List<ItemType>
            {
                Item(new EntityItemType("path", "/a")), skipped, Item(new EntityItemType("path", StatusEnumeration.DoesNotExist))
            }));

            var info = Resolve(Obj("oval:t:obj:1", "path"));

            Assert.Equal(FlagEnumeration.Incomplete, info.Flag);
            Assert.Equal(new[] { "/a" }, info.Values);
        }

        [Fact]
        public void ObjectComponent_ReadsRecordField()
        {
            // A record entity whose value is null and whose fields are user "root" and perm "rw".
            var acl = new EntityItemType("acl", null, DatatypeEnumeration.Record);
            acl.Fields.Add(new ItemFieldType { Name = "user", Value = "root" });
            acl.Fields.Add(new ItemFieldType { Name = "perm", Value = "rw" });
            _objects.Add("oval:t:obj:1", new ItemsPacket(FlagEnumeration.Complete, new List<ItemType> { Item(acl) }));
            var component = Obj("oval:t:obj:1", "acl");
            // record_field picks the "perm" field inside the "acl" record, giving "rw".
            component.ObjectComponent.RecordField = "perm";

            AssertResolves(component, "rw");
        }

        [Fact]
        public void ObjectComponent_OfObjectThatDoesNotExist_IsError()
        {
            // The object flag is DoesNotExist and it has no items, which leaves the variable with
            // no values and makes it Error.
            _objects.Add("oval:t:obj:1", new ItemsPacket(FlagEnumeration.DoesNotExist, new List<ItemType>()));

            Assert.Equal(FlagEnumeration.Error, Resolve(Obj("oval:t:obj:1", "path")).Flag);
        }

        [Fact]
        public void External_WithoutChecks_TakesGivenValues()
        {
            // With no possible values and no restrictions, the supplied values are taken as they
            // are and the flag is Complete.
            var info = ResolveExternal(new VariableType { Datatype = DatatypeEnumeration.String }, "a", "b");

            Assert.Equal(FlagEnumeration.Complete, info.Flag);
            Assert.Equal(new[] { "a", "b" }, info.Values);
        }

        [Theory]
        [InlineData("b", FlagEnumeration.Complete)]
        [InlineData("c", FlagEnumeration.Error)]
        public void External_PossibleValue(string given, FlagEnumeration expected)
        {
            // "b" is one of the listed possible values, so it is accepted; "c" is not listed and
            // gives Error.
            var external = new VariableType { Datatype = DatatypeEnumeration.String };
            external.PossibleValues.Add(new PossibleValueAndRestrictionType { Value = "a" });
            external.PossibleValues.Add(new PossibleValueAndRestrictionType { Value = "b" });

            Assert.Equal(expected, ResolveExternal(external, given).Flag);
        }

        /// <summary>
        /// One restriction group: greater than 5 and less than 10, compared as int.
        /// </summary>
        [Theory]
        [InlineData("7", FlagEnumeration.Complete)]
        [InlineData("12", FlagEnumeration.Error)]
        public void External_PossibleRestriction(string given, FlagEnumeration expected)
        {
            // The int datatype matters here: as numbers "7" lies between 5 and 10, while a text
            // comparison would put "7" after "10".
            var external = new VariableType { Datatype = DatatypeEnumeration.Int };
            var restriction = new PossibleValueAndRestrictionType { RestrictionOperator = OperatorEnumeration.AND };
            restriction.Restrictions.Add(new RestrictionType { Operation = OperationEnumeration.GreaterThan, Value = "5" });
            restriction.Restrictions.Add(new RestrictionType { Operation = OperationEnumeration.LessThan, Value = "10" });
            external.PossibleRestrictions.Add(restriction);

            Assert.Equal(expected, ResolveExternal(external, given).Flag);
        }

        /// <summary>
        /// Restriction results joined by XOR: none at all stay Unknown, only NotApplicable ones
        /// give NotApplicable.
        /// </summary>
        [Theory]
        [InlineData("", ResultEnumeration.Unknown)]
        [InlineData("NotApplicable NotApplicable", ResultEnumeration.NotApplicable)]
        public void Xor_WithoutTrueOrFalse(string results, ResultEnumeration expected)
        {
            // Each token is parsed as a ResultEnumeration name; an empty string gives an empty
            // list.
            var input = results.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => (ResultEnumeration)Enum.Parse(typeof(ResultEnumeration), r)).ToList();

            Assert.Equal(expected, input.CombineResultsByOperator(OperatorEnumeration.XOR));
        }

        /// <summary>
        /// Wraps the component in a local string variable under LocalId, replacing any earlier one,
        /// and resolves it with a new processor so no earlier result is reused.
        /// </summary>
        private VariableInfo Resolve(ComponentGroup component)
        {
            var local = new VariableType { Id = LocalId, Type = VariableTypeEnumeration.Local, Datatype = DatatypeEnumeration.String };
            local.Components.Add(component);
            _variables[LocalId] = local;
            return new VariableProcessor(_variables, _externals, id => _objects[id])[LocalId];
        }

        private void AssertResolves(ComponentGroup component, params string[] expected)
        {
            var info = Resolve(component);

            // When the flag is not Complete, the failure text shows the flag and any message
            // value.
            Assert.True(info.Flag == FlagEnumeration.Complete, info.Flag + ": " + info.Message?.Value);
            Assert.Equal(expected, info.Values);
        }

        /// <summary>
        /// Declares the external variable and hands over the given values, as the external
        /// variables document would.
        /// </summary>
        private VariableInfo ResolveExternal(VariableType external, params string[] given)
        {
            // The passed declaration is changed in place to take the external id and type.
            external.Id = ExternalId;
            external.Type = VariableTypeEnumeration.External;
            _variables[ExternalId] = external;
            // The supplied values go into a separate declaration with the same id, while the
            // checks stay on the one in _variables.
            _externals[ExternalId] = new VariableType { Id = ExternalId, Type = VariableTypeEnumeration.External, Values = given.ToList() };
            return new VariableProcessor(_variables, _externals, id => _objects[id])[ExternalId];
        }

        /// <summary>
        /// Stores a constant variable under the id with the values in the given order, replacing
        /// any earlier one.
        /// </summary>
        private void Constant(string id, params string[] values)
        {
            _variables[id] = new VariableType { Id = id, Type = VariableTypeEnumeration.Constant, Values = values.ToList() };
        }

        /// <summary>
        /// Wraps one entity in a "file_item" so that object components have an item field to read.
        /// </summary>
        private static ItemType Item(EntityItemType entity)
        {
            var item = new ItemType { Name = "file_item" };
            item.Entities.Add(entity);
            return item;
        }

        /// <summary>
        /// A literal component with one fixed text value.
        /// </summary>
        private static ComponentGroup Literal(string value)
        {
            return new ComponentGroup { Type = ComponentGroupEnumeration.Literal, LiteralComponent = new LiteralComponentType { Value = value } };
        }

        /// <summary>
        /// A component that takes every value of the variable with the given id.
        /// </summary>
        private static ComponentGroup Var(string id)
        {
            return new ComponentGroup { Type = ComponentGroupEnumeration.Variable, VariableComponent = new VariableComponentType { VarRef = id } };
        }

        /// <summary>
        /// A component that reads item_field from the items of the given object; a record field can
        /// be set afterwards.
        /// </summary>
        private static ComponentGroup Obj(string objectRef, string itemField)
        {
            return new ComponentGroup
            {
                Type = ComponentGroupEnumeration.Object,
                ObjectComponent = new ObjectComponentType { ObjectRef = objectRef, ItemField = itemField }
            };
        }

        /// <summary>
        /// Wraps a function group so it can be used as a component.
        /// </summary>
        private static ComponentGroup Fn(FunctionGroup function)
        {
            return new ComponentGroup { Type = ComponentGroupEnumeration.Function, Function = function };
        }
    }
}
