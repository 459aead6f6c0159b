/*
 * Collects items by running a PowerShell command, described by a resolved object, in a new local
 * runspace. CollectItems converts the object to CmdletObject, which checks its entities, and opens
 * a restricted runspace. FindModule then finds the module or snap-in that provides the command,
 * checks its name, GUID and version against the object, and imports it when the command is not
 * already available. The command's output goes through Select-Object, and each output object
 * becomes a value record in one item. Error texts gathered in a set shared by these steps become
 * an error item, and a missing module gives a not-collected item.
 */
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using System.ComponentModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System;
using System.Threading;
using NLog;

namespace Scap.ProbesEx.Collection.Cmdlet
{
	[AuthorAttribute(Authors.Belvitor, CodeQuality = CodeQualityMetric.Good)]
	class CmdletProber : WinProber
	{
		/// <summary>
		/// Typed view of a resolved object, built only through the explicit cast, so a malformed
		/// object fails at conversion in CollectItems.
		/// </summary>
		class CmdletObject
		{
			#region Non Public Constructors

			/// <summary>
			/// module_name, module_id, module_version, verb and noun must all be present, and
			/// module_name and module_id must use the equals operation. A missing one throws a
			/// plain Exception. The casts are direct, so an entity of another type throws
			/// InvalidCastException.
			/// </summary>
			private CmdletObject(ResolvedObject resolvedObject)
			{
				ResolvedObject = resolvedObject;

				if (resolvedObject.Entities.Element(MODULE_NAME_STRING) == null)
				{
					throw new Exception(MODULE_NAME_STRING + " Tag Not found.");
				}

				ModuleName = (EntitySimpleBaseType)resolvedObject.Entities.Element(MODULE_NAME_STRING);

				if (ModuleName.Operation != OperationEnumeration.Equals)
				{
					throw new Exception(MODULE_NAME_STRING + " supports only equals operation.");
				}

				if (resolvedObject.Entities.Element(MODULE_ID_STRING) == null)
				{
					throw new Exception(MODULE_ID_STRING + " Tag Not found.");
				}

				ModuleId = (EntityObjectGuidType)resolvedObject.Entities.Element(MODULE_ID_STRING);

				if (ModuleId.Operation != OperationEnumeration.Equals)
				{
					throw new Exception(MODULE_ID_STRING + " supports only equals operation.");
				}

				if (resolvedObject.Entities.Element(MODULE_VERSION_STRING) == null)
				{
					throw new Exception(MODULE_VERSION_STRING + " Tag Not found.");
				}

				ModuleVersion = (EntitySimpleBaseType)resolvedObject.Entities.Element(MODULE_VERSION_STRING);

				if (resolvedObject.Entities.Element(VERB_STRING) == null)
				{
					throw new Exception(VERB_STRING + " Tag Not found.");
				}

				Verb = (EntityCmdletVerbType)resolvedObject.Entities.Element(VERB_STRING);

				if (resolvedObject.Entities.Element(NOUN_STRING) == null)
				{
					throw new Exception(NOUN_STRING + " Tag Not found.");
				}
				Noun = (EntitySimpleBaseType)resolvedObject.Entities.Element(NOUN_STRING);

				// A parameters or select element that is absent, or has no fields, gives an empty
				// dictionary. ToDictionary throws if two fields share a name.
				Parameters = resolvedObject.Entities.Element(PARAMETERS_STRING)?.Fields?
					.ToDictionary(p => p.Name, p => (EntitySimpleBaseType)p) ?? new Dictionary<string, EntitySimpleBaseType>(0);

				Select = resolvedObject.Entities.Element(SELECT_STRING)?.Fields?
					.ToDictionary(p => p.Name, p => (EntitySimpleBaseType)p) ?? new Dictionary<string, EntitySimpleBaseType>(0);
			}

			#endregion //Non Public Constructors

			#region Properties

