/*
 * Collects per-user registry items for each account profile listed under the machine's ProfileList
 * key, pairing every matching key or value with the profile's SID, user name, account type, logon
 * state, enabled state and NTUSER.DAT file details. CollectItems first builds the profile list,
 * then searches either the profile's already loaded HKEY_USERS subtree or, in local mode only, a
 * temporary copy of its NTUSER.DAT loaded under a unique HKEY_USERS name. The searcher calls back
 * into CreateItems, CreateKeyItems and CreateEmptyKeyItem, which take their profile entities from
 * _currentProfile, so that field must be set before each search. Temporary copies are filed under
 * the session ID and removed by CloseSession.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;

using Microsoft.Win32;


using NLog;

using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;

using Scap.Probes.Collection.Files;
using Scap.Probes.Collection.User;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.Registries
{
	[Author(Authors.DalnoRel, CodeQuality = CodeQualityMetric.Contribute)]
	internal class NtUserProber : WinProber
	{
		#region Fields

		/// <summary>
		/// Appended to each profile directory to form FilePath, and looked up in that directory to
		/// read the hive's last write time.
		/// </summary>
		private const string NTUSER_FILENAME = "NTUSER.DAT";
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Returns every path unchanged, so profile directories are enumerated exactly as read from
		/// the registry.
		/// </summary>
		private readonly IFileSystemRedirector _fileSystemRedirector = new NoneFileSystemRedirector();
		/// <summary>
		/// Shared by all CollectItems calls; its Target is overwritten at the start of each call.
		/// </summary>
		private readonly RegistrySearcher _searcher;

		/// <summary>
		/// Profile whose hive is currently being searched; the searcher callbacks, GenDneItem and
		/// GenErrorItem all read their profile entities from here.
		/// </summary>
		private ProfileInfo _currentProfile;

		#endregion
		#region NTUSERv2


		/// <summary>
		/// Hooks the item factories into the searcher, so items it produces carry the profile
		/// entities of _currentProfile.
		/// </summary>
		public NtUserProber()
		{
			_searcher = new RegistrySearcher
			{
				CreateEmptyKeyItem = CreateEmptyKeyItem,
				CreateItems = CreateItems,
				CreateKeyItems = CreateKeyItems,
			};
		}

		public override string Name
		{
			get { return "ntuser_object"; }
		}

		public override string ItemName
		{
			get { return "ntuser_item"; }
		}

		public override bool IsRemotingSupported
		{
			get { return true; }
		}

		/// <summary>
		/// Produces at least one item for every profile it visits: the search results, one
		/// does_not_exist item when the search finds nothing, or one error item when anything
		/// throws. Remote logged-off profiles are the exception and get no item. One failing
		/// profile does not stop the others.
		/// </summary>
		protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
		{
			// Null in local mode, and also null when the target is not a WinTarget, because of the
			// as cast.
			_searcher.Target = scapTarget as WinTarget;

			var keyEntity = resolvedObj.Entities.Element("key");
			var nameEntity = resolvedObj.Entities.Element("name");

			if (keyEntity == null || nameEntity == null)
			{
				throw new Exception("Object should have \"key\" and \"name\" entities!");
			}

			var profileListKey = GetRegKey(scapTarget, specificTunnel, RegistryHive.LocalMachine, RegistryView.Default, false)
				.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList");

			if (profileListKey == null)
			{
				throw new Exception("Unable to get ProfileList key.");
			}

			// The default profile is considered only for local collection, and only when the
			// object's behaviors request it.
			var includeDefault = scapTarget == null && resolvedObj.Behaviors != null && resolvedObj.Behaviors.IncludeDefault;

			Dictionary<string, ProfileInfo> profileInfos = GetProfileInfos(scapTarget, profileListKey, includeDefault);

			// HKEY_USERS holds one subkey per loaded hive, named by its SID, so a profile whose
			// SID is listed here is treated as logged on and read in place.
			var loggedInSIDs = GetRegKey(scapTarget, specificTunnel, RegistryHive.Users, RegistryView.Default, false).GetSubKeyNames();

			var resultItems = new List<ItemType>();

			foreach (var profile in profileInfos)
			{
				try
				{
					_currentProfile = profile.Value;

					var itemBlock = new List<ItemType>();

					// Exact, case-sensitive string match; the "default" entry never matches
					// HKEY_USERS\.DEFAULT, so it always takes the copy-and-load path.
					if (loggedInSIDs.Contains(profile.Key))
					{
						_currentProfile.LoggedOn = true;

						// Current profile already loaded.
						itemBlock.AddRange(_searcher.Search(resolvedObj, ct, @"HKEY_USERS\" + profile.Key, specificTunnel));
					}
					else
					{
						// A logged off profile can be collected in local mode only.
						if (scapTarget != null)
						{
							// A remote logged-off profile yields no item at all, not even a
							// does_not_exist item.
							continue;
						}

						_currentProfile.LoggedOn = false;

						// Copied under the session ID so that CloseSession can delete every copy
						// made in this session.
						var tempFileNTUserPath = TempFileStorage.Instance.CopyTo(profile.Value.FilePath, profile.Key, SessionId.ToString());
						// The SID plus the Base64 form of a new GUID's 16 bytes (24 characters)
						// gives a fresh mount name on every load, so loading the same profile
						// twice never reuses a name.
						var mountName = profile.Key + "-" + Convert.ToBase64String(Guid.NewGuid().ToByteArray());

						// The search runs while the handle returned by RegKeyLoader.Load is held,
						// and that handle is disposed as soon as the search returns or throws.
						using (RegKeyLoader.Load(scapTarget, tempFileNTUserPath, RegistryHive.Users, mountName))
						{
							itemBlock.AddRange(_searcher.Search(resolvedObj, ct, @"HKEY_USERS\" + mountName, specificTunnel));
						}
					}

					// For example, when the profile's hive lacks the requested key, Search returns
					// nothing and a single does_not_exist item carrying this profile's entities is
					// added instead.
					resultItems.AddRange(itemBlock.Any() ? itemBlock : new List<ItemType> { GenDneItem(_currentProfile, resolvedObj) });
				}
				catch (Exception ex)
				{
					// Falls back to the SID in the log text and the error message when the user
					// name lookup failed.
					var profileName = (profile.Value.UserName.NoError ? profile.Value.UserName.Value : profile.Key) + " profile";
					Logger.Error(ex, "Unable to collect registry data '" + resolvedObj.Id + "' for " + profileName + ".");
					resultItems.Add(GenErrorItem(_currentProfile, profileName + ": " + ex.Message));
				}
			}

			return resultItems;
		}

		/// <summary>
		/// Deletes all NTUSER.DAT copies made under this session's ID.
		/// </summary>
		public override void CloseSession()
		{
			TempFileStorage.Instance.ClearStorageBySession(SessionId.ToString());
		}

		/// <summary>
		/// Locally opens the base key directly. Remotely it instantiates, from the target's
		/// remoting assembly, the first IRegKey type, or the first type whose TunnelAttribute lists
		/// the requested tunnel, passing (target, hive, view). notExpand is used only locally.
		/// First throws when no type matches, and also when a candidate type lacks a
		/// TunnelAttribute.
		/// </summary>
		private static IRegKey GetRegKey(ScapTarget target, TunnelType? specificTunnel, RegistryHive regHive, RegistryView regView, bool notExpand)
		{
			if (target == null)
			{
				return new WinRegKey(RegistryKey.OpenBaseKey(regHive, regView), notExpand);
			}
			else
			{
				if (target.RemotingAssembly == null)
				{
					throw new Exception("Unable to getting instance of IRegKey");
				}

				return (IRegKey)Activator.CreateInstance(
					(specificTunnel == null
						? target.RemotingAssembly.GetAllTypesByInterface(typeof(IRegKey)).First()
						: target.RemotingAssembly.GetAllTypesByInterface(typeof(IRegKey))
								.First(type => ((TunnelAttribute)type.GetCustomAttributes(false).First(x => x is TunnelAttribute))
									.TunnelTypes
									.Contains(specificTunnel.Value))),
						target,
						regHive,
						regView);
			}
		}

		/// <summary>
		/// Returns profiles keyed by SID string, plus "default" when requested. Any profile whose
		/// information cannot be read is logged and left out, so a bad subkey never aborts the
		/// whole list.
		/// </summary>
		private Dictionary<string, ProfileInfo> GetProfileInfos(ScapTarget target, IRegKey profileListKey, bool includeDefault)
		{
			var profileInfos = new Dictionary<string, ProfileInfo>();

			if (includeDefault)
			{
				try
				{
					// The ProfileList "Default" value names the default profile directory; any
					// failure from here on is logged and the default profile is simply omitted.
					var defaultProfilesPath = (string)profileListKey.GetValue("Default");

					IFileInfo ntUser = GetFileInfo(target, defaultProfilesPath, NTUSER_FILENAME);

					profileInfos.Add(
						"default",
						new ProfileInfo
						{
							Sid = "DEFAULT",
							FilePath = Path.Combine(defaultProfilesPath, NTUSER_FILENAME),
							DateModified = ntUser.LastWriteTime,
							UserName = new ExecData<string>("DEFAULT"),
							IsLocal = new ExecData<bool>(true),
							IsEnabled = new ExecData<bool>(true),
						});
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Unable to get default profile info.");
				}
			}

			foreach (var keyName in profileListKey.GetSubKeyNames())
			{
				try
				{
					// Throws for subkey names that are not SID strings; the catch below logs the
					// error and moves on to the next subkey.
					var sid = new SecurityIdentifier(keyName);

					if (!sid.IsAccountSid())
						continue;

					// Local lookups use LocalSidInfo, remote ones the first ISidInfo type in the
					// target's remoting assembly.
					ISidInfo siProvider = GetSidInfoProvider(target);

					// SIDs the provider does not recognize are skipped with a warning instead of
					// producing a profile.
					if (!siProvider.IsSidExists(sid.Value))
					{
						Logger.Warn("Unknown '" + sid.Value + "' sid is detected for " + (target == null ? "local" : target.Address) + " target.");
						continue;
					}

					var profileImagePath = (string)profileListKey.OpenSubKey(sid.Value).GetValue("ProfileImagePath");

					// The hive file must exist in ProfileImagePath; otherwise First throws inside
					// GetFileInfo and this profile is dropped.
					IFileInfo ntUser = GetFileInfo(target, profileImagePath, NTUSER_FILENAME);

					profileInfos.Add(
						sid.Value,
						new ProfileInfo
						{
							Sid = sid.Value,
							FilePath = Path.Combine(profileImagePath, NTUSER_FILENAME),
							DateModified = ntUser.LastWriteTime,
							UserName = ExecData<string>.Handle(() => siProvider.GetFormattedNameFromSID(sid.Value)),
							IsLocal = ExecData<bool>.Handle(() => siProvider.IsSidLocal(sid.Value)),
							IsEnabled = ExecData<bool>.Handle(() => siProvider.IsSidEnabled(sid.Value)),
						});

				}
				catch (Exception ex)
				{
					Logger.Error(ex, "Unable to get profile info for '" + keyName + "'");
				}
			}

			return profileInfos;
		}

		/// <summary>
		/// Finds one file in a directory, locally or on a WinTarget, and throws
		/// InvalidOperationException when the target is of another kind or when no such file is
		/// enumerated. The Windows directory and OS bitness are gathered for both modes, but only
		/// the local LocalDirectoryInfo receives them.
		/// </summary>
		private IFileInfo GetFileInfo(ScapTarget target, string dirpath, string filename)
		{
			var winTarget = target as WinTarget;

			if (target != null && winTarget == null)
			{
				throw new System.InvalidOperationException("NtUserProber supports only WinTarget.");
			}

			var windowsDirectory = target == null
				? Environment.GetFolderPath(Environment.SpecialFolder.Windows)
				: WmiAssistant.GetWindowsDirectory(winTarget);

			var is64BitOs = target == null
				? Environment.Is64BitOperatingSystem
				: WmiAssistant.IsRemoteOs64Bit(winTarget);

			var directoryInfo = (target != null)
				? (IDirectoryInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(IDirectoryInfo)),
					target, dirpath, FileSystemView.Default, _fileSystemRedirector, false)
				: new LocalDirectoryInfo(dirpath, FileSystemView.Default, _fileSystemRedirector, windowsDirectory, is64BitOs);

			return directoryInfo.EnumerateFiles(filename).First();
		}

		private static ISidInfo GetSidInfoProvider(ScapTarget target)
		{
			return target != null
				? (ISidInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(ISidInfo)), target)
				: new LocalSidInfo();
		}

		#endregion

		#region Create Items

		/// <summary>
		/// A key-only match: the name entity is written with xsi:nil because no value is read.
		/// </summary>
		private List<ItemType> CreateKeyItems(IRegKey key)
		{
			var item = new ItemType
			{
				Name = ItemName,
				Namespace = ItemNamespace,
			};

			// Passed as a lambda so that an exception from GetKeyName becomes a key entity with
			// error status instead of failing the item.
			item.Entities.Add(RegistryHelper.GenKeyEntity(() => _searcher.GetKeyName(key.Name)));

			// do not getting value
			item.Entities.Add(new EntityItemType("name") { XsiNil = true });

			List<MessageType> messages;

			item.Entities.Add(GenProfileEntities(_currentProfile, out messages));

			item.Messages = messages;

			return new List<ItemType> { item };
		}

		/// <summary>
		/// Builds one item per matched value, containing key, name, profile entities,
		/// last_write_time, type and zero or more value entities.
		/// </summary>
		private List<ItemType> CreateItems(IRegKey key, string valueName, RegistryValueKind valueKind, IEnumerable<string> values)
		{
			var item = new ItemType
			{
				Name = ItemName,
				Namespace = ItemNamespace,
			};

			item.Entities.Add(RegistryHelper.GenKeyEntity(() => _searcher.GetKeyName(key.Name)));

			item.Entities.Add(new EntityItemType("name", valueName));

			List<MessageType> messages;
			item.Entities.Add(GenProfileEntities(_currentProfile, out messages));
			item.Messages = messages;

			// The key's write time is never read, so it is always reported as not collected.
			item.Entities.Add(new EntityItemType
			{
				Name = "last_write_time",
				DataType = DatatypeEnumeration.int64,
				Status = StatusEnumeration.not_collected
			});

			var ovalType = RegistryHelper.ValueKindToRegistryType(valueKind);

			// Kinds with no mapping produce a null type name and are reported as a type entity
			// with does_not_exist status; for example, RegistryValueKind.None gives this result.
			item.Entities.Add(string.IsNullOrEmpty(ovalType)
					? new EntityItemType { Name = "type", Status = StatusEnumeration.does_not_exist }
					: new EntityItemType { Name = "type", Value = ovalType });

			// Null values mean the value data was not obtained, which is reported as a single
			// value entity with does_not_exist status.
			if (values == null)
			{
				item.Entities.Add(new EntityItemType { Name = "value", Status = StatusEnumeration.does_not_exist });
			}
			else
			{
				// A value holding several strings becomes several entities all named "value" (two
				// strings, two entities), so duplicate names must be enabled before they are
				// added.
				item.Entities.AllowDuplicateName = true;

				// Every value entity shares the one datatype derived from the kind; DWord and
				// QWord, for example, both give int64.
				var ovalDatatype = RegistryHelper.RegistryTypeToOvalType(valueKind);

				item.Entities.Add(
					values.Select(v =>
					{
						var entityItemType = new EntityItemType { Name = "value", Value = v };

						entityItemType.DataType = ovalDatatype;

						return entityItemType;
					}));
			}

			return new List<ItemType> { item };
		}

		/// <summary>
		/// Reports a missing key: the item and its key entity both have does_not_exist status, and
		/// the key entity still carries the searched path.
		/// </summary>
		private ItemType CreateEmptyKeyItem(string hive, string key)
		{
			var item = new ItemType
			{
				Name = ItemName,
				Namespace = ItemNamespace,
				Status = StatusEnumeration.does_not_exist
			};

			item.Entities.Add(new EntityItemType("key", key, StatusEnumeration.does_not_exist));

			List<MessageType> messages;
			item.Entities.Add(GenProfileEntities(_currentProfile, out messages));
			item.Messages = messages;

			return item;
		}

		/// <summary>
		/// Always returns the same eight entities in a fixed order. Each lookup that failed becomes
		/// an entity with error status plus a warning message returned through messages, which the
		/// caller attaches to the item.
		/// </summary>
		private static IEnumerable<EntityItemType> GenProfileEntities(ProfileInfo profile, out List<MessageType> messages)
		{
			messages = new List<MessageType>();

			var sidEntity = new EntityItemType("sid", profile.Sid);

			var userNameEntity = profile.UserName.NoError
				? new EntityItemType("username", profile.UserName.Value)
				: new EntityItemType("username", StatusEnumeration.error);

			if (!profile.UserName.NoError)
			{
				messages.Add(new MessageType
				{
					Level = MessageLevelEnumeration.warning,
					Value = "'username' entity: " + profile.UserName.ErrorMessage
				});
			}

			// A successful lookup writes "local" for true and "domain" for false.
			var accountTypeEntity = profile.IsLocal.NoError
				? new EntityItemType("account_type", profile.IsLocal.Value ? "local" : "domain")
				: new EntityItemType("account_type", StatusEnumeration.error);

			if (!profile.IsLocal.NoError)
			{
				messages.Add(new MessageType
				{
					Level = MessageLevelEnumeration.warning,
					Value = "'account_type' entity: " + profile.IsLocal.ErrorMessage
				});
			}

			var loggedOnEntity = new EntityItemType("logged_on", profile.LoggedOn.ToOvalString(), DatatypeEnumeration.boolean);

			EntityItemType enabledEntity;

			// Three cases: for a local account with a known enabled state, the value is written;
			// for a domain account, or when locality could not be determined, the entity is
			// not_collected with an info message; for a local account whose enabled lookup failed,
			// the entity is an error with a warning.
			if (profile.IsLocal.NoError && profile.IsLocal.Value && profile.IsEnabled.NoError)
			{
				enabledEntity = new EntityItemType("enabled", profile.IsEnabled.Value.ToOvalString(), DatatypeEnumeration.boolean);
			}
			else if (!profile.IsLocal.NoError || !profile.IsLocal.Value)
			{
				enabledEntity = new EntityItemType("enabled", StatusEnumeration.not_collected, DatatypeEnumeration.boolean);

				messages.Add(new MessageType
				{
					Level = MessageLevelEnumeration.info,
					Value = "'enabled' entity: domain account is not supported."
				});
			}
			else
			{
				enabledEntity = new EntityItemType("enabled", StatusEnumeration.error, DatatypeEnumeration.boolean);

				messages.Add(new MessageType
				{
					Level = MessageLevelEnumeration.warning,
					Value = "'enabled' entity: " + profile.IsEnabled.ErrorMessage
				});
			}

			// Written as a Windows file time, a 100-nanosecond tick count, formatted with the
			// invariant culture.
			var dateModifiedEntity = new EntityItemType("date_modified", profile.DateModified.ToFileTimeUtc().ToString(CultureInfo.InvariantCulture),
				DatatypeEnumeration.int64);

			// Whole days rounded up; for example, 2.1 days ago becomes 3, and a modification
			// exactly now becomes 0.
			var sinceDateModifiedEntity = new EntityItemType("days_since_modified", Math.Ceiling((DateTime.Now - profile.DateModified).TotalDays).ToString(CultureInfo.InvariantCulture), DatatypeEnumeration.int64);

			var filepathEntity = new EntityItemType("filepath", profile.FilePath);

			var entities = new List<EntityItemType>
			{
				sidEntity,
				userNameEntity,
				accountTypeEntity,
				loggedOnEntity,
				enabledEntity,
				dateModifiedEntity,
				sinceDateModifiedEntity,
				filepathEntity
			};

			return entities;
		}

		#endregion

		#region Generate

		/// <summary>
		/// Used when a profile's search returned nothing: the item and its key and name entities
		/// all have does_not_exist status.
		/// </summary>
		private ItemType GenDneItem(ProfileInfo profileInfo, ResolvedObject resolvedObject)
		{
			var item = new ItemType
			{
				Name = ItemName,
				Namespace = ItemNamespace,
				Status = StatusEnumeration.does_not_exist
			};

			item.Entities.Add(new EntityItemType("key", StatusEnumeration.does_not_exist));
			item.Entities.Add(new EntityItemType("name", StatusEnumeration.does_not_exist));

			List<MessageType> messages;
			item.Entities.Add(GenProfileEntities(_currentProfile, out messages));
			item.Messages = messages;

			return item;
		}

		/// <summary>
		/// Carries only profile entities, with no key or name. The profile warnings come first and
		/// the collection error is appended as the last message.
		/// </summary>
		private ItemType GenErrorItem(ProfileInfo profileInfo, string message)
		{
			var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Status = StatusEnumeration.error };

			List<MessageType> messages;

			item.Entities.Add(GenProfileEntities(_currentProfile, out messages));

			item.Messages = new List<MessageType>(messages)
			{
				new MessageType
				{
					Level = MessageLevelEnumeration.error,
					Value = message
				}
			};

			return item;
		}

		#endregion

		#region Classes

		/// <summary>
		/// Filled in by GetProfileInfos; LoggedOn is set later by CollectItems, just before that
		/// profile's search.
		/// </summary>
		private class ProfileInfo
		{
			public string Sid { get; set; }
			public string FilePath { get; set; }
			public bool LoggedOn { get; set; }
			public DateTime DateModified { get; set; }

			public ExecData<string> UserName { get; set; }

			public ExecData<bool> IsLocal { get; set; }

			public ExecData<bool> IsEnabled { get; set; }
		}

		/// <summary>
		/// Holds the outcome of a lookup: either a value with NoError true, or the exception
		/// message with NoError false and Value left at its default.
		/// </summary>
		private class ExecData<T>
		{
			public T Value { get; private set; }
			public bool NoError { get; private set; }
			public string ErrorMessage { get; private set; }

			public ExecData(T value)
			{
				Value = value;
				NoError = true;
				ErrorMessage = null;
			}

			private ExecData()
			{
			}

			/// <summary>
			/// Runs the executor at once and converts any exception into a failed result after
			/// logging a warning, so callers never see the exception.
			/// </summary>
			public static ExecData<T> Handle(Func<T> executor)
			{
				try
				{
					return new ExecData<T>
					{
						NoError = true,
						ErrorMessage = null,
						Value = executor()
					};
				}
				catch (Exception ex)
				{
					Logger.Warn(ex, string.Format("Unable to handle ExecData for {0}.", typeof(T)));

					return new ExecData<T>
					{
						NoError = false,
						ErrorMessage = ex.Message,
						Value = default(T)
					};
				}
			}
		}

		/// <summary>
		/// Both directions return the path as given, so directory enumeration uses the profile
		/// paths without view redirection.
		/// </summary>
		private class NoneFileSystemRedirector : IFileSystemRedirector
		{
			public string DirectPath(string path, FileSystemView originalView, string windowsDirectory, bool is64BitProcess)
			{
				return path;
			}

			public string RedirectPath(string path, FileSystemView specifiedView, string windowsDirectory, bool is64BitProcess)
			{
				return path;
			}
		}

		#endregion
	}
}
