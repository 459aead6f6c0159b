using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Microsoft.Win32;

namespace Check.R.Crawlers.SystemInfoLib.Registry
{
    /// <summary>
    /// A registry key read through the StdRegProv WMI class on a scope (null means the local
    /// machine), in the given view (like LocalWmiRegKey in Scap.Probes.Collection). Paths are
    /// normalised: empty segments from leading or doubled backslashes are dropped, so @"\" is the
    /// hive root. A key that does not exist has no subkeys and no values.
    /// </summary>
    public class WmiRegKey
    {
        private readonly ManagementClass _provider;
        private readonly uint _hive;
        private readonly string _path;
        private Dictionary<string, int> _valueTypes;

        public WmiRegKey(ManagementScope scope, RegistryHive hive, string keyPath, RegistryView view)
            : this(CreateProvider(scope, view), unchecked((uint)hive),
                string.Join(@"\", (keyPath ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)))
        {
        }

        private WmiRegKey(ManagementClass provider, uint hive, string path)
        {
            _provider = provider;
            _hive = hive;
            _path = path;
        }

        public string[] GetSubKeyNames()
        {
            return (string[])Call("EnumKey", null)?["sNames"] ?? new string[0];
        }

        /// <summary>
        /// Returns null when the subkey does not exist.
        /// </summary>
        public WmiRegKey OpenSubKey(string name)
        {
            var subKey = GetSubKeyNames().FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return subKey == null ? null : new WmiRegKey(_provider, _hive, _path.Length == 0 ? subKey : _path + @"\" + subKey);
        }

        public string[] GetValueNames()
        {
            return ValueTypes().Keys.ToArray();
        }

        /// <summary>
        /// Reads a value by its kind: a string, string[], uint, ulong or byte[]; null when the value
        /// is missing or of another kind.
        /// </summary>
        public object GetValue(string name)
        {
            if (!ValueTypes().TryGetValue(name ?? string.Empty, out var type))
            {
                return null;
            }
            switch ((RegistryValueKind)type)
            {
                case RegistryValueKind.String: return Call("GetStringValue", name)?["sValue"];
                case RegistryValueKind.ExpandString: return Call("GetExpandedStringValue", name)?["sValue"];
                case RegistryValueKind.MultiString: return Call("GetMultiStringValue", name)?["sValue"];
                case RegistryValueKind.DWord: return Call("GetDWORDValue", name)?["uValue"];
                case RegistryValueKind.QWord: return Call("GetQWORDValue", name)?["uValue"];
                case RegistryValueKind.Binary: return Call("GetBinaryValue", name)?["uValue"];
                default: return null;
            }
        }

        private Dictionary<string, int> ValueTypes()
        {
            if (_valueTypes == null)
            {
                var result = Call("EnumValues", null);
                var names = (string[])result?["sNames"] ?? new string[0];
                var types = (int[])result?["Types"];
                _valueTypes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                for (var i = 0; i < names.Length; i++)
                {
                    _valueTypes[names[i]] = types[i];
                }
            }
            return _valueTypes;
        }

        /// <summary>
        /// The provider's out-parameters, or null when ReturnValue is not 0.
        /// </summary>
        private ManagementBaseObject Call(string method, string valueName)
        {
            var args = _provider.GetMethodParameters(method);
            args["hDefKey"] = _hive;
            args["sSubKeyName"] = _path;
            if (valueName != null)
            {
                args["sValueName"] = valueName;
            }
            var result = _provider.InvokeMethod(method, args, null);
            return result != null && Convert.ToUInt32(result["ReturnValue"]) == 0 ? result : null;
        }

        /// <summary>
        /// The view is set on a copy of the scope's options, so the caller's scope is not changed.
        /// </summary>
        private static ManagementClass CreateProvider(ManagementScope scope, RegistryView view)
        {
            var regScope = scope == null
                ? new ManagementScope(@"root\default")
                : new ManagementScope(scope.Path.Path, (ConnectionOptions)scope.Options.Clone());
            if (view != RegistryView.Default)
            {
                regScope.Options.Context.Add("__ProviderArchitecture", view == RegistryView.Registry64 ? 64 : 32);
                regScope.Options.Context.Add("__RequiredArchitecture", true);
            }
            return new ManagementClass(regScope, new ManagementPath("StdRegProv"), null);
        }
    }
}