			[DescriptionAttribute(MODULE_NAME_STRING)]
			public EntitySimpleBaseType ModuleName { get; }
			[DescriptionAttribute(MODULE_ID_STRING)]
			public EntityObjectGuidType ModuleId { get; }
			[DescriptionAttribute(MODULE_VERSION_STRING)]
			public EntitySimpleBaseType ModuleVersion { get; }
			[DescriptionAttribute(VERB_STRING)]
			public EntityCmdletVerbType Verb { get; }
			[DescriptionAttribute(NOUN_STRING)]
			public EntitySimpleBaseType Noun { get; }
			[DescriptionAttribute(PARAMETERS_STRING)]
			public IDictionary<string, EntitySimpleBaseType> Parameters { get; }
			[DescriptionAttribute(SELECT_STRING)]
			public IDictionary<string, EntitySimpleBaseType> Select { get; }

			/// <summary>
			/// The wrapped object is kept so the implicit conversion back returns the same
			/// instance.
			/// </summary>
			ResolvedObject ResolvedObject { get; }

			#endregion //Properties

			#region Operators

			public static implicit operator ResolvedObject(CmdletObject cmdletObject)
			{
				return cmdletObject.ResolvedObject;
			}

			public static explicit operator CmdletObject(ResolvedObject resolvedObject)
			{
				return new CmdletObject(resolvedObject);
			}

			#endregion //Operators
		}

		/// <summary>
		/// Source of a command: a module with its GUID, or a snap-in, which has Guid.Empty and no
		/// module_id in the item.
		/// </summary>
		class AvailableModule
		{
			#region Public Constructors

			public AvailableModule(string name, Guid guid, string version)
			{
				Name = name;
				Guid = guid;
				Version = version;
				Type = ModuleType.Module;
			}

			public AvailableModule(string name, string version)
			{
				Name = name;
				Guid = Guid.Empty;
				Version = version;
				Type = ModuleType.SnapIn;
			}

			#endregion //Public Constructors

			#region Properties

			public string Name { get; }

			public Guid Guid { get; }

			public string Version { get; }

			public ModuleType Type { get; }

			#endregion //Properties

			#region Methods

			/// <summary>
			/// A command with no Module is taken to be a cmdlet from a snap-in. A function without
			/// a module has neither, and gives null.
			/// </summary>
			public static AvailableModule From(CommandInfo commandInfo)
			{
				if (commandInfo.Module != null)
				{
					return new AvailableModule(commandInfo.Module.Name, commandInfo.Module.Guid, commandInfo.Module.Version.ToString());
				}
				else
				{
					CmdletInfo cmdletInfo = commandInfo as CmdletInfo;
					return cmdletInfo != null ? new AvailableModule(cmdletInfo.PSSnapIn.Name, cmdletInfo.PSSnapIn.Version.ToString()) : null;
				}
			}

			/// <summary>
			/// Verb "Get", noun "Item" and module "M" give "M\Get-Item". A null or blank module
			/// gives "Get-Item".
			/// </summary>
			public static string GetCommandString(string verb, string noun, string moduleName = null)
			{
				if (!String.IsNullOrWhiteSpace(moduleName)) {
					return moduleName + "\\" + verb + "-" + noun;
				}
				return verb + "-" + noun;
			}

			/// <summary>
			/// Succeeds only with exactly one backslash: "M\Get-Item" gives "M", while "Get-Item"
			/// and "a\b\c" give false.
			/// </summary>
			public static bool TryGetModuleName(string commandString, out string moduleName)
			{
				moduleName = null;
				var partsCommandString = commandString.Split('\\');
				if (partsCommandString.Length != 2)
				{
					return false;
				}
				moduleName = partsCommandString[0];
				return true;
			}

			/// <summary>
			/// Returns the text after the last backslash, or the whole string if it has none.
			/// </summary>
			public static string GetCommandName(string fullCommandString)
			{
				return fullCommandString.Split('\\').Last();
			}

