/*
 * Builds one collected-object record per object id of an OVAL document, each with a flag,
 * messages, variable values and item references. Items come from a cached system-characteristics
 * document when the OVAL document carries one, from a probe run once per combination of resolved
 * entity values, or from the items of other objects joined by a set operator. The records and the
 * deduplicated items live in _collected and _items, which the Evaluator built in the constructor
 * shares. The variable processor calls back into GetObjectItems, so objects a variable depends on
 * are collected on demand, and _inProgress stops that recursion from looping. Collect fills the
 * state and closes each probe session it opened; GetSystemCharacteristics then writes the state
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Comparers;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;
using Scap.Logic.Comparers;
using Scap.Logic.Utils;
using Scap.Logic.VarProcessor;

namespace Scap.Logic
{
    /// <summary>
    /// Collects the items of every object of an OVAL document, through the probes or from the
    /// document's cached system characteristics, and writes the system-characteristics document.
    /// The evaluator it builds reads the collected objects and items.
    /// </summary>
    public class Collector : CancellableBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly OvalDocument _doc;
        private readonly EventHandler<OvalStatusEventArgs> _statusHandler;
        /// <summary>
        /// Keyed by object id; an entry is written for success and failure alike, so CollectObject
        /// returns it on any later request instead of collecting again. The Evaluator holds this
        /// same dictionary.
        /// </summary>
        private readonly Dictionary<string, CollectedObjectType> _collected = new Dictionary<string, CollectedObjectType>();
        /// <summary>
        /// Shared with the Evaluator; every stored item goes through AddItem, so equal items found
        /// by different objects share one instance and one id.
        /// </summary>
        private readonly ItemBox _items = new ItemBox();
        private readonly VariableProcessor _varProcessor;
        private readonly SetHelper _setHelper = new SetHelper();
        private readonly MessageTypeComparer _messageComparer = new MessageTypeComparer();
        private readonly VariableValueTypeComparer _valueComparer = new VariableValueTypeComparer();
        /// <summary>Objects being collected; a reference back to one of them is a cycle.</summary>
        private readonly HashSet<string> _inProgress = new HashSet<string>();
        /// <summary>The probes used in the current session, for CloseSession at its end.</summary>
        private readonly List<ProberBase> _probers = new List<ProberBase>();

        /// <summary>
        /// Set only in Collect, and only when the document carries system characteristics; while it
        /// is set, every object is read from it and no probe runs.
        /// </summary>
        private SystemCharacteristicsXml _cache;
        /// <summary>
        /// Exists only while Collect runs and is null outside it, which is why the cancellation
        /// setter uses a null-conditional call.
        /// </summary>
        private CancellationTokenSource _cts;
        private ScapTarget _target;
        /// <summary>
        /// Target and session are set per Collect run and read by CollectSimple for every probe
        /// call.
        /// </summary>
        private Guid _sessionId;

        public Collector(OvalDocument doc, Ns ns, EventHandler<OvalStatusEventArgs> statusHandler)
        {
            _doc = doc;
            _statusHandler = statusHandler;
            // External variables carry their given values in the document's own variable list.
            var externals = doc.Variables.Where(v => v.Value.Type == VariableTypeEnumeration.external)
                               .ToDictionary(v => v.Key, v => v.Value);
            // GetObjectItems is the callback through which the variable processor asks for the
            // items of an object that a variable reads.
            _varProcessor = new VariableProcessor(doc.Variables, externals, GetObjectItems);
            // The Evaluator gets the same dictionary and item box, not copies, so it sees the
            // results as Collect adds them.
            Evaluator = new Evaluator(doc, _collected, _items, _varProcessor);
        }

        public EngineOptions Options { get; set; }

        public Evaluator Evaluator { get; }

        /// <summary>
        /// Setting it also cancels the token handed to the running probe.
        /// </summary>
        public override bool IsCancellationRequested
        {
            get { return base.IsCancellationRequested; }
            set
            {
                base.IsCancellationRequested = value;
                // Outside Collect only the flag is stored; Collect then cancels its new source as
                // soon as it creates one.
                if (value)
                    _cts?.Cancel();
            }
        }

        /// <summary>
        /// Collects every object of the document, in document order. A cancel marks the objects
        /// not yet collected as not collected.
        /// </summary>
        public void Collect(ScapTarget target, Guid sessionId)
        {
            // Kept in fields because CollectObject is also entered through the variable processor
            // callback, which carries no target or session.
            _target = target;
            _sessionId = sessionId;
            // The evaluator's flag chooses the glob rules of the variable processor.
            _varProcessor.IsWindows = Evaluator.IsWin;
            _statusHandler?.Invoke(this, new OvalStatusEventArgs(OvalStatusEventArgs.OvalStatus.StartCollection));
            // A cache is built for each run that has a cached document; an earlier run's cache
            // stays in the field when this document has none.
            if (_doc.ScDocument != null)
                _cache = new SystemCharacteristicsXml(_doc.ScDocument);

            // A fresh source for each run; a cancel requested before the run starts cancels it at
            // once, so the first probe call already sees a cancelled token.
            _cts = new CancellationTokenSource();
            if (IsCancellationRequested)
                _cts.Cancel();
            try
            {
                var number = 0;
                foreach (var id in _doc.Objects.Keys)
                {
                    number++;
                    // An object collected earlier in the loop, for example as a dependency of
                    // another object, keeps its result even after a cancel; only objects without
                    // an entry are marked not collected.
                    if (IsCancellationRequested && !_collected.ContainsKey(id))
                    {
                        _collected[id] = NotCollected(_doc.Objects[id], "Collection was cancelled.");
                        continue;
                    }
                    // The number counts every object in the loop, so with 40 objects the tenth one
                    // reads 10/40 whether or not earlier ones were skipped.
                    Progress($"Collecting object {number}/{_doc.Objects.Count}: {id}");
                    // The result is not needed here, because CollectObject stores it in
                    // _collected.
                    CollectObject(id);
                }
            }
            finally
            {
                // The finally runs even when an object's collection throws, so every probe used in
                // the session is closed; each close has its own try so one failing probe does not
                // keep the others open.
                foreach (var prober in _probers)
                {
                    try
                    {
                        prober.CloseSession();
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Closing the session of {0} failed.", prober.GetType().Name);
                    }
                }
                _probers.Clear();
                // Disposed and cleared so that a cancel requested after the run does not reach a
                // disposed source.
                _cts.Dispose();
                _cts = null;
            }
        }

        /// <summary>
        /// The oval_system_characteristics document of the collected objects and items.
        /// </summary>
        public XElement GetSystemCharacteristics(ScapTarget target)
        {
            // Objects without an entry in _collected, for example when Collect did not reach them,
            // are left out of the document.
            var objects = _doc.Objects.Keys.Where(_collected.ContainsKey).Select(id => _collected[id]);
            // The cached system_info is preferred, so a document written from a cache describes
            // the system the cache came from.
            return SystemCharacteristicsXml.Write(_cache?.SystemInfo ?? SystemCharacteristicsXml.GetSystemInfo(target), objects, _items);
        }

        /// <summary>
        /// Gives the variable processor the flag and items of an object, collecting it on demand.
        /// </summary>
        private ItemsPacket GetObjectItems(string id)
        {
            // A null result means the object is unknown or already being collected further up the
            // call chain; the variable processor then gets an Error flag and no items.
            var collected = CollectObject(id);
            return collected == null
                       ? new ItemsPacket(FlagEnumeration.Error, new List<ItemType>())
                       : new ItemsPacket(collected.Flag, collected.References.Select(r => _items[r.ItemRef]).ToList());
        }

        /// <summary>
        /// Collects one object once. Null for an unknown object or one that depends on itself.
        /// </summary>
        private CollectedObjectType CollectObject(string id)
        {
            if (_collected.TryGetValue(id, out var done))
                return done;
            // Add returns false when the id is already on the current chain, for example when
            // object A's variable reads object B whose set refers back to A; the inner call
            // returns null. Nothing is stored for a null result, so a later call tries again.
            if (!_doc.Objects.TryGetValue(id, out var obj) || !_inProgress.Add(id))
            {
                Logger.Error("Object \"{0}\" is unknown or refers to itself.", id);
                return null;
            }
            try
            {
                var collected = new CollectedObjectType { Id = id, Version = obj.Version, Comment = obj.Comment };
                List<ItemType> items;
                // The cache takes precedence over both sets and probes, so with a cached document
                // no probe runs.
                if (_cache != null)
                    items = _cache.Read(obj, collected, AddItem);
                else if (obj.Set != null)
                    items = CollectSet(obj.Set, collected);
                else
                    items = CollectSimple(obj, collected);
                // Distinct makes an item reached through two combinations or two set operands
                // appear once among the references.
                collected.References = items.Select(i => i.Id).Distinct().Select(i => new ReferenceScType { ItemRef = i }).ToList();
                _collected[id] = collected;
                return collected;
            }
            catch (Exception e)
            {
                // A failure outside the probes (a variable, a filter) fails this object only.
                Logger.Error(e, "Collecting object \"{0}\" failed.", id);
                // The failed record is stored, so later requests for this object get the same
                // error instead of a new attempt.
                var failed = new CollectedObjectType { Id = id, Version = obj.Version, Comment = obj.Comment, Flag = FlagEnumeration.Error };
                failed.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Error, Value = e.Message });
                _collected[id] = failed;
                return failed;
            }
            finally
            {
                // Runs on both success and failure, so the id leaves the chain and can be
                // requested again afterwards.
                _inProgress.Remove(id);
            }
        }

        /// <summary>
        /// Resolves the object's variables, runs its probe once per combination of entity values,
        /// and filters the items.
        /// </summary>
        private List<ItemType> CollectSimple(ObjectType obj, CollectedObjectType collected)
        {
            // With no probe for this object type on this target, the object is not collected, and
            // its variables are neither resolved nor recorded.
            var prober = ProberProvider.GetProber(obj.Namespace, obj.Name, _target);
            if (prober == null)
            {
                collected.Flag = FlagEnumeration.NotCollected;
                collected.Messages.Add(new MessageType
                {
                    Level = MessageLevelEnumeration.Warning,
                    Value = $"No probe collects {obj.Name} ({obj.Namespace}) on this target."
                });
                return new List<ItemType>();
            }

            // Values of each entity: its own value, or the values of the variable it refers to.
            var flags = new List<FlagEnumeration>();
            // One list per entity, in entity order; Combine picks one value from each list by
            // index.
            var entityValues = new List<List<string>>();
            foreach (var entity in obj.Entities)
            {
                // A literal entity gives one value; a var_ref entity gives the variable's values
                // without duplicates, and it adds the variable's flag to flags.
                entityValues.Add(string.IsNullOrEmpty(entity.VarRef)
                                     ? new List<string> { entity.Value }
                                     : ResolveVariable(entity.VarRef, collected, flags).Distinct().ToList());
            }
            // With no variable the flag is Complete; otherwise the variable flags are merged into
            // one.
            var varFlag = flags.Count == 0 ? FlagEnumeration.Complete : flags.MatchFlagItemsToFlagsVariables();
            // A variable flag other than Complete or Incomplete, such as Error, keeps the probe
            // from running, and the object takes that flag with no items.
            if (varFlag != FlagEnumeration.Complete && varFlag != FlagEnumeration.Incomplete)
            {
                collected.Flag = varFlag;
                return new List<ItemType>();
            }

            // A probe's cache is cleared the first time the session uses it; after that its
            // results are reused within the session, and the list lets Collect close it at the
            // end.
            if (!_probers.Contains(prober))
            {
                prober.ClearCache();
                _probers.Add(prober);
            }
            var items = new List<ItemType>();
            // Computed once and shared by every combination's resolved object.
            var variableValues = GetVariableValues(obj);
            var cancelled = false;
            // Entities with values [a, b] and [x] give the combinations [a, x] and [b, x], so two
            // probe calls. A variable with no values gives no combination, so no probe call and no
            // items.
            foreach (var combination in Combine(entityValues))
            {
                var resolved = new ResolvedObject
                {
                    Id = obj.Id,
                    Name = obj.Name,
                    Namespace = obj.Namespace,
                    Behaviors = obj.Behaviors,
                    VariableValues = variableValues
                };
                for (var i = 0; i < obj.Entities.Count; i++)
                {
                    var entity = Copy(obj.Entities[i], combination[i]);
                    resolved.Entities.Add(entity);
                    // The names of xsi:nil entities are listed separately so the probe can treat
                    // them as matching all values.
                    if (entity.XsiNil)
                        resolved.EntityWithAllValuesList.Add(entity.Name);
                }
                try
                {
                    // A cancel makes the probe throw OperationCanceledException through this
                    // token.
                    items.AddRange(prober.Collect(_target, resolved, _sessionId, _cts.Token));
                }
                catch (OperationCanceledException)
                {
                    cancelled = true;
                    // Breaking stops the remaining combinations while keeping the items gathered
                    // so far.
                    break;
                }
            }
            if (cancelled)
            {
                // What was collected before the cancel stays, as an incomplete object.
                collected.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Warning, Value = "Collection was cancelled." });
                // With nothing gathered, the object is marked not collected and filtering is
                // skipped.
                if (items.Count == 0)
                {
                    collected.Flag = FlagEnumeration.NotCollected;
                    return items;
                }
                // Partial items make the merged flag account for the cancel.
                flags.Add(FlagEnumeration.Incomplete);
            }

            // Filters run first, then AddItem swaps each item for the stored equal one, and
            // grouping by id drops the copies that two combinations returned.
            items = ApplyFilters(items, obj.Filters).Select(AddItem).GroupBy(i => i.Id).Select(g => g.First()).ToList();
            // The messages of error items are added to the object as well, so they show at object
            // level in the output.
            foreach (var item in items.Where(i => i.Status == StatusEnumeration.Error))
            {
                foreach (var message in item.Messages)
                    collected.Messages.Add(message, _messageComparer);
            }
            flags.Add(Helper.MatchStatusItemsToCollectedObj(items));
            // The item-status flag is merged with the variable flags; for example, a variable flag
            // of Incomplete together with complete items gives the merged result of both.
            collected.Flag = flags.MatchFlagItemsToFlagsVariables();
            return items;
        }

        /// <summary>
        /// Combines the operands of a set (object references, or nested sets) and the flags.
        /// </summary>
        private List<ItemType> CollectSet(SetType set, CollectedObjectType collected)
        {
            // Each operand pairs a flag with the items still in play for that side of the set
            // operator.
            var operands = new List<KeyValuePair<FlagEnumeration, List<ItemType>>>();
            // Nested sets are used when there are any; object references are read only when there
            // are none. Each child set is collected into its own record, and its messages and
            // variable values are merged into this one.
            if (set.Sets != null && set.Sets.Count > 0)
            {
                foreach (var child in set.Sets)
                {
                    var part = new CollectedObjectType();
                    var items = CollectSet(child, part);
                    Merge(part, collected);
                    operands.Add(Operand(part.Flag, items));
                }
            }
            else
            {
                foreach (var objectRef in set.ObjectRefs)
                {
                    // This may collect the referenced object now, recursing through CollectObject.
                    var child = CollectObject(objectRef);
                    if (child == null)
                    {
                        collected.Messages.Add(new MessageType
                        {
                            Level = MessageLevelEnumeration.Error,
                            Value = $"The set refers to the unknown or cyclic object \"{objectRef}\"."
                        });
                        // An unusable reference becomes an empty Error operand, so the set's flag
                        // shows the error.
                        operands.Add(Operand(FlagEnumeration.Error, new List<ItemType>()));
                        continue;
                    }
                    // Variable values of the referenced object are also reported on the set
                    // object.
                    foreach (var value in child.VariableValues)
                        collected.VariableValues.Add(value, _valueComparer);
                    // Filters apply to the items of each object reference before the set operation.
                    operands.Add(Operand(child.Flag, ApplyFilters(child.References.Select(r => _items[r.ItemRef]), set.Filters)));
                }
            }
            // A set with no operand at all is an error with no items.
            if (operands.Count == 0)
            {
                collected.Flag = FlagEnumeration.Error;
                return new List<ItemType>();
            }

            var flag = operands[0].Key;
            var result = operands[0].Value;
            // With one operand, its items and flag are the result. With two, the flag comes from
            // SetHelper and the items from the operator, compared by id: for {1, 2} and {2, 3},
            // UNION gives {1, 2, 3}, INTERSECTION {2} and COMPLEMENT {1}.
            if (operands.Count > 1)
            {
                var second = operands[1].Value;
                // A set of ids, so each membership test is a lookup rather than a scan of the
                // second list.
                var secondIds = new HashSet<int>(second.Select(i => i.Id));
                flag = _setHelper.GetNewFlagForSet(set.SetOperator, flag, operands[1].Key);
                switch (set.SetOperator)
                {
                    case SetOperatorEnumeration.UNION:
                        result = result.Concat(second).GroupBy(i => i.Id).Select(g => g.First()).ToList();
                        break;
                    case SetOperatorEnumeration.INTERSECTION:
                        result = result.Where(i => secondIds.Contains(i.Id)).ToList();
                        break;
                    case SetOperatorEnumeration.COMPLEMENT:
                        result = result.Where(i => !secondIds.Contains(i.Id)).ToList();
                        break;
                }
            }
            // An empty result from a complete collection means that no item exists, so the flag
            // becomes DoesNotExist.
            collected.Flag = flag == FlagEnumeration.Complete && result.Count == 0 ? FlagEnumeration.DoesNotExist : flag;
            return result;
        }

        /// <summary>
        /// An operand of a set holds only existing items; a complete operand without any is empty
        /// for certain.
        /// </summary>
        private static KeyValuePair<FlagEnumeration, List<ItemType>> Operand(FlagEnumeration flag, IEnumerable<ItemType> items)
        {
            // Items with DoesNotExist status are dropped; an operand whose flag is Complete and
            // which has only such items becomes an empty DoesNotExist operand.
            var list = items.Where(i => i.Status != StatusEnumeration.DoesNotExist).ToList();
            return new KeyValuePair<FlagEnumeration, List<ItemType>>(
                flag == FlagEnumeration.Complete && list.Count == 0 ? FlagEnumeration.DoesNotExist : flag, list);
        }

        /// <summary>
        /// Copies the messages and variable values of a nested set's record into the enclosing
        /// set's record.
        /// </summary>
        private void Merge(CollectedObjectType from, CollectedObjectType to)
        {
            foreach (var message in from.Messages)
                to.Messages.Add(message, _messageComparer);
            foreach (var value in from.VariableValues)
                to.VariableValues.Add(value, _valueComparer);
        }

        /// <summary>
        /// Keeps the items an include filter's state matches, and drops those an exclude filter's
        /// state matches.
        /// </summary>
        private List<ItemType> ApplyFilters(IEnumerable<ItemType> items, IEnumerable<FilterType> filters)
        {
            // Materialized once; each filter then narrows the list in turn, so filters combine in
            // document order.
            var list = items.ToList();
            foreach (var filter in filters ?? Enumerable.Empty<FilterType>())
            {
                var include = filter.Action == FilterActionEnumeration.Include;
                // Include keeps items whose state evaluates to True; exclude keeps every other
                // result. An item whose evaluation gives Error is therefore dropped by an include
                // filter and kept by an exclude filter.
                list = list.Where(i => (Evaluator.EvaluateItemByState(i, filter.StateRef) == ResultEnumeration.True) == include).ToList();
            }
            return list;
        }

        /// <summary>
        /// The values of a variable, recorded as variable values of the object with its flag and
        /// message.
        /// </summary>
        private List<string> ResolveVariable(string varId, CollectedObjectType collected, List<FlagEnumeration> flags)
        {
            var info = _varProcessor[varId];
            // The flag goes into the caller's list, which is merged later with the other variable
            // flags.
            flags.Add(info.Flag);
            if (info.Message != null)
                collected.Messages.Add(info.Message, _messageComparer);
            // Null values count as none, which leaves the entity with no value and so no
            // combination.
            var values = info.Values ?? new List<string>();
            foreach (var value in values)
                collected.VariableValues.Add(new VariableValueType { Id = varId, Value = value }, _valueComparer);
            return values;
        }

        /// <summary>
        /// The values of the variables the probe reads by id: those the entities refer to, and for
        /// a var_ref entity (variable_object) every variable whose id it selects.
        /// </summary>
        private Dictionary<string, List<string>> GetVariableValues(ObjectType obj)
        {
            // Ids of the variables that entities read directly.
            var ids = obj.Entities.Where(e => !string.IsNullOrEmpty(e.VarRef)).Select(e => e.VarRef).ToList();
            var varRef = obj.Entities.FirstOrDefault(e => e.Name == "var_ref");
            if (varRef != null)
            {
                // Selectors are the entity's literal value or, when the entity reads a variable,
                // that variable's values.
                var selectors = string.IsNullOrEmpty(varRef.VarRef)
                                    ? new List<string> { varRef.Value }
                                    : _varProcessor[varRef.VarRef].Values ?? new List<string>();
                var comparer = ComparerProvider.Instance[DatatypeEnumeration.String];
                // An xsi:nil var_ref selects every variable of the document; otherwise a variable
                // id is kept when any selector matches it under the entity's operation with string
                // comparison.
                ids.AddRange(_doc.Variables.Keys.Where(id => varRef.XsiNil || selectors.Any(s => comparer.Compare(varRef.Operation, id, s))));
            }
            // Distinct is needed because ToDictionary throws on a duplicate key, for example when
            // a variable is both read by an entity and selected by var_ref.
            return ids.Distinct().ToDictionary(id => id, id => _varProcessor[id].Values ?? new List<string>());
        }

        /// <summary>
        /// Every combination of one value per entity.
        /// </summary>
        private static IEnumerable<List<string>> Combine(List<List<string>> values)
        {
            // The seed holds one empty list, so each value of the first entity starts a
            // combination; with no entities the single empty combination makes the probe run once.
            IEnumerable<List<string>> result = new[] { new List<string>() };
            foreach (var entityValues in values)
            {
                // Each step appends one value of the next entity to every partial combination,
                // building a new list each time; evaluation is deferred until the caller
                // enumerates.
                result = result.SelectMany(r => entityValues.Select(v => new List<string>(r) { v }));
            }
            return result;
        }

        /// <summary>
        /// Each combination gets its own entity carrying one value, so the object's own entities
        /// stay untouched.
        /// </summary>
        private static EntityType Copy(EntityType entity, string value)
        {
            var copy = new EntityType
            {
                Name = entity.Name,
                Value = value,
                XsiNil = entity.XsiNil,
                Mask = entity.Mask,
                DataType = entity.DataType,
                Operation = entity.Operation,
                VarRef = entity.VarRef,
                VarCheck = entity.VarCheck,
                EntityCheck = entity.EntityCheck,
                CheckExistence = entity.CheckExistence
            };
            // The field list is new, but it holds the same field objects as the original entity.
            copy.Fields.AddRange(entity.Fields);
            return copy;
        }

        /// <summary>
        /// Stores the item once; an equal item already stored is returned instead, with its id.
        /// </summary>
        private ItemType AddItem(ItemType item)
        {
            // Add returns true when the item is new; otherwise the indexer gives the stored equal
            // item, so items from the cache and from probes share ids across objects.
            return _items.Add(item) ? item : _items[item];
        }

        private static CollectedObjectType NotCollected(ObjectType obj, string message)
        {
            var collected = new CollectedObjectType { Id = obj.Id, Version = obj.Version, Comment = obj.Comment, Flag = FlagEnumeration.NotCollected };
            collected.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Warning, Value = message });
            return collected;
        }

        private void Progress(string message)
        {
            Logger.Debug(message);
            // Console output happens only when the engine options ask for it; the debug log gets
            // the message either way.
            if (Options != null && Options.Flags.HasFlag(EngineFlag.EnableStdOutput))
                Console.WriteLine(message);
        }
    }
}
