/*
 * Runs the Evaluator on one hand-built OVAL test and checks the result it returns. Each case first
 * calls Collect or CollectOneValuePerItem to register items under the fixed object id, then
 * AddState for each state. Evaluate then builds the test from those pieces and a fresh Evaluator.
 * Evaluate copies the state references when it is called, so every state must be added before it.
 * _result is only set by Evaluate and is read afterwards for tested items, variables and messages.
 * Item values and statuses are given as space-separated tokens that Tokens splits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Results;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Logic;
using Scap.Logic.Utils;
using Scap.Logic.VarProcessor;
using Xunit;

namespace Security.Tests.Logic
{
    /// <summary>
    /// Evaluator rules, with the document, collected objects, item box and variable processor built
    /// the way the Collector hands them over. Item values and statuses are space-separated tokens.
    /// </summary>
    public class EvaluatorTests
    {
        /// <summary>
        /// The one object id used everywhere: the test's object_ref and the key under which Collect
        /// stores the collected object, so a second Collect replaces the first.
        /// </summary>
        private const string ObjId = "oval:t:obj:1";

        /// <summary>
        /// Holds the states and variables that the test and the state entities refer to by id.
        /// </summary>
        private readonly OvalDocument _doc = new OvalDocument();
        /// <summary>
        /// Collected objects by id, read by the Evaluator to find the flag and the item references
        /// of the test's object.
        /// </summary>
        private readonly Dictionary<string, CollectedObjectType> _collected = new Dictionary<string, CollectedObjectType>();
        /// <summary>
        /// The item box that resolves each ReferenceScType.ItemRef; Collect fails the test if an
        /// item is refused.
        /// </summary>
        private readonly ItemBox _items = new ItemBox();
        /// <summary>
        /// Packets served to the variable processor for object components; the delegate indexes
        /// this dictionary, so an unknown id throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, ItemsPacket> _packets = new Dictionary<string, ItemsPacket>();
        /// <summary>
        /// State ids in the order AddState added them; the count also numbers the next state id.
        /// </summary>
        private readonly List<string> _stateRefs = new List<string>();
        /// <summary>
        /// Filled through Evaluate's out parameter; null until Evaluate has run.
        /// </summary>
        private TestResultType _result;
        /// <summary>
        /// Counter that gives every built item a distinct path, starting at "/f1" because it is
        /// incremented before use.
        /// </summary>
        private int _next;

        /// <summary>
        /// One item per token, each with a single "value" entity, against one state wanting "a".
        /// Example: only_one with "a b" gives True because exactly the first item matches, and with
        /// "a a" gives False because both do.
        /// </summary>
        [Theory]
        [InlineData(CheckEnumeration.All, "a a", ResultEnumeration.True)]
        [InlineData(CheckEnumeration.All, "a b", ResultEnumeration.False)]
        [InlineData(CheckEnumeration.At_Least_One, "a b", ResultEnumeration.True)]
        [InlineData(CheckEnumeration.At_Least_One, "b b", ResultEnumeration.False)]
        [InlineData(CheckEnumeration.Only_One, "a b", ResultEnumeration.True)]
        [InlineData(CheckEnumeration.Only_One, "a a", ResultEnumeration.False)]
        [InlineData(CheckEnumeration.None_Satisfy, "b b", ResultEnumeration.True)]
        [InlineData(CheckEnumeration.None_Satisfy, "a b", ResultEnumeration.False)]
        public void Check_CombinesItemResults(CheckEnumeration check, string itemValues, ResultEnumeration expected)
        {
            CollectOneValuePerItem(FlagEnumeration.Complete, itemValues);
            AddState(Value("a"));

            Assert.Equal(expected, Evaluate(check));
            // Every item referenced by the collected object must come out with a real result, not
            // the NotEvaluated default.
            Assert.All(_result.TestedItems.Values, ti => Assert.NotEqual(ResultEnumeration.NotEvaluated, ti.Result));
        }

        /// <summary>
        /// Items here carry only their path entity and no state is added, so only the item statuses
        /// and the existence rule decide. Example: at_least_one_exists with "Exists Error" is True
        /// because one item exists, while a lone NotCollected gives Unknown.
        /// </summary>
        [Theory]
        [InlineData(ExistenceEnumeration.All_Exist, "Exists Exists", ResultEnumeration.True)]
        [InlineData(ExistenceEnumeration.All_Exist, "Exists DoesNotExist", ResultEnumeration.False)]
        [InlineData(ExistenceEnumeration.Any_Exist, "DoesNotExist", ResultEnumeration.True)]
        [InlineData(ExistenceEnumeration.Any_Exist, "Error", ResultEnumeration.Error)]
        [InlineData(ExistenceEnumeration.At_Least_One_Exists, "Exists Error", ResultEnumeration.True)]
        [InlineData(ExistenceEnumeration.At_Least_One_Exists, "NotCollected", ResultEnumeration.Unknown)]
        [InlineData(ExistenceEnumeration.None_Exist, "DoesNotExist", ResultEnumeration.True)]
        [InlineData(ExistenceEnumeration.None_Exist, "Exists", ResultEnumeration.False)]
        [InlineData(ExistenceEnumeration.Only_One_Exists, "Exists DoesNotExist", ResultEnumeration.True)]
        [InlineData(ExistenceEnumeration.Only_One_Exists, "Exists Exists", ResultEnumeration.False)]
        public void CheckExistence_JudgesItemStatuses(ExistenceEnumeration existence, string statuses, ResultEnumeration expected)
        {
            // Each token is parsed into a StatusEnumeration by name, giving one item per token.
            Collect(FlagEnumeration.Complete, Tokens(statuses).Select(s => Item(s)).ToArray());

            Assert.Equal(expected, Evaluate(existence: existence));
        }

        /// <summary>
        /// Flags error, not collected and not applicable decide alone; does not exist gives the
        /// existence outcome; incomplete keeps only a False under none_exist or only_one_exists.
        /// </summary>
        [Theory]
        [InlineData(FlagEnumeration.Error, ExistenceEnumeration.At_Least_One_Exists, "Exists", ResultEnumeration.Error)]
        [InlineData(FlagEnumeration.NotCollected, ExistenceEnumeration.At_Least_One_Exists, "", ResultEnumeration.Unknown)]
        [InlineData(FlagEnumeration.NotApplicable, ExistenceEnumeration.At_Least_One_Exists, "", ResultEnumeration.NotApplicable)]
        [InlineData(FlagEnumeration.DoesNotExist, ExistenceEnumeration.At_Least_One_Exists, "", ResultEnumeration.False)]
        [InlineData(FlagEnumeration.DoesNotExist, ExistenceEnumeration.None_Exist, "", ResultEnumeration.True)]
        [InlineData(FlagEnumeration.Incomplete, ExistenceEnumeration.At_Least_One_Exists, "", ResultEnumeration.Unknown)]
        [InlineData(FlagEnumeration.Incomplete, ExistenceEnumeration.None_Exist, "Exists", ResultEnumeration.False)]
        public void CollectedFlag_DecidesOrGatesExistence(FlagEnumeration flag, ExistenceEnumeration existence, string statuses,
            ResultEnumeration expected)
        {
            // An empty status string gives a collected object with no item references at all.
            Collect(flag, Tokens(statuses).Select(s => Item(s)).ToArray());
            AddState(Value("a"));

            Assert.Equal(expected, Evaluate(existence: existence));
        }

        /// <summary>
        /// With incomplete collection only a result the missing items cannot change is kept:
        /// a False under all, or a True under at least one. Everything else is Unknown.
        /// </summary>
        [Theory]
        [InlineData(CheckEnumeration.All, "a b", ResultEnumeration.False)]
        [InlineData(CheckEnumeration.All, "a a", ResultEnumeration.Unknown)]
        [InlineData(CheckEnumeration.At_Least_One, "a b", ResultEnumeration.True)]
        public void Check_OnIncompleteCollection(CheckEnumeration check, string itemValues, ResultEnumeration expected)
        {
            // Example: under all, "a b" is False because "b" already fails and no missing item can
            // make it pass, while "a a" becomes Unknown because a missing item might fail.
            CollectOneValuePerItem(FlagEnumeration.Incomplete, itemValues);
            AddState(Value("a"));

            Assert.Equal(expected, Evaluate(check));
        }

        /// <summary>
        /// The item has value "a"; the first state wants "a", the second the given value.
        /// </summary>
        [Theory]
        [InlineData(OperatorEnumeration.AND, "b", ResultEnumeration.False)]
        [InlineData(OperatorEnumeration.OR, "b", ResultEnumeration.True)]
        [InlineData(OperatorEnumeration.ONE, "a", ResultEnumeration.False)]
        [InlineData(OperatorEnumeration.XOR, "a", ResultEnumeration.False)]
        [InlineData(OperatorEnumeration.XOR, "b", ResultEnumeration.True)]
        public void StateOperator_CombinesStates(OperatorEnumeration stateOperator, string secondState, ResultEnumeration expected)
        {
            // The item always has "a", so the first state is True and the second is True for "a"
            // and False for "b". Example: ONE with "a" sees two Trues and gives False, and XOR
            // with "b" sees True and False and gives True.
            CollectOneValuePerItem(FlagEnumeration.Complete, "a");
            AddState(Value("a"));
            AddState(Value(secondState));

            Assert.Equal(expected, Evaluate(stateOperator: stateOperator));
        }

        /// <summary>
        /// A state without entities gives Unknown under XOR as under AND.
        /// </summary>
        [Fact]
        public void EmptyXorState_IsUnknown()
        {
            CollectOneValuePerItem(FlagEnumeration.Complete, "a");
            // Built by hand instead of with AddState, because AddState always puts exactly one
            // entity into the state.
            var ste = new StateType { Id = "oval:t:ste:1", Name = "file_state", Operator = OperatorEnumeration.XOR };
            _doc.States.Add(ste.Id, ste);
            _stateRefs.Add(ste.Id);

            Assert.Equal(ResultEnumeration.Unknown, Evaluate());
        }

        /// <summary>
        /// One item with several "value" entities (none for ""), against a state entity "a".
        /// </summary>
        [Theory]
        [InlineData(CheckEnumeration.All, ExistenceEnumeration.At_Least_One_Exists, "a a", ResultEnumeration.True)]
        [InlineData(CheckEnumeration.All, ExistenceEnumeration.At_Least_One_Exists, "a b", ResultEnumeration.False)]
        [InlineData(CheckEnumeration.At_Least_One, ExistenceEnumeration.At_Least_One_Exists, "a b", ResultEnumeration.True)]
        [InlineData(CheckEnumeration.Only_One, ExistenceEnumeration.At_Least_One_Exists, "a a", ResultEnumeration.False)]
        [InlineData(CheckEnumeration.None_Satisfy, ExistenceEnumeration.At_Least_One_Exists, "b", ResultEnumeration.True)]
        [InlineData(CheckEnumeration.All, ExistenceEnumeration.At_Least_One_Exists, "", ResultEnumeration.False)]
        [InlineData(CheckEnumeration.None_Satisfy, ExistenceEnumeration.None_Exist, "", ResultEnumeration.True)]
        public void EntityCheck_CombinesEntitiesOfOneItem(CheckEnumeration entityCheck, ExistenceEnumeration existence,
            string entityValues, ResultEnumeration expected)
        {
            // The tokens become several "value" entities inside one item; an empty string leaves
            // only the path entity, so no "value" entity exists.
            Collect(FlagEnumeration.Complete, Item(StatusEnumeration.Exists, Tokens(entityValues)));
            var entity = Value("a");
            // entity_check and check_existence are set on the state entity, not on the test.
            // Example: all over "a b" is False because the second entity differs, and with no
            // entity at_least_one_exists gives False while none_exist gives True.
            entity.EntityCheck = entityCheck;
            entity.CheckExistence = existence;
            AddState(entity);

            Assert.Equal(expected, Evaluate());
        }

        /// <summary>
        /// The item value "a" against a constant variable with the values "a" and "b".
        /// </summary>
        [Theory]
        [InlineData(CheckEnumeration.All, ResultEnumeration.False)]
        [InlineData(CheckEnumeration.At_Least_One, ResultEnumeration.True)]
        [InlineData(CheckEnumeration.Only_One, ResultEnumeration.True)]
        [InlineData(CheckEnumeration.None_Satisfy, ResultEnumeration.False)]
        public void VarCheck_CombinesVariableValues(CheckEnumeration varCheck, ResultEnumeration expected)
        {
            // A constant string variable with two values, "a" then "b", referenced by the state
            // entity below.
            _doc.Variables.Add("oval:t:var:1", new VariableType
            {
                Id = "oval:t:var:1",
                Type = VariableTypeEnumeration.Constant,
                Datatype = DatatypeEnumeration.String,
                Values = new List<string> { "a", "b" }
            });
            CollectOneValuePerItem(FlagEnumeration.Complete, "a");
            // The entity has no value of its own; its values come from var_ref. Example: item "a"
            // against "a" and "b" passes under only_one, because exactly "a" matches, and fails
            // under all, because "b" does not.
            AddState(new EntityType { Name = "value", VarRef = "oval:t:var:1", VarCheck = varCheck });

            Assert.Equal(expected, Evaluate());
            // The values of the referenced variable must be reported as tested variables, in
            // declaration order.
            Assert.Equal(new[] { "a", "b" }, _result.TestedVariables.Select(v => v.Value));
        }

        [Theory]
        [InlineData("rw", ResultEnumeration.True)]
        [InlineData("ro", ResultEnumeration.False)]
        public void Record_ComparesFieldByField(string itemPerm, ResultEnumeration expected)
        {
            // The item gets an "acl" record next to its path; the state record wants user "root"
            // and perm "rw", so only the perm field can differ.
            var item = Item(StatusEnumeration.Exists);
            // A record entity has a null value and carries its data in Fields.
            var acl = new EntityItemType("acl", null, DatatypeEnumeration.Record);
            acl.Fields.Add(new ItemFieldType { Name = "user", Value = "root" });
            acl.Fields.Add(new ItemFieldType { Name = "perm", Value = itemPerm });
            item.Entities.Add(acl);
            Collect(FlagEnumeration.Complete, item);
            var entity = new EntityType { Name = "acl", DataType = DatatypeEnumeration.Record };
            entity.Fields.Add(new FieldType { Name = "user", Value = "root" });
            entity.Fields.Add(new FieldType { Name = "perm", Value = "rw" });
            AddState(entity);

            Assert.Equal(expected, Evaluate());
        }

        /// <summary>
        /// A local variable whose object is not collected resolves with no message; the state
        /// entity referring to it is an error, reported with a message.
        /// </summary>
        [Fact]
        public void VarRef_ToNotCollectedLocalVariable_IsError()
        {
            // The item served for the local variable's object, with a "path" of "/x".
            var pathItem = new ItemType { Name = "file_item" };
            pathItem.Entities.Add(new EntityItemType("path", "/x"));
            // The packet holds an item but is flagged NotCollected, so the flag, not the item,
            // decides what the variable resolves to.
            _packets.Add("oval:t:obj:2", new ItemsPacket(FlagEnumeration.NotCollected, new List<ItemType> { pathItem }));
            // A local variable whose single object component reads the "path" field of object
            // oval:t:obj:2.
            var local = new VariableType { Id = "oval:t:var:2", Type = VariableTypeEnumeration.Local };
            local.Components.Add(new ComponentGroup
            {
                Type = ComponentGroupEnumeration.Object,
                ObjectComponent = new ObjectComponentType { ObjectRef = "oval:t:obj:2", ItemField = "path" }
            });
            _doc.Variables.Add(local.Id, local);
            // The tested object itself is complete, so the error can only come from the variable
            // reference.
            CollectOneValuePerItem(FlagEnumeration.Complete, "/x");
            AddState(new EntityType { Name = "value", VarRef = local.Id });

            Assert.Equal(ResultEnumeration.Error, Evaluate());
            // The error must also be reported as an error-level message that names the variable
            // id.
            Assert.Contains(_result.Messages, m => m.Level == MessageLevelEnumeration.Error && m.Value.Contains(local.Id));
        }

        /// <summary>
        /// Builds a test over ObjId with the given check, existence and state operator (defaults
        /// all, at_least_one_exists and AND), copies the current state references into it, and
        /// evaluates it with a fresh Evaluator and VariableProcessor.
        /// </summary>
        private ResultEnumeration Evaluate(CheckEnumeration check = CheckEnumeration.All,
            ExistenceEnumeration existence = ExistenceEnumeration.At_Least_One_Exists,
            OperatorEnumeration stateOperator = OperatorEnumeration.AND)
        {
            var test = new TestType
            {
                Id = "oval:t:tst:1",
                ObjectRef = ObjId,
                Check = check,
                CheckExistence = existence,
                StateOperator = stateOperator
            };
            test.StateRefs.AddRange(_stateRefs);
            // No external variables are supplied; object components are answered from _packets.
            var variables = new VariableProcessor(_doc.Variables, new Dictionary<string, VariableType>(), id => _packets[id]);

            // Returns the test's result and stores the full TestResultType in _result for later
            // assertions.
            return new Evaluator(_doc, _collected, _items, variables).Evaluate(test, out _result);
        }

        /// <summary>
        /// Puts each item into the item box, references it from a new collected object with the
        /// given flag, and stores that object under ObjId.
        /// </summary>
        private void Collect(FlagEnumeration flag, params ItemType[] items)
        {
            var obj = new CollectedObjectType { Id = ObjId, Flag = flag };
            foreach (var item in items)
            {
                // The box must accept the item; the unique path given by Item keeps two items with
                // equal values from being refused.
                Assert.True(_items.Add(item));
                obj.References.Add(new ReferenceScType { ItemRef = item.Id });
            }
            _collected[ObjId] = obj;
        }

        /// <summary>
        /// Turns each token into its own existing item with a single "value" entity of that token.
        /// </summary>
        private void CollectOneValuePerItem(FlagEnumeration flag, string itemValues)
        {
            Collect(flag, Tokens(itemValues).Select(v => Item(StatusEnumeration.Exists, v)).ToArray());
        }

        /// <summary>
        /// An item with a unique "path" entity, so the item box keeps it, and one "value" entity per
        /// value.
        /// </summary>
        private ItemType Item(StatusEnumeration status, params string[] values)
        {
            // Builds an item with the given status and a unique path, then one "value" entity per
            // value, so passing no values leaves only the path.
            var item = new ItemType { Name = "file_item", Status = status };
            // Needed so several entities named "value" can sit in one item.
            item.Entities.AllowDuplicateName = true;
            item.Entities.Add(new EntityItemType("path", "/f" + ++_next));
            foreach (var value in values)
            {
                item.Entities.Add(new EntityItemType("value", value));
            }
            return item;
        }

        /// <summary>
        /// Parses a status name such as "DoesNotExist" and builds an item with no "value" entity.
        /// </summary>
        private ItemType Item(string status)
        {
            return Item((StatusEnumeration)Enum.Parse(typeof(StatusEnumeration), status));
        }

        /// <summary>
        /// Adds a state with one entity to the document and to the test's state references.
        /// </summary>
        private void AddState(IEntityElement entity)
        {
            // Ids count up from "oval:t:ste:1" by the number of states already referenced.
            var ste = new StateType { Id = "oval:t:ste:" + (_stateRefs.Count + 1), Name = "file_state" };
            ste.Entities.Add(entity);
            _doc.States.Add(ste.Id, ste);
            _stateRefs.Add(ste.Id);
        }

        /// <summary>
        /// A state entity named "value", so it matches the "value" entities of the items built
        /// here.
        /// </summary>
        private static EntityType Value(string value)
        {
            return new EntityType { Name = "value", Value = value };
        }

        private static string[] Tokens(string tokens)
        {
            // Empty entries are dropped, so "" gives an empty array and therefore no items or
            // entities.
            return tokens.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