			/// <summary>
			/// Each of name, GUID and version matches when its entity is xsi:nil or its comparison
			/// succeeds, and all three must match. An undefined operation on module_name is treated
			/// as equals.
			/// </summary>
			public bool IsSatisfiedBy(Comparer stringComparer, Comparer versionComparer, CmdletObject cmdletObject)
			{
				OperationEnumeration operation = cmdletObject.ModuleName.Operation == OperationEnumeration.Undefined
					? OperationEnumeration.Equals
					: cmdletObject.ModuleName.Operation;
				stringComparer.Compare(operation, Name, cmdletObject.ModuleName.Value);

				// The GUID is compared as text through EntityObjectGuidType.ToString. For a
				// snap-in this is the text of Guid.Empty, so a non-nil module_id is compared
				// against that. Versions use the version comparer.
				if (
					(cmdletObject.ModuleName.XsiNil || stringComparer.Compare(operation, Name, cmdletObject.ModuleName.Value)) &&
					(cmdletObject.ModuleId.XsiNil || stringComparer.Compare(cmdletObject.ModuleId.Operation, EntityObjectGuidType.ToString(Guid), cmdletObject.ModuleId.Value)) &&
					(cmdletObject.ModuleVersion.XsiNil || versionComparer.Compare(cmdletObject.ModuleVersion.Operation, Version, cmdletObject.ModuleVersion.Value))
				){
					return true;
				}
				return false;
			}

			public string GetCommandString(string verb, string noun)
			{
				return GetCommandString(verb, noun, Name);
			}

			#endregion //Methods
		}

		/// <summary>
		/// Chooses Import-Module or Add-PSSnapin in ImportModule, and whether module_id gets a
		/// value in CreateItem.
		/// </summary>
		enum ModuleType
		{
			Module,
			SnapIn
		}
		
		#region Fields

		static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// These names are read from the resolved object and written back as the item's entity
		/// names.
		/// </summary>
		public const string MODULE_NAME_STRING = "module_name";
		public const string MODULE_ID_STRING = "module_id";
		public const string MODULE_VERSION_STRING = "module_version";

		public const string VERB_STRING = "verb";
		public const string NOUN_STRING = "noun";

		public const string PARAMETERS_STRING = "parameters";
		public const string SELECT_STRING = "select";

		/// <summary>
		/// Name of each record that holds one output object's properties.
		/// </summary>
		public const string VALUE_STRING = "value";

		/// <summary>
		/// Taken once per prober from the shared provider and used by every IsSatisfiedBy call.
		/// </summary>
		readonly Comparer _stringComparer = ComparerProvider.Instance[DatatypeEnumeration.String];
		readonly Comparer _versionComparer = ComparerProvider.Instance[DatatypeEnumeration.Version];

		#endregion //Fields

		#region Properties

		public override string Name => "cmdlet_object";
		public override string ItemName => "cmdlet_item";

		#endregion //Properties

		#region Methods

		protected override void ClearCachedData()
		{
		}

		/// <summary>
		/// Each call returns a single-item list. The runspace is opened first because both the
		/// module lookup and the command run in it. errorMessages is filled by FindModule and
		/// reused if the command throws.
		/// </summary>
		protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
		{
			CmdletObject cmdletObject = (CmdletObject)resolvedObj;

			using (Runspace runspace = CreateAndOpenRunspace())
			{
				HashSet<string> errorMessages = new HashSet<string>();
				
				AvailableModule module = FindModule(runspace, cmdletObject, errorMessages);
				// A null module with recorded errors gives an error item. Without errors, the
				// command simply was not found and the result is not-collected.
				if (module == null)
				{
					if (errorMessages.Any())
					{
						return ErrorResult(errorMessages);
					}
					Logger.Warn("Module was not found for command \"" + cmdletObject.Verb.Value + "-" + cmdletObject.Noun.Value + "\" from \"" + resolvedObj.Id + "\".");
					return NotCollectedResult(cmdletObject.Verb.Value, cmdletObject.Noun.Value, "Module was not found.");
				}

				using (PowerShell powerShell = PowerShell.Create())
				{
					powerShell.Runspace = runspace;
					// Builds a two-stage pipeline. For example, a select field Property = "Name,
					// Id" becomes Select-Object -Property @("Name","Id") through AddParameters.
					powerShell.AddCommand(module.GetCommandString(cmdletObject.Verb.Value, cmdletObject.Noun.Value))
						.AddParameters(cmdletObject.Parameters)
						.AddCommand("Select-Object")
						.AddParameters(cmdletObject.Select);
						
					try
					{
						// Because of UseCurrentThread, the pipeline runs on the calling thread.
						var resultCollection = powerShell.Invoke();

						return new List<ItemType> { CreateItem(cmdletObject, module, resultCollection) };
					}
					catch (Exception e)
					{
						// An exception during the call turns into one error item, so no partial
						// objects are returned. Errors recorded while importing the module come first.
						return ErrorResult(errorMessages.Concat(new[] { e.GetType().FullName + ": " + e.Message }));
					}
				}
			}
		}

