/*
 * Resolves variable definitions into a list of string values, a completeness flag and an optional
 * message. The indexer is the entry point: it caches results by id and sends external variables to
 * a check against their possible values and restrictions, and constant and local ones to Resolve.
 * Local variables are built from component groups: literals, object items fetched through the
 * ObjectProcessor delegate, other variables read back through the indexer, and functions, which
 * recurse through ProcessComponentGroup for their operands. Flags of several operands are merged
 * by MatchFlagItemsToFlagsVariables, and multi-operand functions combine values through
 * CartesianProduct.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Text;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Logic.Utils;
using ResultEnumeration = Scap.Bridge.Oval.Model.ResultEnumeration;

namespace Scap.Logic.VarProcessor
{
	public class VariableProcessor
	{
		/// <summary>
		/// Returns the items gathered for an object id; ProcessObject reads only its Flag and
		/// ItemTypes.
		/// </summary>
		public delegate ItemsPacket ObjectProcessorDelegate(string id);

		/// <summary>
		/// Intermediate result of one component or function. The default constructor gives Complete
		/// with empty lists, and the error constructors give Error with no values. Object
		/// initializers elsewhere replace these fields wholesale.
		/// </summary>
		private class ComponentGroupResult
		{
			public FlagEnumeration Flag;
			public List<string> Messages;
			public List<string> Values;

			public ComponentGroupResult()
			{
				Flag = FlagEnumeration.Complete;
				Messages = new List<string>();
				Values = new List<string>();
			}

			public ComponentGroupResult(string errorMessage)
			{
				Flag = FlagEnumeration.Error;
				Messages = new List<string> { errorMessage };
				Values = new List<string>();
			}

			/// <summary>
			/// The passed list itself becomes Messages, so callers hand over ownership of it.
			/// </summary>
			public ComponentGroupResult(List<string> errorMessages)
			{
				Flag = FlagEnumeration.Error;
				Messages = errorMessages;
				Values = new List<string>();
			}
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Base for seconds_since_epoch; seconds are added to midnight of this date.
		/// </summary>
		private static readonly DateTime BeginOfEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

		/// <summary>
		/// Formats tried by GetDateTime for year_month_day; a value is accepted if any single
		/// pattern matches it exactly.
		/// </summary>
		private static readonly string[] YearMonthDayPatterns = new[]
		{
			"yyyyMMdd",
			"yyyyMMddTHHmmss",
			"yyyy/MM/dd HH:mm:ss",
			"yyyy/MM/dd",
			"yyyy-MM-dd HH:mm:ss",
			"yyyy-MM-dd"
		};

		/// <summary>
		/// Under the invariant culture, the MMMM and MMM patterns accept English month names only.
		/// </summary>
		private static readonly string[] MonthDayYearPatterns = new[]
		{
			"MM/dd/yyyy HH:mm:ss",
			"MM/dd/yyyy",
			"MM-dd-yyyy HH:mm:ss",
			"MM-dd-yyyy",
			"MMMM, dd yyyy HH:mm:ss",
			"MMMM, dd yyyy",
			"MMM, dd yyyy HH:mm:ss",
			"MMM, dd yyyy",
			"M-d-yyyy",
			"M/d/yyyy"
		};

		private static readonly string[] DayMonthYearPatterns = new[]
		{
			"dd/MM/yyyy HH:mm:ss",
			"dd/MM/yyyy",
			"dd-MM-yyyy HH:mm:ss",
			"dd.MM.yyyy HH:mm:ss",
			"dd-MM-yyyy",
			"d/M/yyyy",
			"d-M-yyyy"
		};

		/// <summary>
		/// Filled only by the ExternalVariables setter, so it stays null until a non-null
		/// dictionary has been given there.
		/// </summary>
		private MultiMap<string> _externalVariableValues;

		/// <summary>
		/// Cache of resolved results by id; the Variables setter replaces it.
		/// </summary>
		private Dictionary<string, VariableInfo> _variableValues;
		private Dictionary<string, VariableType> _variables;

		/// <summary>
		/// IsWindows is not set here and stays false until assigned; glob conversion reads it.
		/// </summary>
		public VariableProcessor(Dictionary<string, VariableType> variables, Dictionary<string, VariableType> externalVariables, ObjectProcessorDelegate objectProcessor)
		{
			_variableValues = new Dictionary<string, VariableInfo>();

			Variables = variables;
			ExternalVariables = externalVariables;
			ObjectProcessor = objectProcessor;
		}

		/// <summary>
		/// Successful and failed resolutions are both cached once Resolve or
		/// ResolveExternalVariables returns. An unknown id and an exception thrown during
		/// resolution are reported but never cached, so they are re-evaluated on every lookup.
		/// Parse failures thrown from arithmetic, substring or regex construction end up in the
		/// catch here.
		/// </summary>
		public VariableInfo this[string id]
		{
			get
			{
				if (_variableValues.ContainsKey(id))
				{
					return _variableValues[id];
				}

				if (!_variables.ContainsKey(id))
					return VariableInfo.CreateErrorVariableInfo("Variable Processor: Variable \"" + id + "\" was not found!");
				try
				{
					var variable = _variables[id];
					var info = variable.Type == VariableTypeEnumeration.external ? ResolveExternalVariables(id, variable) : Resolve(variable);
					// The entry is stored only after resolution finishes, so a nested lookup of
					// the same id during resolution does not find it in the cache.
					_variableValues.Add(id, info);
					return info;
				}
				catch (Exception e)
				{
					return VariableInfo.CreateErrorVariableInfo("Variable Processor: General processing error of the variable \"" + id + "\". Message: \"" + e.Message + "\"");
				}
			}
		}

		/// <summary>
		/// Replacing the definitions also discards every cached result, so no value computed from
		/// the old set survives.
		/// </summary>
		public Dictionary<string, VariableType> Variables
		{
			set
			{
				_variables = value;
				_variableValues = new Dictionary<string, VariableInfo>();
			}
		}

		/// <summary>
		/// A null value is ignored and leaves the previous external values in place. Otherwise each
		/// entry's Values list is stored under its id in a new map.
		/// </summary>
		public Dictionary<string, VariableType> ExternalVariables
		{
			set
			{
				if (value == null)
					return;
				_externalVariableValues = new MultiMap<string>();
				foreach (var v in value)
				{
					_externalVariableValues.Add(v.Key, v.Value.Values);
				}
			}
		}

		public ObjectProcessorDelegate ObjectProcessor { get; set; }
		public bool IsWindows { get; set; }

		/// <summary>
		/// Each supplied value is checked against every possible value and every restriction group,
		/// and these checks are combined with Or. A value therefore passes if it equals any
		/// possible value or satisfies any restriction group. The per-value results are then
		/// combined with And. Example: values "a" and "b" with the single possible value "a" give
		/// True and False, And gives False, and the variable becomes an error that carries the
		/// mismatch message for "b".
		/// </summary>
		private VariableInfo ResolveExternalVariables(string id, VariableType variable)
		{
			if (variable.Type != VariableTypeEnumeration.external)
				return VariableInfo.CreateErrorVariableInfo("Variable Processor: Variable \"" + id + "\" is not external.");
			var extVars = _externalVariableValues[id];
			if (extVars.Count == 0)
			{
				return VariableInfo.CreateErrorVariableInfo("Variable Processor: Values for external variable \"" + id + "\" were not found.");
			}
			// With no possible values and no restrictions declared, every supplied value is
			// accepted without checks.
			if (variable.PossibleValues.Count == 0 && variable.PossibleRestrictions.Count == 0)
			{
				return new VariableInfo(extVars, FlagEnumeration.Complete);
			}
			var valueResults = new List<ResultEnumeration>();
			var goodVars = new HashSet<string>();
			var errorMessages = new StringBuilder();
			foreach (var extVar in extVars)
			{
				var checkResults = new List<ResultEnumeration>();

				foreach (var possibleValue in variable.PossibleValues)
				{
					checkResults.Add(ProcessPossibleValue(extVar, possibleValue, errorMessages));
				}
				foreach (var possibleRestriction in variable.PossibleRestrictions)
				{
					checkResults.Add(ProcessRestrictions(extVar, possibleRestriction, variable.Datatype, errorMessages));
				}

				var result = checkResults.CombineResultsByOperator(OperatorEnumeration.Or);
				if (result == ResultEnumeration.True)
				{
					goodVars.Add(extVar);
				}
				valueResults.Add(result);
			}

			if (valueResults.CombineResultsByOperator(OperatorEnumeration.And) != ResultEnumeration.True)
			{
				return VariableInfo.CreateErrorVariableInfo(errorMessages.ToString());
			}

			// All values passed by now. The HashSet drops duplicates, and its order need not
			// follow the input order. Mismatch messages from checks that a value failed before
			// passing another one are still attached. For example, "a" tested against "x" and "a"
			// keeps the "x" message.
			return VariableInfo.GetCompleteVariableInfo(goodVars.ToList(), errorMessages.ToString());
		}

		/// <summary>
		/// Plain string equality: ordinal and case-sensitive, with no datatype conversion.
		/// </summary>
		private static ResultEnumeration ProcessPossibleValue(string externalValue, PossibleValueAndRestrictionType possibleValue, StringBuilder sb)
		{
			if (externalValue == possibleValue.Value)
			{
				return ResultEnumeration.True;
			}
			sb.AppendLine("Variable Processor: Value of external variable \"" + externalValue + "\" doesn't match possible value: \"" + possibleValue.Value + "\".");
			return ResultEnumeration.False;
		}

		/// <summary>
		/// Every restriction in the group is compared with the comparer for the variable's
		/// datatype, and the results are combined with the group's own operator. An exception, such
		/// as from a value the comparer cannot interpret, is logged and counts as Error instead of
		/// stopping the check.
		/// </summary>
		private static ResultEnumeration ProcessRestrictions(string externalValue, PossibleValueAndRestrictionType possibleRestriction, DatatypeEnumeration datatype, StringBuilder sb)
		{
			var restrictionResults = new List<ResultEnumeration>();
			foreach (var restriction in possibleRestriction.Restrictions)
			{
				// Local function so that the log and the message both describe the current
				// restriction.
				string GetFriendlyName() => $"{restriction.Operation}; {restriction.Value}";
				try
				{
					var comparer = ComparerProvider.Instance[datatype];
					if (comparer.Compare(restriction.Operation, externalValue, restriction.Value, null))
					{
						restrictionResults.Add(ResultEnumeration.True);
					}
					else
					{
						sb.AppendLine("Variable Processor: Value of external variable \"" + externalValue + "\" doesn't match possible restriction: \"" + GetFriendlyName() + "\".");
						restrictionResults.Add(ResultEnumeration.False);
					}
				}
				catch (Exception e)
				{
					Logger.Warn(e, $@"Unable to process possible restriction ""{GetFriendlyName()}"" for variable ""{externalValue}"".");
					sb.AppendLine(e.Message);
					restrictionResults.Add(ResultEnumeration.Error);
				}
			}

			return restrictionResults.CombineResultsByOperator(possibleRestriction.RestrictionOperator);
		}

		/// <summary>
		/// Constants return their declared values as they are. Locals append the values of each
		/// component in declaration order and merge the component flags. The messages are joined
		/// with newlines. An Error flag discards all values and returns only the joined messages.
		/// Any other flag with zero values is turned into DoesNotExist.
		/// </summary>
		private VariableInfo Resolve(VariableType variable)
		{
			if (variable.Type != VariableTypeEnumeration.constant && variable.Type != VariableTypeEnumeration.local)
				return VariableInfo.CreateErrorVariableInfo("Variable Processor: Variable \"" + variable.Id + "\" is not local or constant.");
			// The check looks at both lists whatever the type, so a constant that has only
			// components passes it, returns its empty Values, and ends up as DoesNotExist.
			if (variable.Values.Count == 0 && variable.Components.Count == 0)
			{
				return VariableInfo.CreateErrorVariableInfo("Variable Processor: Can't get a value the variable body is empty.");
			}

			FlagEnumeration flag = FlagEnumeration.Complete;
			List<string> values = new List<string>();
			List<string> messages = new List<string>();

			if (variable.Type == VariableTypeEnumeration.constant)
			{
				flag = FlagEnumeration.Complete;
				// The definition's own list is used, not a copy.
				values = variable.Values;
			}
			if (variable.Type == VariableTypeEnumeration.local)
			{
				List<FlagEnumeration> flags = new List<FlagEnumeration>();

				foreach (var component in variable.Components)
				{
					ComponentGroupResult result = null;
					switch (component.Type)
					{
						case ComponentGroupEnumeration.Literal:
							result = new ComponentGroupResult
							{
								Flag = FlagEnumeration.Complete,
								Values = new List<string>
								{
									component.LiteralComponent.Value
								}
							};
							break;
						case ComponentGroupEnumeration.Object:
							result = ProcessObject(component.ObjectComponent);
							break;
						case ComponentGroupEnumeration.Variable:
							result = ProcessVariableComponent(component.VariableComponent);
							break;
						case ComponentGroupEnumeration.Function:
							result = ProcessFunction(component.Function);
							break;
						default:
							VariableInfo.CreateErrorVariableInfo(string.Format("Variable Processor: Unknown \"{0}\" ComponentGroup element.", component.Type));
							break;
					}
					// Only the default branch leaves result null; such a component adds no flag,
					// value or message.
					if (result != null)
					{
						flags.Add(result.Flag);
						if (result.Values != null)
						{
							values.AddRange(result.Values);
						}
						if (result.Messages != null)
						{
							messages.AddRange(result.Messages);
						}
					}
				}

				flag = flags.MatchFlagItemsToFlagsVariables();
			}

			var sb = new StringBuilder();
			foreach (var message in messages)
			{
				sb.AppendFormat("{0}{1}", message, Environment.NewLine);
			}
			// Trim removes every leading and trailing CR and LF character, which includes the
			// newline appended after the last message.
			var messageText = sb.ToString().Trim(Environment.NewLine.ToCharArray());

			if (flag == FlagEnumeration.Error)
			{
				return VariableInfo.CreateErrorVariableInfo(messageText);
			}
			MessageType variableMessage = string.IsNullOrEmpty(messageText) ? null : new MessageType { Value = messageText };

			if (values.Count == 0)
			{
				flag = FlagEnumeration.DoesNotExist;
			}

			return new VariableInfo(values, flag, variableMessage);
		}

		/// <summary>
		/// Asks the delegate for the object's items and rejects the Error, DoesNotExist and
		/// NotApplicable flags. From items whose status is Exists, it takes each existing entity
		/// named by ItemField. If RecordField is set, it takes that entity's existing fields of
		/// that name instead of the entity value. The object's own flag, for example Incomplete, is
		/// passed on with the values.
		/// </summary>
		private ComponentGroupResult ProcessObject(ObjectComponentType objectComponent)
		{
			if (string.IsNullOrEmpty(objectComponent.ObjectRef))
				return new ComponentGroupResult("Variable Processor: object_ref attribute is missed.");

			// The delegate must be set before any object component is resolved. It is called again
			// for every object component, with no caching here.
			var objectItems = ObjectProcessor(objectComponent.ObjectRef);
			if (objectItems.Flag == FlagEnumeration.Error || objectItems.Flag == FlagEnumeration.DoesNotExist ||
				objectItems.Flag == FlagEnumeration.NotApplicable)
			{
				return new ComponentGroupResult("Variable Processor: Object with object_ref=\"" + objectComponent.ObjectRef + "\" has invalid status: \"" + objectItems.Flag.GetNameOrDescription() + "\".");
			}
			if (string.IsNullOrEmpty(objectComponent.ItemField))
				return new ComponentGroupResult("Variable Processor: item_field is missed in the ObjectComponent.");

			var values = new List<string>();

			foreach (ItemType item in objectItems.ItemTypes)
			{
				if (item.Status != StatusEnumeration.Exists)
					continue;

				foreach (EntityItemType entity in item.Entities)
				{
					if (entity.Name != objectComponent.ItemField || entity.Status != StatusEnumeration.Exists)
						continue;
					if (string.IsNullOrEmpty(objectComponent.RecordField))
					{
						values.Add(entity.Value);
					}
					else
					{
						foreach (ItemFieldType field in entity.Fields)
						{
							if (field.Name != objectComponent.RecordField || field.Status != StatusEnumeration.Exists)
								continue;
							values.Add(field.Value);
						}
					}
				}
			}

			return values.Count != 0
				? new ComponentGroupResult
				{
					Flag = objectItems.Flag,
					Values = values
				}
				: new ComponentGroupResult("Variable Processor: Object with id=\"" + objectComponent.ObjectRef + "\" has no valid items.");
		}

		/// <summary>
		/// Going through the indexer means the referenced variable is resolved once and then served
		/// from the cache. Its flag and message are passed on unchanged.
		/// </summary>
		private ComponentGroupResult ProcessVariableComponent(VariableComponentType variableComponent)
		{
			if (string.IsNullOrEmpty(variableComponent.VarRef))
				return new ComponentGroupResult("Variable Processor: var_ref attribute is missed.");
			var variable = this[variableComponent.VarRef];
			var result = new ComponentGroupResult
			{
				Flag = variable.Flag,
				Values = variable.Values
			};
			if (variable.Message != null)
			{
				result.Messages.Add(variable.Message.Value);
			}

			return result;
		}

		/// <summary>
		/// Maps each function kind to its handler; every handler resolves its operands through
		/// ProcessComponentGroup, so functions can nest.
		/// </summary>
		private ComponentGroupResult ProcessFunction(FunctionGroup function)
		{
			switch (function.Type)
			{
				case FunctionGroupEnumeration.Arithmetic:
					return ProcessArithmetic(function);
				case FunctionGroupEnumeration.Begin:
					return ProcessBegin(function);
				case FunctionGroupEnumeration.Concat:
					return ProcessConcat(function);
				case FunctionGroupEnumeration.Count:
					return ProcessCount(function);
				case FunctionGroupEnumeration.EscapeRegex:
					return ProcessEscapeRegex(function);
				case FunctionGroupEnumeration.End:
					return ProcessEnd(function);
				case FunctionGroupEnumeration.Split:
					return ProcessSplit(function);
				case FunctionGroupEnumeration.Substring:
					return ProcessSubstring(function);
				case FunctionGroupEnumeration.TimeDifference:
					return ProcessTimeDifference(function);
				case FunctionGroupEnumeration.Unique:
					return ProcessUnique(function);
				case FunctionGroupEnumeration.RegexCapture:
					return ProcessRegexCapture(function);
				case FunctionGroupEnumeration.GlobToRegex:
					return ProcessGlobToRegex(function);
				default:
					return new ComponentGroupResult(string.Format("Variable Processor: Unknown \"{0}\" FunctionGroup element.", function.Type));
			}
		}

		/// <summary>
		/// Each operand is resolved, and then Add or Mul is applied to every combination of operand
		/// values. Example: operands {"1","2"} and {"10"} with Add give "11" and "12". A
		/// non-numeric value makes double.Parse throw, and the indexer reports that as an error for
		/// the whole variable.
		/// </summary>
		private ComponentGroupResult ProcessArithmetic(FunctionGroup arithmeticFunc)
		{
			if (arithmeticFunc == null || arithmeticFunc.Type != FunctionGroupEnumeration.Arithmetic)
				return new ComponentGroupResult("Variable Processor: Unable to get arithmetic operation.");
			if (arithmeticFunc.Values.Count < 2)
				return new ComponentGroupResult("Variable Processor: Arithmetic functions must contain at least 2 operands.");

			StringOperation operation;
			switch (arithmeticFunc.ArithmeticOperation)
			{
				case ArithmeticEnumeration.Add:
					operation = Add;
					break;
				case ArithmeticEnumeration.Multiply:
					operation = Mul;
					break;
				default:
					return new ComponentGroupResult("Variable Processor: Unknown arithmetic operation.");
			}

			List<FlagEnumeration> flags = new List<FlagEnumeration>();
			List<List<string>> valuesList = new List<List<string>>();
			List<string> messages = new List<string>();

			foreach (var component in arithmeticFunc.Values)
			{
				// Errors in an operand are not checked here; they reach the result only through
				// the merged flag.
				var result = ProcessComponentGroup(component);
				flags.Add(result.Flag);
				valuesList.Add(result.Values);
				messages.AddRange(result.Messages);
			}

			var flag = flags.MatchFlagItemsToFlagsVariables();
			if (flag != FlagEnumeration.Error)
			{
				return new ComponentGroupResult
				{
					Flag = flag,
					Values = CartesianProduct(valuesList, 0, operation)
				};
			}
			// On Error only the collected operand messages are returned, and no values.
			return new ComponentGroupResult(messages);
		}

		/// <summary>
		/// Prepends the prefix to each operand value that does not already start with it. Example:
		/// prefix "C:" turns "Windows" into "C:Windows" and leaves "C:x" unchanged. StartsWith with
		/// a string argument compares using the current culture.
		/// </summary>
		private ComponentGroupResult ProcessBegin(FunctionGroup beginFunc)
		{
			if (beginFunc == null || beginFunc.Type != FunctionGroupEnumeration.Begin)
				return new ComponentGroupResult("Variable Processor: Unable to get begin operation.");
			if (string.IsNullOrEmpty(beginFunc.Character))
				return new ComponentGroupResult("Variable Processor: Function <begin>: prefix is missed.");
			if (beginFunc.Values.Count != 1)
				return new ComponentGroupResult("Variable Processor: Function <begin> must contain only 1 operand.");

			var result = ProcessComponentGroup(beginFunc.Values[0]);
			if (result.Flag == FlagEnumeration.Error)
				return new ComponentGroupResult(result.Messages);

			List<string> values = new List<string>();
			var prefix = beginFunc.Character;
			foreach (var value in result.Values)
			{
				if (!value.StartsWith(prefix))
				{
					values.Add(prefix + value);
				}
				else
				{
					values.Add(value);
				}
			}

			return new ComponentGroupResult
			{
				Flag = result.Flag,
				Values = values
			};
		}

		/// <summary>
		/// Every combination of operand values is joined in operand order. Example: {"a","b"} and
		/// {"1","2"} give "a1", "a2", "b1" and "b2".
		/// </summary>
		private ComponentGroupResult ProcessConcat(FunctionGroup concatFunc)
		{
			if (concatFunc == null || concatFunc.Type != FunctionGroupEnumeration.Concat)
				return new ComponentGroupResult("Variable Processor: Unable to get concat operation.");
			if (concatFunc.Values.Count < 2)
				return new ComponentGroupResult("Variable Processor: Concat functions must contain at least 2 operands.");

			List<FlagEnumeration> flags = new List<FlagEnumeration>();
			List<List<string>> valuesList = new List<List<string>>();
			List<string> messages = new List<string>();

			foreach (var component in concatFunc.Values)
			{
				var result = ProcessComponentGroup(component);
				flags.Add(result.Flag);
				valuesList.Add(result.Values);
				messages.AddRange(result.Messages);
			}

			var flag = flags.MatchFlagItemsToFlagsVariables();
			if (flag != FlagEnumeration.Error)
			{
				return new ComponentGroupResult
				{
					Flag = flag,
					Values = CartesianProduct(valuesList, 0, Concat)
				};
			}
			return new ComponentGroupResult(messages);
		}

		/// <summary>
		/// Produces one value: the total number of values across all operands, duplicates included.
		/// Example: operands with 3 and 2 values give "5".
		/// </summary>
		private ComponentGroupResult ProcessCount(FunctionGroup countFunc)
		{
			if (countFunc == null || countFunc.Type != FunctionGroupEnumeration.Count)
				return new ComponentGroupResult("Variable Processor: Unable to get count operation.");
			if (countFunc.Values.Count < 1)
				return new ComponentGroupResult("Variable Processor: Count functions must contain at least 1 operands.");

			List<FlagEnumeration> flags = new List<FlagEnumeration>();
			List<List<string>> valuesList = new List<List<string>>();
			List<string> messages = new List<string>();
			int count = 0;

			foreach (var component in countFunc.Values)
			{
				var result = ProcessComponentGroup(component);
				flags.Add(result.Flag);
				valuesList.Add(result.Values);
				messages.AddRange(result.Messages);
				count += result.Values.Count;
			}

			var flag = flags.MatchFlagItemsToFlagsVariables();
			if (flag != FlagEnumeration.Error)
			{
				return new ComponentGroupResult
				{
					Flag = flag,
					Values = new List<string> {count.ToString(CultureInfo.InvariantCulture)}
				};
			}
			return new ComponentGroupResult(messages);
		}

		/// <summary>
		/// Mirror of begin: appends the suffix to each value that does not already end with it.
		/// </summary>
		private ComponentGroupResult ProcessEnd(FunctionGroup endFunc)
		{
			if (endFunc == null || endFunc.Type != FunctionGroupEnumeration.End)
				return new ComponentGroupResult("Variable Processor: Unable to get end operation.");
			if (string.IsNullOrEmpty(endFunc.Character))
				return new ComponentGroupResult("Variable Processor: Function <end>: character is missed.");
			if (endFunc.Values.Count != 1)
				return new ComponentGroupResult("Variable Processor: Function <end> must contain only 1 operand.");

			var result = ProcessComponentGroup(endFunc.Values[0]);
			if (result.Flag == FlagEnumeration.Error)
				return new ComponentGroupResult(result.Messages);

			List<string> values = new List<string>();
			var suffix = endFunc.Character;
			foreach (var value in result.Values)
			{
				if (!value.EndsWith(suffix))
				{
					values.Add(value + suffix);
				}
				else
				{
					values.Add(value);
				}
			}

			return new ComponentGroupResult
			{
				Flag = result.Flag,
				Values = values
			};
		}

		/// <summary>
		/// Regex.Escape does not escape closing brackets or braces, so they are escaped here as
		/// well. Example: "a]b" becomes "a\]b".
		/// </summary>
		private ComponentGroupResult ProcessEscapeRegex(FunctionGroup escRegexFunc)
		{
			if (escRegexFunc == null || escRegexFunc.Type != FunctionGroupEnumeration.EscapeRegex)
				return new ComponentGroupResult("Variable Processor: Unable to get EscapeRegex operation.");
			if (escRegexFunc.Values.Count != 1)
				return new ComponentGroupResult("Variable Processor: Function <EcapeRegex> must contain only 1 operand.");

			var result = ProcessComponentGroup(escRegexFunc.Values[0]);
			if (result.Flag == FlagEnumeration.Error)
				return new ComponentGroupResult(result.Messages);

			List<string> values = new List<string>();

			foreach (var value in result.Values)
			{
				values.Add(
					System.Text.RegularExpressions.Regex.Escape(value).Replace("]", @"\]").Replace("}", @"\}")
				);
			}

			return new ComponentGroupResult
			{
				Flag = result.Flag,
				Values = values
			};
		}

		/// <summary>
		/// The ordinal check and StringSplitOptions.None keep empty pieces. Example: "a,,b" split
		/// on "," gives "a", "" and "b". A value without the delimiter passes through as one value.
		/// </summary>
		private ComponentGroupResult ProcessSplit(FunctionGroup splitFunc)
		{
			if (splitFunc == null || splitFunc.Type != FunctionGroupEnumeration.Split)
				return new ComponentGroupResult("Variable Processor: Unable to get split operation.");
			if (string.IsNullOrEmpty(splitFunc.Delimiter))
				return new ComponentGroupResult("Variable Processor: Function <split>: delimiter is missed.");
			if (splitFunc.Values.Count != 1)
				return new ComponentGroupResult("Variable Processor: Function <split> must contain only 1 operand.");

			var result = ProcessComponentGroup(splitFunc.Values[0]);
			if (result.Flag == FlagEnumeration.Error)
				return new ComponentGroupResult(result.Messages);

			List<string> values = new List<string>();
			var delimiter = splitFunc.Delimiter;
			foreach (var value in result.Values)
			{
				if (value.IndexOf(delimiter, StringComparison.Ordinal) >= 0)
				{
					values.AddRange(value.Split(new[] { delimiter }, StringSplitOptions.None));
				}
				else
				{
					values.Add(value);
				}
			}

			return new ComponentGroupResult
			{
				Flag = result.Flag,
				Values = values
			};
		}

		/// <summary>
		/// SubstringStart is 1-based; values below 1 are treated as 1, and a negative length means
		/// the rest of the string. Example: start 2 and length 3 on "abcdef" give index 1 and
		/// Math.Min(3, 5) = 3, so "bcd". A start exactly at the end yields "". A start beyond the
		/// end makes Substring throw, and the indexer turns that into an error.
		/// </summary>
		private ComponentGroupResult ProcessSubstring(FunctionGroup subStrFunc)
		{
			if (subStrFunc == null || subStrFunc.Type != FunctionGroupEnumeration.Substring)
				return new ComponentGroupResult("Variable Processor: Unable to get substring operation.");
			if (subStrFunc.Values.Count != 1)
				return new ComponentGroupResult("Variable Processor: Function <substring> must contain only 1 operand.");

			var result = ProcessComponentGroup(subStrFunc.Values[0]);
			if (result.Flag == FlagEnumeration.Error)
				return new ComponentGroupResult(result.Messages);

			List<string> values = new List<string>();
			var start = subStrFunc.SubstringStart >= 1 ? subStrFunc.SubstringStart - 1 : 0;
			var length = subStrFunc.SubstringLength >= 0 ? subStrFunc.SubstringLength : int.MaxValue;

			foreach (var value in result.Values)
			{
				var valueLength = Math.Min(length, value.Length - start);
				values.Add(value.Substring(start, valueLength));
			}

			return new ComponentGroupResult
			{
				Flag = result.Flag,
				Values = values
			};
		}

		/// <summary>
		/// Any failure to convert a date throws inside the try and becomes an error result carrying
		/// the exception's message.
		/// </summary>
		private ComponentGroupResult ProcessTimeDifference(FunctionGroup timeDiffFunc)
		{
			if (timeDiffFunc == null || timeDiffFunc.Type != FunctionGroupEnumeration.TimeDifference)
				return new ComponentGroupResult("Variable Processor: Unable to get time difference operation.");

			if (timeDiffFunc.Values.Count != 1 && timeDiffFunc.Values.Count != 2)
				return new ComponentGroupResult("Variable Processor: Function <time_difference> must contain 1 or 2 operands.");

			List<FlagEnumeration> flags = new List<FlagEnumeration>();
			List<List<string>> valuesList = new List<List<string>>();
			List<string> messages = new List<string>();

			foreach (var component in timeDiffFunc.Values)
			{
				var result = ProcessComponentGroup(component);
				flags.Add(result.Flag);
				valuesList.Add(result.Values);
				messages.AddRange(result.Messages);
			}

			var flag = flags.MatchFlagItemsToFlagsVariables();
			if (flag == FlagEnumeration.Error)
			{
				return new ComponentGroupResult(messages);
			}

			List<string> values = new List<string>();
			//if format is not specified we use default year_month_day format
			var format1 = !string.IsNullOrEmpty(timeDiffFunc.Format1) ? timeDiffFunc.Format1 : "year_month_day";
			var format2 = !string.IsNullOrEmpty(timeDiffFunc.Format2) ? timeDiffFunc.Format2 : "year_month_day";

			try
			{
				bool twoDatesProvided = timeDiffFunc.Values.Count == 2;
				// Both converters are created up front, so an unknown format name is an error even
				// when only one operand is given. With one operand, that operand is converted with
				// format2 and format1 is otherwise unused.
				DateTimeConverter date1Converter = GetDateTimeDelegate(format1);
				DateTimeConverter date2Converter = GetDateTimeDelegate(format2);

				// This sequence stays lazy; its conversions run during the outer foreach, still
				// inside the try.
				var firstDates = twoDatesProvided
					? valuesList[0].Select(val => date1Converter(val))
					: new List<DateTime> { DateTime.UtcNow };

				// With two operands the first is subtracted from the second, so each result is
				// second minus first in whole seconds; with one operand it is subtracted from the
				// current UTC time. Format1 is applied to the first operand and format2 to the
				// second. Example: values "20240101" and "20240102" give 86400.
				var secondDates = valuesList[twoDatesProvided ? 1 : 0].Select(val => date2Converter(val)).ToList();

				// Every first date is paired with every second date, so n and m values give n*m
				// differences in that nesting order.
				foreach (var firstDate in firstDates)
				{
					foreach (var secondDate in secondDates)
					{
						// Integer division truncates toward zero, so a difference of -1.5 seconds
						// yields -1 and a negative result means the first date is later than the
						// second.
						var diff = (twoDatesProvided ? secondDate.Ticks - firstDate.Ticks : firstDate.Ticks - secondDate.Ticks) / TimeSpan.TicksPerSecond;
						values.Add(diff.ToString(CultureInfo.InvariantCulture));
					}
				}

				return new ComponentGroupResult
				{
					Flag = flag,
					Values = values
				};
			}
			catch (Exception e)
			{
				return new ComponentGroupResult(e.Message);
			}
		}

		/// <summary>
		/// Values are kept in first-seen order across all operands. Duplicates are found by exact,
		/// case-sensitive key match. Example: {"a","b"} and {"b","c"} give "a", "b" and "c".
		/// </summary>
		private ComponentGroupResult ProcessUnique(FunctionGroup uniqueFunc)
		{
			if (uniqueFunc == null || uniqueFunc.Type != FunctionGroupEnumeration.Unique)
				return new ComponentGroupResult("Variable Processor: Unable to get unique operation.");
			if (uniqueFunc.Values.Count < 1)
				return new ComponentGroupResult("Variable Processor: Function <unique> must contain at least 1 operand.");

			List<FlagEnumeration> flags = new List<FlagEnumeration>();
			List<List<string>> valuesList = new List<List<string>>();
			List<string> messages = new List<string>();

			foreach (var component in uniqueFunc.Values)
			{
				var result = ProcessComponentGroup(component);
				flags.Add(result.Flag);
				valuesList.Add(result.Values);
				messages.AddRange(result.Messages);
			}

			var flag = flags.MatchFlagItemsToFlagsVariables();
			if (flag == FlagEnumeration.Error)
			{
				return new ComponentGroupResult(messages);
			}

			var values = new List<string>();
			var distinctValues = new Dictionary<string, object>();
			foreach (var list in valuesList)
			{
				foreach (var value in list)
				{
					if (!distinctValues.ContainsKey(value))
					{
						distinctValues.Add(value, null);
						values.Add(value);
					}
				}
			}

			return new ComponentGroupResult
			{
				Flag = flag,
				Values = values
			};
		}

		/// <summary>
		/// Each value yields the text of capture group 1 in its first match. No match, or a pattern
		/// without a group, yields "". An invalid pattern throws from the Regex constructor,
		/// outside the per-value try, and the indexer reports it.
		/// </summary>
		private ComponentGroupResult ProcessRegexCapture(FunctionGroup regexCaptFunc)
		{
			if (regexCaptFunc == null || regexCaptFunc.Type != FunctionGroupEnumeration.RegexCapture)
				return new ComponentGroupResult("Variable Processor: Unable to get regex capture operation.");
			if (string.IsNullOrEmpty(regexCaptFunc.Pattern))
				return new ComponentGroupResult("Variable Processor: Function <RegexCapture>: pattern is missed.");
			if (regexCaptFunc.Values.Count != 1)
				return new ComponentGroupResult("Variable Processor: Function <RegexCapture> must contain only 1 operand.");

			var result = ProcessComponentGroup(regexCaptFunc.Values[0]);
			if (result.Flag == FlagEnumeration.Error)
				return new ComponentGroupResult(result.Messages);

			List<string> values = new List<string>();
			var regex = new System.Text.RegularExpressions.Regex(regexCaptFunc.Pattern);

			foreach (var value in result.Values)
			{
				try
				{
					var match = regex.Match(value);
					values.Add(match.Groups[1].Value);
				}
				catch (Exception)
				{
					values.Add("");
				}
			}

			return new ComponentGroupResult
			{
				Flag = result.Flag,
				Values = values
			};
		}

		/// <summary>
		/// A value that fails to convert aborts the whole function with that exception's message;
		/// no partial list is returned.
		/// </summary>
		private ComponentGroupResult ProcessGlobToRegex(FunctionGroup globToRegexFunc)
		{
			if (globToRegexFunc == null || globToRegexFunc.Type != FunctionGroupEnumeration.GlobToRegex)
				return new ComponentGroupResult("Variable Processor: Unable to get glob to regex operation.");
			if (globToRegexFunc.Values.Count != 1)
				return new ComponentGroupResult("Variable Processor: Function <GlobToRegex> must contain only 1 operand.");

			var result = ProcessComponentGroup(globToRegexFunc.Values[0]);
			if (result.Flag == FlagEnumeration.Error)
				return new ComponentGroupResult(result.Messages);

			List<string> values = new List<string>();

			foreach (var value in result.Values)
			{
				try
				{
					var glob = new Glob(value, IsWindows, globToRegexFunc.GlobNoEscape);
					values.Add(glob.ToRegex());
				}
				catch (Exception e)
				{
					return new ComponentGroupResult(e.Message);
				}
			}

			return new ComponentGroupResult
			{
				Flag = result.Flag,
				Values = values
			};
		}

		/// <summary>
		/// Same dispatch as the component switch in Resolve, except that an unknown type returns an
		/// error result instead of being skipped.
		/// </summary>
		private ComponentGroupResult ProcessComponentGroup(ComponentGroup component)
		{
			switch (component.Type)
			{
				case ComponentGroupEnumeration.Literal:
					return new ComponentGroupResult
					{
						Flag = FlagEnumeration.Complete,
						Values = new List<string> { component.LiteralComponent.Value }
					};

				case ComponentGroupEnumeration.Object:
					return ProcessObject(component.ObjectComponent);

				case ComponentGroupEnumeration.Variable:
					return ProcessVariableComponent(component.VariableComponent);

				case ComponentGroupEnumeration.Function:
					return ProcessFunction(component.Function);
			}

			return new ComponentGroupResult($"Variable Processor: Unknown component \"{component.Type}\" in ComponentGroup.");
		}

		private delegate DateTime DateTimeConverter(string val);

		private delegate string StringOperation(string val1, string val2);

		/// <summary>
		/// Invariant parsing and formatting, so "." is the decimal separator. Example: "1.5" and
		/// "2" give "3.5".
		/// </summary>
		private static string Add(string val1, string val2)
		{
			return Convert.ToString(double.Parse(val1, CultureInfo.InvariantCulture) + double.Parse(val2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		private static string Mul(string val1, string val2)
		{
			return Convert.ToString(double.Parse(val1, CultureInfo.InvariantCulture) * double.Parse(val2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}

		private static string Concat(string val1, string val2)
		{
			return val1 + val2;
		}

		/// <summary>
		/// Tries general numeric parsing first and falls back to hexadecimal. So "10" is always
		/// decimal ten, while a value like "ff" is read as hex. If both parses fail,
		/// FormatException reaches the time difference catch.
		/// </summary>
		private static long StrToLong(string value)
		{
			long result;
			if (!long.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			{
				result = long.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			return result;
		}

		/// <summary>
		/// Format names must match exactly, case included; any other name throws.
		/// </summary>
		private static DateTimeConverter GetDateTimeDelegate(string format)
		{
			switch (format)
			{
				case "seconds_since_epoch":
					return (val) => BeginOfEpoch.AddSeconds(StrToLong(val));
				case "win_filetime":
					// FromFileTimeUtc reads the number as 100-nanosecond intervals since 1601 UTC.
					return (val) => DateTime.FromFileTimeUtc(StrToLong(val));
				case "year_month_day":
					return (val) => GetDateTime(val, YearMonthDayPatterns);
				case "month_day_year":
					return (val) => GetDateTime(val, MonthDayYearPatterns);
				case "day_month_year":
					return (val) => GetDateTime(val, DayMonthYearPatterns);
				case "cim_datetime":
					// The converter gives local time; UTC, as for the other formats and UtcNow.
					return (val) => ManagementDateTimeConverter.ToDateTime(val).ToUniversalTime();
				default:
					throw new Exception("Unknown datetime format: " + format + ".");
			}
		}

		/// <summary>
		/// Invariant culture, with surrounding and inner extra whitespace allowed. A value that
		/// matches none of the patterns throws, which ProcessTimeDifference turns into an error
		/// result.
		/// </summary>
		private static DateTime GetDateTime(string value, string[] patterns)
		{
			DateTime dateTime;
			if (DateTime.TryParseExact(value, patterns, CultureInfo.InvariantCulture,
				DateTimeStyles.AllowWhiteSpaces, out dateTime))
			{
				return dateTime;
			}

			throw new Exception("String '" + value + "' cannot be converted to date.");
		}

		/// <summary>
		/// Recursively combines each value of list[idx] with every result for the lists after it,
		/// left operand first. Example with Concat: [a,b], [1], [x,y] gives [1x,1y] for the tail,
		/// then a1x, a1y, b1x and b1y. The last list is returned as it is. Any empty operand list
		/// empties the whole result. Callers pass at least two lists.
		/// </summary>
		private static List<string> CartesianProduct(List<List<string>> list, int idx, StringOperation operation)
		{
			if (idx == list.Count - 1)
				return list[idx];
			var values = new List<string>();
			var products = CartesianProduct(list, idx + 1, operation);

			foreach (var value in list[idx])
			{
				values.AddRange(products.Select(value2 => operation(value, value2)));
			}
			return values;
		}
	}
}
