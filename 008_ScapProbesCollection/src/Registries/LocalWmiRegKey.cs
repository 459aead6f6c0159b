/*
 * Reads one registry key of the local machine through the IRegKey interface by calling the WMI
 * StdRegProv class in root\default, not by opening the registry directly. The public constructor
 * connects to WMI for the 32-bit, 64-bit or default view and becomes the root key named after the
 * hive. OpenSubKey checks that a child exists by enumerating its parent, then returns a new
 * instance that reuses the same ManagementClass. Each query sends the hive id and the key path
 * with the hive name stripped off, and reads results only when ReturnValue is 0. Subkey lists and
 * value kinds are cached per instance, so a key object shows the registry as it was on first read,
 * and Dispose releases the WMI class only on the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Text;

using Microsoft.Win32;

namespace Scap.Probes.Collection.Registries
{
    /// <summary>
    /// Implements IDisposable because the root holds a WMI connection and each instance holds a
    /// WindowsIdentity.
    /// </summary>
    internal class LocalWmiRegKey : IRegKey, IDisposable
    {
        /// <summary>
        /// StdRegProv class bound to a connected scope, passed by reference from a root to every
        /// key opened below it.
        /// </summary>
        readonly ManagementClass _regWmiClass;
        readonly RegistryHive _hive;
        /// <summary>
        /// Maps a full parent key name to its subkey names, ignoring case. It is created on first
        /// use and never invalidated, so keys added later are not seen by this instance.
        /// </summary>
        Dictionary<string, string[]> _globalSubKeysCache;
        /// <summary>
        /// Maps value name to kind for this key only, ignoring case. It is filled by whichever of
        /// EnumValues or GetValueType runs first with caching on. Once it is non-null it is never
        /// refilled, even if that first WMI call failed and left it empty.
        /// </summary>
        Dictionary<string, RegistryValueKind> _valuesCache;
        /// <summary>
        /// Taken at construction, once per instance. GetAccessRights compares the requested user
        /// against its name and SID.
        /// </summary>
        readonly WindowsIdentity _currWinIdent = WindowsIdentity.GetCurrent();
        /// <summary>
        /// True only for a root built by the public constructor; the child constructor leaves it
        /// false.
        /// </summary>
        readonly bool _ownsWmiClass;

        /// <summary>
        /// Name is the bare hive name, such as HKEY_LOCAL_MACHINE, so GetKeyName(Name) is empty and
        /// queries target the hive root. The WMI connection is made here, so connection failures
        /// surface from the constructor.
        /// </summary>
        public LocalWmiRegKey(RegistryHive hive, RegistryView regView)
        {
            _regWmiClass = this.GetManagementClass(regView);
            _ownsWmiClass = true;

            this.Name = GetHiveName(hive);
            this.View = regView;
            _hive = hive;
        }

        /// <summary>
        /// Used only by OpenSubKey. keyName is the full normalized path including the hive name.
        /// The view is taken from the parent, so a subkey stays with the same provider
        /// architecture. Both caches start empty for each child.
        /// </summary>
        LocalWmiRegKey(LocalWmiRegKey parentLocalWmiRegKey, ManagementClass regMngmtClass, RegistryHive hive, string keyName)
        {
            this.View = parentLocalWmiRegKey.View;

            _regWmiClass = regMngmtClass;

            this.Name = keyName;
            _hive = hive;
        }

        public string Name
        {
            get;
            private set;
        }

        public RegistryView View
        {
            get;
            private set;
        }

        /// <summary>
        /// Both NotExpand flags are fixed at false for this implementation.
        /// </summary>
        public bool NotExpandSupported
        {
            get
            {
                return false;
            }
        }

        public bool NotExpand
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null, not an exception, when the child is missing. Example: with Name
        /// HKEY_LOCAL_MACHINE and keyName SOFTWARE\Microsoft, the joined path splits into parent
        /// HKEY_LOCAL_MACHINE\SOFTWARE and child Microsoft. SOFTWARE is then enumerated and
        /// Microsoft is matched ignoring case.
        /// </summary>
        public IRegKey OpenSubKey(string keyName)
        {
            if (keyName == null)
            {
                throw new ArgumentNullException("keyName");
            }

            // Normalizing first collapses doubled separators and drops a trailing one, so the
            // parent/child split below works on a clean path.
            var subKeyName = NormalizeKeyName(this.Name + @"\" + keyName);

            // Existence is decided from the parent's subkey list, cached by this instance, and not
            // by opening the key.
            if(!this.EnumKeyWithCache(_hive, GetParentKey(subKeyName)).Any(x=>string.Equals(x, GetChildKey(subKeyName), StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }

            return new LocalWmiRegKey(this, _regWmiClass, _hive, subKeyName);
        }

        /// <summary>
        /// Name is the cache key; the hive prefix is stripped before the WMI call.
        /// </summary>
        public string[] GetSubKeyNames()
        {
            return this.EnumKeyWithCache(_hive, this.Name);
        }

        /// <summary>
        /// Goes through the values cache, so the names come from the first enumeration of this key.
        /// A failed WMI call gives an empty array.
        /// </summary>
        public string[] GetValueNames()
        {
            return this.EnumValues(_hive, GetKeyName(Name), true);
        }

        /// <summary>
        /// A null or empty name reads the key's default value as a string, without looking up its
        /// kind. Otherwise the kind picks which Get...Value method of StdRegProv is invoked. For
        /// example, a DWord value calls GetDWORDValue and its uValue is returned as uint.
        /// </summary>
        public object GetValue(string valueName)
        {
            var kind = RegistryValueKind.String;
            if (!string.IsNullOrEmpty(valueName))
            {
                kind = GetValueType(_hive, GetKeyName(Name), valueName, true);

                // Unknown means the name was not among the key's enumerated values.
                if (kind == RegistryValueKind.Unknown)
                {
                    return null;
                }
            }

            // Kinds outside the six handled by GetMethodNameByType, such as None, throw
            // ArgumentException here.
            var methodName = GetMethodNameByType(kind, false);

            var inParams = _regWmiClass.GetMethodParameters(methodName);
            inParams["hDefKey"] = GetHiveIdByHiveName(_hive);
            inParams["sSubKeyName"] = GetKeyName(Name);
            inParams["sValueName"] = valueName;

            var outParams = _regWmiClass.InvokeMethod(methodName, inParams, null);
            // Any non-zero ReturnValue gives null, as does a null result object.
            if (outParams != null && (uint) outParams["ReturnValue"] == 0)
            {
                if (kind == RegistryValueKind.DWord)
                {
                    return (uint) outParams["uValue"];
                }
                if (kind == RegistryValueKind.QWord)
                {
                    return (ulong) outParams["uValue"];
                }
                if (kind == RegistryValueKind.MultiString)
                {
                    return outParams["sValue"];
                }
                // Binary data is returned straight from uValue.
                if (kind == RegistryValueKind.Binary)
                {
                    return outParams["uValue"];
                }
                
                // String and ExpandString both read sValue.
                return outParams["sValue"] as string;
            }

            return null;
        }

        /// <summary>
        /// A null or empty name reports String, and a name missing from the key reports Unknown.
        /// </summary>
        public RegistryValueKind GetValueKind(string valueName)
        {
            return this.GetValueType(_hive, GetKeyName(Name), valueName, true);
        }

        /// <summary>
        /// Answers only for the account running this process. If userOrSid matches neither the
        /// current identity's name nor its SID string (ignoring case), every property stays null.
        /// Otherwise each right is tested with its own CheckAccess call on the same parameter
        /// object, with uRequired overwritten each time. A failed call leaves only that right null.
        /// </summary>
        public ProbeRegistryRights GetAccessRights(string userOrSid)
        {
            var rights = new ProbeRegistryRights();

            if (_currWinIdent == null || (!string.Equals(userOrSid, _currWinIdent.Name, StringComparison.OrdinalIgnoreCase) &&
                (_currWinIdent.User == null || !string.Equals(userOrSid, _currWinIdent.User.Value, StringComparison.OrdinalIgnoreCase))))
            {
                return rights;
            }

            var inParams = _regWmiClass.GetMethodParameters("CheckAccess");
            inParams["hDefKey"] = GetHiveIdByHiveName(_hive);
            inParams["sSubKeyName"] = GetKeyName(Name);
            // Each mask is tested alone, and its result goes into the property assigned right
            // after it. These are the same bits the ProbeRegistryRights(int) constructor reads for
            // those properties.
            inParams["uRequired"] = 262144;
            rights.StandardWriteDac = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 1;
            rights.KeyQueryValue = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 2;
            rights.KeySetValue = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 4;
            rights.KeyCreateSubKey = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 8;
            rights.KeyEnumerateSubKeys = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 16;
            rights.KeyNotify = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 32;
            rights.KeyCreateLink = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 65536;
            rights.StandardDelete = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 131072;
            rights.StandardReadControl = CheckRegistryRight(_regWmiClass, inParams);
            inParams["uRequired"] = 524288;
            rights.StandardWriteOwner = CheckRegistryRight(_regWmiClass, inParams);

            // Synchronize, AccessSystemSecurity, the generic rights and the Wow64 flags are not
            // queried here and stay null.
            return rights;
        }

        /// <summary>
        /// The cache key is the full name including the hive, while the WMI call gets only the path
        /// below the hive; an empty parentKeyName enumerates the hive root. Failed enumerations are
        /// cached as empty arrays too, so a missing key is not queried again.
        /// </summary>
        string[] EnumKeyWithCache(RegistryHive hive, string parentKeyName)
        {
            if (_globalSubKeysCache == null)
            {
                _globalSubKeysCache = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            }

            if (_globalSubKeysCache.ContainsKey(parentKeyName))
            {
                return _globalSubKeysCache[parentKeyName];
            }

            var subKeys = this.EnumKey(hive, GetKeyName(parentKeyName));
            _globalSubKeysCache.Add(parentKeyName, subKeys);

            return subKeys;
        }

        /// <summary>
        /// Returns an empty array when the call fails or when sNames is not a string array.
        /// </summary>
        string[] EnumKey(RegistryHive regHive, string regKey)
        {
            var inParams = _regWmiClass.GetMethodParameters("EnumKey");
            inParams["hDefKey"] = GetHiveIdByHiveName(regHive);
            inParams["sSubKeyName"] = regKey;

            ManagementBaseObject outParams = _regWmiClass.InvokeMethod("EnumKey", inParams, null);
            if (outParams != null && (uint)outParams["ReturnValue"] == 0 && (outParams["sNames"] is string[]))
            {
                return (string[])(outParams["sNames"]);
            }

            return new string[0];
        }

        /// <summary>
        /// With caching off, returns the raw name array from WMI, or an empty array on any failure.
        /// With caching on, the first call fills _valuesCache with name-to-kind pairs, and later
        /// calls return its keys without calling WMI.
        /// </summary>
        string[] EnumValues(RegistryHive regHive, string regKey, bool caching = false)
        {
            if(_valuesCache == null || !caching)
            {
                if(caching)
                {
                    _valuesCache = new Dictionary<string, RegistryValueKind>(StringComparer.OrdinalIgnoreCase);
                }

                var inParams = _regWmiClass.GetMethodParameters("EnumValues");
                inParams["hDefKey"] = GetHiveIdByHiveName(regHive);
                inParams["sSubKeyName"] = regKey;

                ManagementBaseObject outParams = _regWmiClass.InvokeMethod("EnumValues", inParams, null);
                if (outParams != null && (uint)outParams["ReturnValue"] == 0)
                {
                    var vNames = (string[])outParams["sNames"];
                    // Types is parallel to sNames. Casting each code to RegistryValueKind works
                    // because the registry type codes share their numbers, for example 4 for a
                    // DWORD.
                    var types = (int[])outParams["Types"];

                    if (vNames != null)
                    {
                        if(!caching)
                        {
                            return vNames;
                        }

                        for(int i=0; i<vNames.Length; i++)
                        {
                            _valuesCache.Add(vNames[i], (RegistryValueKind)types[i]);
                        }
                    }
                }
            }
            
            // Without caching, reaching this line means the query failed.
            return !caching? new string[0]: _valuesCache.Keys.ToArray();
        }

        /// <summary>
        /// Connects at once, so errors appear at construction. The returned class is bound to a
        /// scope whose context carries the architecture choice.
        /// </summary>
        ManagementClass GetManagementClass(RegistryView regView)
        {
            const string classPath = @"\\localhost\ROOT\DEFAULT";

            var regMgmtScope = new ManagementScope(classPath);

            SetProviderType(regMgmtScope, regView);

            regMgmtScope.Connect();

            return new ManagementClass(regMgmtScope, new ManagementPath("StdRegProv"), new ObjectGetOptions());
        }

        /// <summary>
        /// Clears any earlier context. For Registry32 or Registry64 it then adds
        /// __ProviderArchitecture with __RequiredArchitecture, so WMI uses the provider of that
        /// bitness. Default adds nothing.
        /// </summary>
        static void SetProviderType(ManagementScope scope, RegistryView regView)
        {
            scope.Options.Context.RemoveAll();

            if (regView == RegistryView.Registry32)
            {
                scope.Options.Context.Add("__ProviderArchitecture", 32);
                scope.Options.Context.Add("__RequiredArchitecture", true);
            }

            if (regView == RegistryView.Registry64)
            {
                scope.Options.Context.Add("__ProviderArchitecture", 64);
                scope.Options.Context.Add("__RequiredArchitecture", true);
            }
        }

        /// <summary>
        /// Maps the hive to the hDefKey value that StdRegProv expects. PerformanceData has a name
        /// in GetHiveName but no id here, so a WMI call on that hive throws ArgumentException.
        /// </summary>
        static uint GetHiveIdByHiveName(RegistryHive regHive)
        {
            switch (regHive)
            {
                case RegistryHive.ClassesRoot: return (uint)BaseKey.HKeyClassesRoot;
                case RegistryHive.CurrentUser: return (uint)BaseKey.HKeyCurrentUser;
                case RegistryHive.LocalMachine: return (uint)BaseKey.HKeyLocalMachine;
                case RegistryHive.Users: return (uint)BaseKey.HKeyUsers;
                case RegistryHive.CurrentConfig: return (uint)BaseKey.HKeyCurrentConfig;
                case RegistryHive.DynData: return (uint)BaseKey.HKeyDynData;
                default:
                    throw new ArgumentException(string.Format("Unable to match type \"{0}\".", regHive));
            }
        }

        /// <summary>
        /// Gives a root key its Name; GetKeyName later treats everything before the first backslash
        /// as this hive name.
        /// </summary>
        static string GetHiveName(RegistryHive regHive)
        {
            switch (regHive)
            {
                case RegistryHive.ClassesRoot: return "HKEY_CLASSES_ROOT";
                case RegistryHive.CurrentUser: return "HKEY_CURRENT_USER";
                case RegistryHive.LocalMachine: return "HKEY_LOCAL_MACHINE";
                case RegistryHive.Users: return "HKEY_USERS";
                case RegistryHive.PerformanceData: return "HKEY_PERFORMANCE_DATA";
                case RegistryHive.CurrentConfig: return "HKEY_CURRENT_CONFIG";
                case RegistryHive.DynData: return "HKEY_DYN_DATA";
                default:
                    throw new ArgumentException(string.Format("Unable to get hive name \"{0}\".", regHive));
            }
        }

        /// <summary>
        /// Strips the hive. HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft gives SOFTWARE\Microsoft, and a
        /// bare HKEY_LOCAL_MACHINE gives an empty string, meaning the hive root.
        /// </summary>
        static string GetKeyName(string fullName)
        {
            int slashPos = fullName.IndexOf('\\');
            if (slashPos == -1)
            {
                return string.Empty;
            }
            return fullName.Substring(slashPos + 1);
        }

        /// <summary>
        /// Splits at the last backslash, so HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft gives
        /// HKEY_LOCAL_MACHINE\SOFTWARE. With no backslash the parent is empty.
        /// </summary>
        static string GetParentKey(string keyName)
        {
            int slashPos = keyName.LastIndexOf("\\", StringComparison.Ordinal);
            if(slashPos == -1)
            {
                return string.Empty;
            }
            return keyName.Substring(0, slashPos);
        }

        /// <summary>
        /// For HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft this gives Microsoft; with no backslash the
        /// whole name is the child.
        /// </summary>
        static string GetChildKey(string keyName)
        {
            int slashPos = keyName.LastIndexOf("\\", StringComparison.Ordinal);
            if (slashPos == -1)
            {
                return keyName;
            }
            return keyName.Substring(slashPos + 1);
        }

        /// <summary>
        /// Joins Get or Set to a kind-specific suffix, so DWord with isSet false gives
        /// GetDWORDValue. Every caller here passes false.
        /// </summary>
        static string GetMethodNameByType(RegistryValueKind kind, bool isSet)
        {
            string getOrSet = isSet? "Set": "Get";

            string methodName;

            switch(kind)
            {
                case RegistryValueKind.Binary:
                    methodName = "BinaryValue";
                    break;
                case RegistryValueKind.DWord:
                    methodName = "DWORDValue";
                    break;
                case RegistryValueKind.QWord:
                    methodName = "QWORDValue";
                    break;
                case RegistryValueKind.ExpandString:
                    methodName = "ExpandedStringValue";
                    break;
                case RegistryValueKind.MultiString:
                    methodName = "MultiStringValue";
                    break;
                case RegistryValueKind.String:
                    methodName = "StringValue";
                    break;
                default:
                    throw new ArgumentException(string.Format("Unable to match get method for \"{0}\".", kind));
            }

            return getOrSet + methodName;
        }

        /// <summary>
        /// Example: with two backslashes between HKEY_LOCAL_MACHINE and SOFTWARE and one at the
        /// end, the first of the pair and the final one are skipped, giving
        /// HKEY_LOCAL_MACHINE\SOFTWARE. A longer run of backslashes collapses to one in the same
        /// way.
        /// </summary>
        static string NormalizeKeyName(string keyName)
        {
            var sb = new StringBuilder();

            var isFirst = true;
            for(int i=0; i<keyName.Length; i++)
            {
                // A character is kept unless it is a backslash with another backslash right after
                // it, or a backslash in the last position. The first character is kept in either
                // case.
                if((isFirst || !((i != keyName.Length - 1 && keyName[i] == '\\' && keyName[i + 1] == '\\') || (i == keyName.Length - 1 && keyName[i] == '\\'))))
                {
                    // isFirst clears once the first character has been kept.
                    if (isFirst)
                    {
                        isFirst = false;
                    }

                    sb.Append(keyName[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Runs the same EnumValues query as EnumValues but returns a kind. With caching on, the
        /// first call fills _valuesCache for the whole key, and lookups then ignore case. With
        /// caching off, names are compared exactly and the first match wins. A null or empty name
        /// is reported as String, which matches how GetValue reads the default value.
        /// </summary>
        RegistryValueKind GetValueType(RegistryHive regHive, string regKey, string valueName, bool caching = false)
        {
            if (string.IsNullOrEmpty(valueName))
            {
                return RegistryValueKind.String;
            }

            if(_valuesCache == null || !caching)
            {
                if(caching)
                {
                    _valuesCache = new Dictionary<string, RegistryValueKind>(StringComparer.OrdinalIgnoreCase);
                }

                var inParams = _regWmiClass.GetMethodParameters("EnumValues");
                inParams["hDefKey"] = GetHiveIdByHiveName(regHive);
                inParams["sSubKeyName"] = regKey;

                ManagementBaseObject outParams = _regWmiClass.InvokeMethod("EnumValues", inParams, null);
                if (outParams != null && (uint)outParams["ReturnValue"] == 0)
                {
                    var vNames = (string[])outParams["sNames"];
                    var types = (int[])outParams["Types"];

                    if (vNames != null)
                    {
                        for (int i = 0; i < vNames.Length; i++)
                        {
                            if(caching)
                            {
                                _valuesCache.Add(vNames[i], (RegistryValueKind)types[i]);
                            }
                            else
                            {
                                if(vNames[i] == valueName)
                                {
                                    return (RegistryValueKind)types[i];
                                }
                            }
                        }
                    }
                }
            }

            // Unknown means the key has no such name or the enumeration failed.
            return (caching && _valuesCache.ContainsKey(valueName))? _valuesCache[valueName] : RegistryValueKind.Unknown;
        }

        /// <summary>
        /// Null when CheckAccess itself fails, otherwise the bGranted flag, so callers can tell an
        /// unknown result from a denied one.
        /// </summary>
        bool? CheckRegistryRight(ManagementClass mgmtClass, ManagementBaseObject inParams)
        {
            var outParams = mgmtClass.InvokeMethod("CheckAccess", inParams, null);

            if (outParams == null || (uint)outParams["ReturnValue"] != 0)
            {
                return null;
            }

            return (bool)outParams["bGranted"];
        }

        public void Dispose()
        {
            // Child keys share the root's management class, so only the root disposes it.
            if (_ownsWmiClass)
                _regWmiClass.Dispose();
            // Each instance, root or child, took its own identity at construction and disposes it
            // here.
            _currWinIdent?.Dispose();
        }
    }
}