		/// <summary>
		/// Starts from the default session state but clears format data. It marks as private every
		/// alias and every command whose name does not start with a legal verb and a hyphen.
		/// ThrowOnRunspaceOpenError makes Open throw on load errors instead of continuing.
		/// </summary>
		private Runspace CreateAndOpenRunspace()
		{
			var iss = InitialSessionState.CreateDefault();
			iss.ThreadOptions = PSThreadOptions.UseCurrentThread;
			iss.ThrowOnRunspaceOpenError = true;
			iss.Formats.Clear();
			foreach (var cmdlet in iss.Commands)
			{
				if (cmdlet.CommandType == CommandTypes.Alias || !IsLegalVerbForRunspace(cmdlet.Name))
				{
					cmdlet.Visibility = SessionStateEntryVisibility.Private;
				}
			}
			Runspace runspace = RunspaceFactory.CreateRunspace(iss);
			runspace.ThreadOptions = PSThreadOptions.UseCurrentThread;
			runspace.Open();
			return runspace;
		}

		/// <summary>
		/// Add-PSSnapin is kept public explicitly because ImportModule calls it. Other names match
		/// case-insensitively, so "get-item" passes if "Get" is a legal verb, and a name without a
		/// hyphen never passes.
		/// </summary>
		private static bool IsLegalVerbForRunspace(string cmdletName)
		{
			if (cmdletName == "Add-PSSnapin")
			{
				return true;
			}
			return EntityCmdletVerbType.LegalVerbs.Any(legalVerb => cmdletName.StartsWith(legalVerb + "-", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// First looks the full, possibly module-qualified, name up among functions and cmdlets. If
		/// a command is found but its module does not satisfy the object, null is returned and no
		/// other module is tried.
		/// </summary>
		private AvailableModule FindModule(Runspace runspace, CmdletObject cmdletObject, ICollection<string> errorMessages)
		{
			string commandString = AvailableModule.GetCommandString(cmdletObject.Verb.Value, cmdletObject.Noun.Value,
				!cmdletObject.ModuleName.XsiNil ? cmdletObject.ModuleName.Value : null);
			CommandInfo commandInfo = runspace.SessionStateProxy.InvokeCommand.GetCommand(commandString, CommandTypes.Function | CommandTypes.Cmdlet);
			AvailableModule module;
			if (commandInfo != null)
			{
				module = AvailableModule.From(commandInfo);
				return module != null && module.IsSatisfiedBy(_stringComparer, _versionComparer, cmdletObject) ? module : null;
			}
			// Otherwise the first listed module that satisfies the object is imported. Import
			// errors are recorded, but the module is still returned, so the caller goes on to
			// invoke the command and reports them if that fails.
			module = GetAvailableModulesForCommand(runspace, commandString, errorMessages)
				.FirstOrDefault(p => p.IsSatisfiedBy(_stringComparer, _versionComparer, cmdletObject));
			if (module == null)
			{
				return null;
			}
			ImportModule(runspace, module, errorMessages);
			return module;
		}

		/// <summary>
		/// Searches by the bare command name, so modules that are not loaded are also listed.
		/// Errors from both queries are recorded, except command-not-found and no-snap-in errors,
		/// which only mean nothing matched. If a call throws, its message is recorded and the
		/// results gathered so far are returned.
		/// </summary>
		private static IEnumerable<AvailableModule> GetAvailableModulesForCommand(Runspace runSpace, string fullName, ICollection<string> errorMessages)
		{
			string cmdletName = AvailableModule.GetCommandName(fullName);
			List<AvailableModule> result = new List<AvailableModule>();
			using (PowerShell powerShell = PowerShell.Create())
			{
				powerShell.Runspace = runSpace;
				try
				{
					powerShell
					.AddCommand("Get-Command").AddParameter("Name", cmdletName)
					.AddCommand("Select-Object").AddParameter("ExpandProperty", "Module");
					result.AddRange(ParseModules(powerShell.Invoke()));

					// The snap-in query is only tried when no module was found and the name was
					// module-qualified. The first pipeline is cleared so that the query runs alone,
					// but a PowerShell object's Error stream is not reset by a second Invoke, so
					// errors from the first run are still there when the stream is read below.
					if (!result.Any() && AvailableModule.TryGetModuleName(fullName, out string moduleName))
					{
						powerShell.Commands.Clear();
						powerShell
						.AddCommand("Get-PSSnapin").AddParameter("Name", moduleName).AddParameter("Registered")
						.AddCommand("Select-Object").AddParameter("Property", new[] { "Name", "Version" });
						result.AddRange(ParseModules(powerShell.Invoke()));
					}

					foreach (ErrorRecord error in powerShell.Streams.Error.Where(p => !(p.Exception is CommandNotFoundException) && !p.FullyQualifiedErrorId.StartsWith("NoPSSnapInsFound")))
					{
						errorMessages.Add(error.Exception.GetType().FullName + ": " + error.Exception.Message);
					}
					return result;
				}
				catch (Exception e)
				{
					errorMessages.Add(e.GetType().FullName + ": " + e.Message);
					return result;
				}
			}
		}

		/// <summary>
		/// Module objects have a Guid property and become modules. The snap-in query selects only
		/// Name and Version, so Properties["Guid"] is null and those objects become snap-ins. Null
		/// objects are skipped.
		/// </summary>
		private static IEnumerable<AvailableModule> ParseModules(IEnumerable<PSObject> psObjects)
		{
			List<AvailableModule> result = new List<AvailableModule>();
			foreach (PSObject psObject in psObjects)
			{
				if (psObject != null)
				{
					string moduleName = psObject.Properties["Name"].Value.ToString();
					string moduleVersion = psObject.Properties["Version"].Value.ToString();
					Guid? moduleGuid = (Guid?)psObject.Properties["Guid"]?.Value;
					result.Add(moduleGuid.HasValue ? new AvailableModule(moduleName, moduleGuid.Value, moduleVersion) : new AvailableModule(moduleName, moduleVersion));
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the module by name with Import-Module, or the snap-in with Add-PSSnapin. Failures,
		/// from the error stream or thrown, are only recorded, never rethrown, and the PowerShell
		/// object is disposed in every case.
		/// </summary>
		private static void ImportModule(Runspace runSpace, AvailableModule targetModule, ICollection<string> errorMessages)
		{
			PowerShell powerShell = PowerShell.Create();
			try
			{
				powerShell.Runspace = runSpace;
				switch (targetModule.Type)
				{
					case ModuleType.Module:
						powerShell.AddCommand("Import-Module").AddParameter("Name", targetModule.Name);
						break;
					case ModuleType.SnapIn:
						powerShell.AddCommand("Add-PSSnapin").AddParameter("Name", targetModule.Name);
						break;
				}
				powerShell.Invoke();
				foreach (var error in powerShell.Streams.Error)
				{
					errorMessages.Add(error.Exception.GetType().FullName + ": " + error.Exception.Message);
				}
				return;
			}
			catch (Exception e)
			{
				errorMessages.Add(e.GetType().FullName + ": " + e.Message);
				return;
			}
			finally
			{
				powerShell.Dispose();
			}
		}

		/// <summary>
		/// The item has status Exists and holds the module, verb, noun, parameters and select
		/// entities, then one value record per output object. Duplicate names are allowed because
		/// every object adds a "value" entity. For example, two objects with properties Name and Id
		/// give two value records, each with fields name and id.
		/// </summary>
		private ItemType CreateItem(CmdletObject cmdletObject, AvailableModule module, IEnumerable<PSObject> psObjects)
		{
			ItemType item = new ItemType
			{
				Name = ItemName,
				Namespace = ItemNamespace,
				Status = StatusEnumeration.Exists,
				Entities = { AllowDuplicateName = true }
			};
			item.Entities.Add(new EntityItemType(MODULE_NAME_STRING, module.Name));
			item.Entities.Add(module.Type == ModuleType.Module
				? new EntityItemType(MODULE_ID_STRING, EntityObjectGuidType.ToString(module.Guid))
				: new EntityItemType(MODULE_ID_STRING) { XsiNil = true });
			item.Entities.Add(new EntityItemType(MODULE_VERSION_STRING, module.Version, DatatypeEnumeration.Version));
			item.Entities.Add(new EntityItemType(VERB_STRING, cmdletObject.Verb.Value));
			item.Entities.Add(new EntityItemType(NOUN_STRING, cmdletObject.Noun.Value));
			item.Entities.Add(cmdletObject.Parameters.ToItemRecord(PARAMETERS_STRING));
			item.Entities.Add(cmdletObject.Select.ToItemRecord(SELECT_STRING));
			foreach (var psObject in psObjects)
			{
				EntityItemType objectRecord = new EntityItemType(VALUE_STRING)
				{
					DataType = DatatypeEnumeration.Record
				};
				foreach (PSPropertyInfo property in psObject.Properties)
				{
					try
					{
						// A null property becomes a string field with status DoesNotExist. If
						// reading or converting a value throws, the field gets status Error and
						// the message is added to the item, but the item keeps status Exists.
						objectRecord.Fields.Add(property.Value != null
							? new ItemFieldType()
							{
								Name = property.Name.ToLower(),
								DataType = GetDataType(property.Value.GetType()),
								Value = property.Value.ToString()
							}
							: new ItemFieldType()
							{
								Name = property.Name.ToLower(),
								DataType = DatatypeEnumeration.String,
								Status = StatusEnumeration.DoesNotExist
							});

					}
					catch (Exception e)
					{
						objectRecord.Fields.Add(new ItemFieldType()
						{
							Name = property.Name.ToLower(),
							DataType = DatatypeEnumeration.String,
							Status = StatusEnumeration.Error
						});
						item.Messages.Add(new MessageType
						{
							Level = MessageLevelEnumeration.Error,
							Value = e.GetType().FullName + ": " + e.Message
						});
					}
				}
				item.Entities.Add(objectRecord);
			}
			
			return item;
		}

		#region ErrorTypeItems

		/// <summary>
		/// One item with status Error and one error message per text. The HashSet has already
		/// merged identical messages.
		/// </summary>
		private List<ItemType> ErrorResult(IEnumerable<string> messages)
		{
			return new List<ItemType>
			{
				new ItemType
				{
					Name = ItemName,
					Namespace = ItemNamespace,
					Status = StatusEnumeration.Error,
					Messages = messages.Select(p =>new MessageType
					{
						Level = MessageLevelEnumeration.Error,
						Value = p
					}).ToList()
				}
			};
		}

		/// <summary>
		/// Only verb and noun are added, so the item still names the command that could not be
		/// collected.
		/// </summary>
		private List<ItemType> NotCollectedResult(string verb, string noun, string message)
		{
			ItemType item = new ItemType
			{
				Name = ItemName,
				Namespace = ItemNamespace,
				Status = StatusEnumeration.NotCollected,
				Messages = new List<MessageType>
				{
					new MessageType
					{
						Level = MessageLevelEnumeration.Warning,
						Value = message
					}
				}
			};
			item.Entities.Add(new EntityItemType(VERB_STRING, verb));
			item.Entities.Add(new EntityItemType(NOUN_STRING, noun));
			return new List<ItemType>{item};
		}

		#endregion //ErrorTypeItems

		/// <summary>
		/// The .NET type name is looked up in DatatypeEnumeration, variants included. A name that
		/// matches no member gives String.
		/// </summary>
		private static DatatypeEnumeration GetDataType(Type typeEntity)
		{
			if(typeof(DatatypeEnumeration).TryEnumValueWithVariants(typeEntity.Name, out object dataTypeObj))
			{
				return (DatatypeEnumeration)dataTypeObj;
			}
			return DatatypeEnumeration.String;
		}
		
		#endregion //Methods
	}
}
