/*
 * Looks up registry keys and values for an object and turns them into items through
 * caller-supplied factory delegates. Search reads the object's hive, key and name entities and
 * opens the hive, either locally or through an IRegKey type from the target's remoting assembly.
 * It then takes one path: a pattern walk (SearchPatternMatch into RecursePatternSearch), a
 * recursive walk up or down, or a single key open. Each path ends in CreateKeyItems when the name
 * is nil, or in ProcessValues, which converts values and calls CreateItems. Each Search call
 * overwrites BaseKeyName and the object id, which GetKeyName and the log messages read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Registries
{
	class RegistrySearcher
	{
		/// <summary>
		/// Builds the item reported for a key that cannot be opened. Search passes the hive name;
		/// SearchDown and SearchUp pass the root key's full name.
		/// </summary>
		public delegate ItemType EmptyKeyItem(string hive, string key);

		/// <summary>
		/// Builds the items for a key itself, used whenever the object's name entity is absent or
		/// nil.
		/// </summary>
		public delegate List<ItemType> KeyItems(IRegKey key);

		/// <summary>
		/// Builds the items for one value; valueKind has already been adjusted by ProcessValues,
		/// and values is null when the value does not exist.
		/// </summary>
		public delegate List<ItemType> Items(IRegKey key, string valueName, RegistryValueKind valueKind, IEnumerable<string> values);
		/// <summary>
		/// Id of the object being searched, used only in log messages.
		/// </summary>
		private string _objectId;
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Comparer for the string datatype; all key-pattern and value-name matching goes through
		/// it with case ignored.
		/// </summary>
		private static readonly Comparer StringComparer = ComparerProvider.Instance[DatatypeEnumeration.@string];
		/// <summary>
		/// Null means the local registry. Otherwise the hive is opened through the target's
		/// remoting assembly, and the view follows the remote OS bitness.
		/// </summary>
		public WinTarget Target { set; get; }

		/// <summary>
		/// Full path of the key the search is rooted at, or null to root at the hive; GetKeyName
		/// cuts it off to form relative names.
		/// </summary>
		public string BaseKeyName
		{
			get;
			private set;
		}

		/// <summary>
		/// The three factory delegates must be set before Search, which invokes them without null
		/// checks.
		/// </summary>
		public EmptyKeyItem CreateEmptyKeyItem { set; get; }

		public KeyItems CreateKeyItems { set; get; }

		public Items CreateItems { set; get; }

		/// <summary>
		/// The key entity is always required. The hive entity is needed only when baseKeyName is
		/// empty, because a given baseKeyName takes its place as the root path.
		/// </summary>
		public List<ItemType> Search(ResolvedObject resolvedObj, CancellationToken ct, string baseKeyName = null, TunnelType? specificTunnel = null)
		{
			BaseKeyName = baseKeyName;
			_objectId = resolvedObj.Id;
			var behaviors = resolvedObj.Behaviors;

			var hiveEntity = resolvedObj.Entities.Element("hive");
			var keyEntity = resolvedObj.Entities.Element("key");
			var nameEntity = resolvedObj.Entities.Element("name");

			if (hiveEntity == null && string.IsNullOrEmpty(BaseKeyName))
				throw new Exception("Object should have \"hive\" entity or base key isn't set!");
			if (keyEntity == null)
				throw new Exception("Object should have \"key\" entity!");

			// Splits, e.g., HKEY_LOCAL_MACHINE\SOFTWARE\Vendor into (HKEY_LOCAL_MACHINE,
			// SOFTWARE\Vendor); a bare hive name gives a null second part, so the hive itself
			// becomes the root.
			var hiveKey = ExtractHiveAndKeyFromPath(string.IsNullOrEmpty(BaseKeyName) ? hiveEntity.Value : BaseKeyName);

			var hiveName = hiveKey.Item1;
			var keyName = keyEntity.Value;
			var keyOperation = keyEntity.Operation == OperationEnumeration.NotSet
				? OperationEnumeration.equals
				: keyEntity.Operation;

			// An empty name on a name entity that is present and not nil makes ProcessValues read
			// the key's default value.
			var valueName = nameEntity?.Value ?? string.Empty;
			var valueOperation = nameEntity?.Operation ?? OperationEnumeration.equals;
			var nameIsNil = nameEntity == null || nameEntity.XsiNil;
			// An empty key with recursion down counts as nil: the walk starts at the root, and the
			// root's own items are left out.
			var keyIsNil = keyEntity.XsiNil ||
						   string.IsNullOrEmpty(keyEntity.Value) && behaviors != null &&
						   behaviors.RecurseDirection == RecurseDirectionEnumeration.down;

			// Unknown hive names throw, so a bad hive fails the whole search instead of giving an
			// empty item.
			var hive = ConvertStringToRegistryHive(hiveName);

			var view = ConvertWindowViewToRegistryView(behaviors, Target);

			// Both keys are disposed on exit; any other key opened below must be disposed
			// separately unless it is the same object as the root.
			using (var regOpenKey = GenHiveKey(Target, specificTunnel, hive, view, behaviors))
			using (var regHiveKey = hiveKey.Item2 != null ? regOpenKey.OpenSubKey(hiveKey.Item2) : null)
			{
				var regRootKey = hiveKey.Item2 != null ? regHiveKey : regOpenKey;
				// A base path that does not exist yields one empty-key item instead of an error.
				if (regRootKey == null)
				{
					return new List<ItemType>
						{
							CreateEmptyKeyItem(hiveName, keyName)
						};
				}

				// Makes sure the relative names GetKeyName derives by cutting off BaseKeyName line
				// up with the keys actually opened.
				if (!string.IsNullOrEmpty(BaseKeyName) && !regRootKey.Name.StartsWith(BaseKeyName, StringComparison.OrdinalIgnoreCase))
				{
					throw new Exception($"BaseKeyName argument '{BaseKeyName}' doesn't match opened base key '{regRootKey.Name}'.");
				}

				IRegKey regKey;

				// Pattern matching on the key takes precedence over any recurse behavior.
				if (keyOperation == OperationEnumeration.pattern_match)
				{
					var regexPath = RegexPath.Parse(keyName, null);
					return SearchPatternMatch(regexPath, regRootKey, valueName, valueOperation, nameIsNil, ct).ToList();
				}

				if (resolvedObj.Behaviors != null && resolvedObj.Behaviors.RecurseDirection != RecurseDirectionEnumeration.none)
				{
					// MaxDepth -1 means no limit and is mapped to int.MaxValue.
					var depth = resolvedObj.Behaviors.MaxDepth == -1
									? int.MaxValue
									: resolvedObj.Behaviors.MaxDepth;
					switch (resolvedObj.Behaviors.RecurseDirection)
					{
						case RecurseDirectionEnumeration.up:
							return SearchUp(regRootKey, keyName, valueName, valueOperation, depth, nameIsNil, ct).ToList();
						case RecurseDirectionEnumeration.down:
							return SearchDown(regRootKey, keyName, valueName, valueOperation, depth, nameIsNil, ct, !keyIsNil).ToList();
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				// Non-recursive case: exactly one key is read, which is the root itself when the
				// key is nil.
				regKey = keyIsNil ? regRootKey : regRootKey.OpenSubKey(keyName);
				try
				{
					return regKey != null
									 ? new List<ItemType>(
										   nameIsNil ? CreateKeyItems(regKey) : ProcessValues(regKey, valueName, valueOperation, ct))
									 : new List<ItemType> { CreateEmptyKeyItem(hiveName, keyName) };
				}
				finally
				{
					// The root is owned by the using blocks above, so it is not disposed here.
					if (!ReferenceEquals(regKey, regRootKey))
						regKey?.Dispose();
				}
			}
		}

		/// <summary>
		/// Turns a full key name into its path below the hive or below BaseKeyName. E.g.
		/// HKEY_LOCAL_MACHINE\SOFTWARE\Vendor gives SOFTWARE\Vendor with no base key. With
		/// BaseKeyName HKEY_LOCAL_MACHINE\SOFTWARE it gives Vendor, from offset 0 + 27 + 1 = 28.
		/// </summary>
		public string GetKeyName(string fullName)
		{
			var offset = string.IsNullOrEmpty(BaseKeyName)
							? fullName.IndexOf('\\') + 1
							: fullName.IndexOf(BaseKeyName, StringComparison.Ordinal) + BaseKeyName.Length + 1;
			// A name with no backslash gives offset 0, and a name equal to BaseKeyName gives an
			// offset past the end; both return the empty string, which RecursePatternSearch treats
			// as the root.
			return offset > fullName.Length || offset <= 0 ? string.Empty : fullName.Substring(offset);
		}

		public string GetHiveName(string fullName)
		{
			var i = fullName.IndexOf('\\');
			return fullName.Substring(0, i < 0 ? fullName.Length : i);
		}

		/// <summary>
		/// Opens the deepest key fixed by the pattern's Constant and walks only from there. Returns
		/// an empty list if that key is missing, or if the walk fails with anything but
		/// cancellation.
		/// </summary>
		private IEnumerable<ItemType> SearchPatternMatch(RegexPath regexPath, IRegKey baseKey, string nameValue,
														 OperationEnumeration nameOperation, bool isNameNil, CancellationToken ct)
		{
			// E.g. Constant SOFTWARE\Vendor\App gives index 15, so the walk starts at
			// SOFTWARE\Vendor. Starting at that parent is what lets the prefix pruning in
			// RecursePatternSearch keep its children.
			var index = !string.IsNullOrEmpty(regexPath.Constant)
							? regexPath.Constant.LastIndexOf(@"\", StringComparison.Ordinal)
							: -1;

			// An index of -1 (no backslash) or 0 (backslash only at the start) falls through to a
			// walk of the whole root key.
			if (index > 0)
			{
				var keyPath = regexPath.Constant.Substring(0, index);
				using (var key = baseKey.OpenSubKey(keyPath))
				{
					if (key == null)
						return new List<ItemType>();
					try
					{
						return RecursePatternSearch(key, regexPath, nameValue, nameOperation, isNameNil, ct);
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (Exception e)
					{
						Logger.Warn(e,
									"\"" + _objectId + "\": Recurse search error. " +
									$"Target: \"{(Target == null ? "Local" : Target.Address)}\"; " +
									$"Pattern: \"{regexPath.Pattern}\"; Key: \"{key.Name}\", Value: \"{nameValue}\", Operation \"{nameOperation}\".");
					}

					return new List<ItemType>();
				}
			}

			Logger.Warn("Starting recursive search all key for object" + " " + _objectId);
			return RecursePatternSearch(baseKey, regexPath, nameValue, nameOperation, isNameNil, ct);
		}

		/// <summary>
		/// Depth-first walk that tests each key's relative name against the full pattern, case
		/// ignored, and collects items from a matching key before its descendants. A failure in one
		/// child subtree is logged and skipped, while cancellation is rethrown so the whole search
		/// stops.
		/// </summary>
		private IEnumerable<ItemType> RecursePatternSearch(IRegKey key, RegexPath regexPath, string value,
														   OperationEnumeration operation, bool isNameNil, CancellationToken ct)
		{
			ct.ThrowIfCancellationRequested();

			var itemTypes = new List<ItemType>();

			if (StringComparer.Compare(OperationEnumeration.pattern_match, GetKeyName(key.Name), regexPath.Pattern,
									   new CompareOptions() { IgnoreCase = true }))
				itemTypes.AddRange(isNameNil
									   ? CreateKeyItems(key)
									   : ProcessValues(key, value, operation, ct));

			var subKeys = key.GetSubKeyNames();

			foreach (var subKeyName in subKeys)
			{
				try
				{
					// Children whose relative path does not start with the constant prefix are
					// pruned, ignoring case like the pattern match above. Children of the root,
					// whose relative name is empty, are compared by their own name.
					if (!string.IsNullOrEmpty(regexPath.Constant))
					{
						var compareString = GetKeyName(key.Name) == string.Empty ? subKeyName : GetKeyName(key.Name) + @"\" + subKeyName;

						if (!compareString.StartsWith(regexPath.Constant, StringComparison.OrdinalIgnoreCase))
							continue;
					}

					using (var subKey = key.OpenSubKey(subKeyName))
					{
						itemTypes.AddRange(RecursePatternSearch(subKey, regexPath, value, operation, isNameNil, ct));
					}
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception e)
				{
					Logger.Warn(e, "\"" + _objectId + "\": Error on recursive child search for key: \"" + key.Name + "\" and child: \"" + subKeyName + "\".");
				}
			}

			return itemTypes;
		}

		/// <summary>
		/// Collects items for keyName and its descendants up to depth levels below it. Each
		/// recursive call gets the root key and a longer relative path, so every level is reopened
		/// from the root and disposed before returning.
		/// </summary>
		private IEnumerable<ItemType> SearchDown(IRegKey regKey, string keyName, string specifiedName, OperationEnumeration nameOperation, int depth, bool isNameNil, CancellationToken ct, bool includeSelfKey = false)
		{
			ct.ThrowIfCancellationRequested();

			var itemTypes = new List<ItemType>();

			var subKey = string.IsNullOrEmpty(keyName)
							 ? regKey
							 : regKey.OpenSubKey(keyName);

			try
			{
				// A missing key adds an empty-key item named by the root's full name and the
				// relative path.
				if (subKey == null)
					itemTypes.Add(CreateEmptyKeyItem(regKey.Name, keyName));
				else
				{
					if (includeSelfKey)
						itemTypes.AddRange(isNameNil
											   ? CreateKeyItems(subKey)
											   : ProcessValues(subKey, specifiedName, nameOperation, ct));

					// Depth counts the levels left: depth 1 reports the key and its direct
					// children, which are called with depth 0 and stop after reporting themselves.
					if (depth <= 0)
						return itemTypes;

					var subKeys = subKey.GetSubKeyNames();

					foreach (var childKeyName in subKeys)
					{
						// Children always pass true, so includeSelfKey only affects the starting
						// key.
						itemTypes.AddRange(SearchDown(regKey,
						                              string.IsNullOrEmpty(keyName)
							                              ? childKeyName
							                              : keyName + @"\" + childKeyName,
						                              specifiedName, nameOperation, depth - 1, isNameNil, ct, true));
					}
				}
			}
			finally
			{
				// When keyName is empty, the root itself was used and stays owned by the caller.
				if (!ReferenceEquals(subKey, regKey))
					subKey?.Dispose();
			}

			return itemTypes;
		}

		/// <summary>
		/// Walks from keyName toward the hive, one parent per step, visiting at most depth + 1
		/// keys. E.g. A\B\C with depth 1 visits A\B\C, then A\B. The loop ends after a key with no
		/// backslash, so the root itself is never visited, and an empty keyName gives an empty
		/// list.
		/// </summary>
		private IEnumerable<ItemType> SearchUp(IRegKey baseKey, string keyName, string specifiedName,
		                                       OperationEnumeration nameOperation, int depth,
		                                       bool isNameNil, CancellationToken ct)
		{
			var itemTypes = new List<ItemType>();
			for (var key = keyName; depth >= 0 && !string.IsNullOrEmpty(key) && key.Length > 0; key = key.LastIndexOf('\\') > 0 ? key.Substring(0, key.LastIndexOf('\\')) : null, depth--)
			{
				ct.ThrowIfCancellationRequested();
				using (var regKey = baseKey.OpenSubKey(key))
				{
					if (regKey == null)
					{
						// A missing ancestor adds an empty-key item, and the walk goes on to its
						// parent.
						itemTypes.Add(CreateEmptyKeyItem(baseKey.Name, key));
						continue;
					}
					itemTypes.AddRange(isNameNil
										   ? CreateKeyItems(regKey)
										   : ProcessValues(regKey, specifiedName, nameOperation, ct));
				}
			}
			return itemTypes;
		}

		/// <summary>
		/// Reads the values of one key and hands each to CreateItems. An empty name selects only
		/// the default value. Otherwise every value name is compared using the operation with case
		/// ignored, so several values can match.
		/// </summary>
		private List<ItemType> ProcessValues(IRegKey key, string name, OperationEnumeration operation,
											 CancellationToken ct)
		{
			var itemTypes = new List<ItemType>();

			var stringValueNames = !string.IsNullOrEmpty(name)
									   ? key.GetValueNames().Where(vn => StringComparer.Compare(operation, vn, name,
																			  new CompareOptions() { IgnoreCase = true }))
									   : new List<string> { name };

			foreach (var valueName in stringValueNames)
			{
				ct.ThrowIfCancellationRequested();
				var value = key.GetValue(valueName);
				// For a missing value, GetValue returns null, so it is reported with kind Unknown
				// and null values instead of calling GetValueKind.
				var valueKind = value != null ? key.GetValueKind(valueName) : RegistryValueKind.Unknown;

				// ExpandString is kept only when the key supports the no-expand option and has it
				// set; in all other cases it is reported as String.
				if (valueKind == RegistryValueKind.ExpandString && (!key.NotExpandSupported || key.NotExpandSupported && !key.NotExpand))
					valueKind = RegistryValueKind.String;

				itemTypes.AddRange(CreateItems(key, valueName, valueKind, ParseRegistryValue(value, valueKind)));
			}
			return itemTypes;
		}

        /// <summary>
        /// Local targets open the base key directly and wrap it in WinRegKey. Remote targets
        /// instantiate an IRegKey type from the remoting assembly with target, hive and view as
        /// constructor arguments. With a specific tunnel, the first type whose TunnelAttribute
        /// lists it is used; otherwise the first IRegKey type found.
        /// </summary>
        private static IRegKey GenHiveKey(ScapTarget target, TunnelType? specificTunnel, RegistryHive regHive, RegistryView regView, BehaviorsType behaviors)
        {
            return target == null
                        ? new WinRegKey(RegistryKey.OpenBaseKey(regHive, regView), behaviors != null && behaviors.NotExpand)
                        : target.RemotingAssembly != null
                                ? (IRegKey)Activator.CreateInstance(!specificTunnel.HasValue
                                                                        ? target.RemotingAssembly.GetAllTypesByInterface(typeof(IRegKey)).First()
                                                                        : target.RemotingAssembly.GetAllTypesByInterface(typeof(IRegKey)).First(type =>
                                                                                                                                                         ((TunnelAttribute)type.GetCustomAttributes(false).First(x =>
                                                                                                                                                                                    x is TunnelAttribute)).
                                                                                                                                                             TunnelTypes.Contains(specificTunnel.Value)), target,
                                                                    regHive, regView)
                                : throw new Exception("Unable to getting instance of IRegKey");
        }

        private static Tuple<string, string> ExtractHiveAndKeyFromPath(string keyPath)
		{
			if (string.IsNullOrEmpty(keyPath))
				return null;

			// Splits only at the first separator, a backslash on Windows, so the key part keeps
			// its inner backslashes.
			var keyPathParts = keyPath.Split(new[] { System.IO.Path.DirectorySeparatorChar }, 2);

			return new Tuple<string, string>(keyPathParts[0], keyPathParts.Length > 1 ? keyPathParts[1] : null);
		}

		/// <summary>
		/// Converts a raw value into the string list handed to CreateItems; a null value gives
		/// null, not an empty list.
		/// </summary>
		private static IEnumerable<string> ParseRegistryValue(object value, RegistryValueKind valueKind)
		{
			if (value == null)
				return null;

			switch (valueKind)
			{
				case RegistryValueKind.ExpandString:
				case RegistryValueKind.String:
					// Embedded NUL characters are removed from string data.
					return new List<string>{value.ToString().Replace("\0", string.Empty)};
				case RegistryValueKind.Unknown:
				case RegistryValueKind.None:
					return new List<string>{value.ToString()};
				case RegistryValueKind.Binary:
					// Binary data becomes lowercase hex with no separators, e.g. bytes 0x0A 0xFF
					// give 0aff.
					return new List<string>{BitConverter.ToString((byte[])value).Replace("-", string.Empty).ToLower()};
				case RegistryValueKind.DWord:
				case RegistryValueKind.QWord:
					return new List<string> {RegistryHelper.ConvertRegValue(value).ToString()};
				case RegistryValueKind.MultiString:
					var values = value as string[];
					// An empty multi-string, or one that is not a string array, still yields one
					// empty string, so an item is created for it.
					if (values == null || values.Length == 0)
						return new List<string> {string.Empty};
					return values.Select(v => v.Replace("\0", string.Empty)).ToList();
				default:
					throw new ArgumentOutOfRangeException(nameof(valueKind), valueKind, null);
			}
		}

		private static RegistryView ConvertWindowViewToRegistryView(BehaviorsType behaviors, WinTarget scapTarget)
		{
			var windowsView = behaviors?.WindowsView ?? WindowsViewEnumeration.Item64_bit;

			// The OS bitness check comes first, so a 32-bit system gets the 32-bit view even when
			// a 64-bit view is requested.
			if ((scapTarget != null ? scapTarget.IsRemoteOs64Bit() : OSHelper.Is64Bit) == false)
				return RegistryView.Registry32;
			if (windowsView != WindowsViewEnumeration.Item64_bit)
				return RegistryView.Registry32;
			return RegistryView.Registry64;
		}

		private RegistryKey GetRegistryKeyByHive(RegistryHive regHive)
		{
			switch (regHive)
			{
				case RegistryHive.LocalMachine:
					return Registry.LocalMachine;
				case RegistryHive.CurrentUser:
					return Registry.CurrentUser;
				case RegistryHive.CurrentConfig:
					return Registry.CurrentConfig;
				case RegistryHive.Users:
					return Registry.Users;
				case RegistryHive.ClassesRoot:
					return Registry.ClassesRoot;
				default:
					throw new Exception($"Registry prober does not support \"{regHive}\" registry hive.");
			}
		}

		/// <summary>
		/// Only the five full HKEY_ names are accepted, compared with case; anything else throws.
		/// </summary>
		private static RegistryHive ConvertStringToRegistryHive(string strHive)
		{
			switch (strHive)
			{
				case "HKEY_LOCAL_MACHINE":
					return RegistryHive.LocalMachine;
				case "HKEY_CURRENT_USER":
					return RegistryHive.CurrentUser;
				case "HKEY_CURRENT_CONFIG":
					return RegistryHive.CurrentConfig;
				case "HKEY_USERS":
					return RegistryHive.Users;
				case "HKEY_CLASSES_ROOT":
					return RegistryHive.ClassesRoot;
				default:
					throw new ArgumentNullException(strHive);
			}
		}
	}
}
