// Stand-in for System.Management (WMI) on Mono: the StdRegProv registry provider, answered from
// the real registry through Microsoft.Win32.Registry.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace System.Management
{
    /// <summary>
    /// EnumKey, EnumValues, Get{String,ExpandedString,MultiString,DWORD,QWORD,Binary}Value and
    /// CheckAccess. hDefKey is a hive handle (default HKEY_LOCAL_MACHINE, 0x80000002); empty
    /// segments in sSubKeyName (leading, trailing or doubled backslashes) are dropped. ReturnValue
    /// is 0 on success, 2 for a missing key, 1 for a missing value and 0x80041005 (type mismatch)
    /// for a value of another kind. Empty name lists come back as null, as WMI gives them. The
    /// view comes from the scope's __ProviderArchitecture context (32 or 64).
    /// </summary>
    internal static class StdRegProv
    {
        internal const string ClassName = "StdRegProv";
        private const uint LocalMachine = 0x80000002;
        private const uint TypeMismatch = 0x80041005;

        /// <summary>
        /// Value methods: the registry kind each reads, and the out-parameter that carries it.
        /// </summary>
        private static readonly Dictionary<string, Tuple<RegistryValueKind, string, CimType>> ValueMethods =
            new Dictionary<string, Tuple<RegistryValueKind, string, CimType>>(StringComparer.OrdinalIgnoreCase)
            {
                { "GetStringValue", Tuple.Create(RegistryValueKind.String, "sValue", CimType.String) },
                { "GetExpandedStringValue", Tuple.Create(RegistryValueKind.ExpandString, "sValue", CimType.String) },
                { "GetMultiStringValue", Tuple.Create(RegistryValueKind.MultiString, "sValue", CimType.String) },
                { "GetDWORDValue", Tuple.Create(RegistryValueKind.DWord, "uValue", CimType.UInt32) },
                { "GetQWORDValue", Tuple.Create(RegistryValueKind.QWord, "uValue", CimType.UInt64) },
                { "GetBinaryValue", Tuple.Create(RegistryValueKind.Binary, "uValue", CimType.UInt8) }
            };

        internal static ManagementBaseObject GetMethodParameters(string method)
        {
            var args = new ManagementBaseObject("__PARAMETERS");
            Add(args, "hDefKey", LocalMachine, CimType.UInt32);
            Add(args, "sSubKeyName", null, CimType.String);
            if (ValueMethods.ContainsKey(method))
            {
                Add(args, "sValueName", null, CimType.String);
            }
            else if (string.Equals(method, "CheckAccess", StringComparison.OrdinalIgnoreCase))
            {
                Add(args, "uRequired", null, CimType.UInt32);
            }
            else if (!string.Equals(method, "EnumKey", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(method, "EnumValues", StringComparison.OrdinalIgnoreCase))
            {
                // Only EnumKey, EnumValues, CheckAccess and the six Get…Value methods exist here;
                // other methods of the WMI StdRegProv class, such as CreateKey, DeleteKey or
                // SetStringValue, throw ManagementException in this stub.
                throw new ManagementException("Not supported: StdRegProv." + method);
            }
            return args;
        }

        internal static ManagementBaseObject Invoke(ManagementScope scope, string method, ManagementBaseObject args)
        {
            scope.Connect();
            var input = args ?? GetMethodParameters(method);
            var hive = (RegistryHive)unchecked((int)Convert.ToUInt32(input.Properties.Find("hDefKey")?.Value ?? LocalMachine));
            var path = string.Join(@"\", (input.Properties.Find("sSubKeyName")?.Value as string ?? string.Empty)
                .Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries));
            var result = new ManagementBaseObject("__PARAMETERS");
            Add(result, "ReturnValue", 0u, CimType.UInt32);
            object view;
            scope.Options.Context.Values.TryGetValue("__ProviderArchitecture", out view);
            using (var baseKey = RegistryKey.OpenBaseKey(hive, Equals(view, 32) ? RegistryView.Registry32 : Equals(view, 64) ? RegistryView.Registry64 : RegistryView.Default))
            using (var key = baseKey.OpenSubKey(path))
            {
                result["ReturnValue"] = Call(method, key, baseKey, path, input, result);
            }
            return result;
        }

        private static uint Call(string method, RegistryKey key, RegistryKey baseKey, string path, ManagementBaseObject args, ManagementBaseObject result)
        {
            if (ValueMethods.TryGetValue(method, out var spec))
            {
                Add(result, spec.Item2, null, spec.Item3);
                if (key == null)
                {
                    return 2;
                }
                var name = args.Properties.Find("sValueName")?.Value as string;
                var value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                if (value == null)
                {
                    return 1;
                }
                var kind = key.GetValueKind(name);
                if (kind != spec.Item1)
                {
                    return TypeMismatch;
                }
                result[spec.Item2] = kind == RegistryValueKind.DWord ? unchecked((uint)(int)value)
                    : kind == RegistryValueKind.QWord ? unchecked((ulong)(long)value)
                    : kind == RegistryValueKind.ExpandString ? Environment.ExpandEnvironmentVariables((string)value)
                    : value;
                return 0;
            }
            switch (method.ToLowerInvariant())
            {
                case "enumkey":
                    Add(result, "sNames", null, CimType.String);
                    if (key == null)
                    {
                        return 2;
                    }
                    result["sNames"] = NullIfEmpty(key.GetSubKeyNames());
                    return 0;
                case "enumvalues":
                    Add(result, "sNames", null, CimType.String);
                    Add(result, "Types", null, CimType.SInt32);
                    if (key == null)
                    {
                        return 2;
                    }
                    var names = key.GetValueNames();
                    result["sNames"] = NullIfEmpty(names);
                    result["Types"] = NullIfEmpty(names.Select(n => (int)key.GetValueKind(n)).ToArray());
                    return 0;
                case "checkaccess":
                    // Read rights come with an open key; the others need it to open for writing.
                    Add(result, "bGranted", false, CimType.Boolean);
                    if (key == null)
                    {
                        return 2;
                    }
                    const uint readRights = 0x1 | 0x8 | 0x10 | 0x20000;
                    var required = Convert.ToUInt32(args.Properties.Find("uRequired")?.Value ?? 0u);
                    result["bGranted"] = (required & ~readRights) == 0 || CanWrite(baseKey, path);
                    return 0;
                default:
                    throw new ManagementException("Not supported: StdRegProv." + method);
            }
        }

        private static bool CanWrite(RegistryKey baseKey, string path)
        {
            try
            {
                using (var key = baseKey.OpenSubKey(path, true))
                {
                    return key != null;
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is System.Security.SecurityException)
            {
                return false;
            }
        }

        private static T[] NullIfEmpty<T>(T[] items)
        {
            return items.Length == 0 ? null : items;
        }

        private static void Add(ManagementBaseObject obj, string name, object value, CimType type)
        {
            obj.Properties.Add(new PropertyData(name, value, type));
        }
    }
}
