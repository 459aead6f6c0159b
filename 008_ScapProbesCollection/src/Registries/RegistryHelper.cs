/*
 * Static helpers that translate registry value kinds into OVAL type names and datatypes, convert
 * registry numbers to unsigned 64-bit values, build "key" entities, and map registry views to item
 * view names.
 */
using System;
using Microsoft.Win32;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Probes.Collection.Registries
{
	internal class RegistryHelper
	{
		private const string KeyEntityName = "key";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Only Binary, DWord and QWord get non-string types; every other kind falls through to
		/// string.
		/// </summary>
		public static DatatypeEnumeration RegistryTypeToOvalType(RegistryValueKind regType)
		{
			switch (regType)
			{
				case RegistryValueKind.Binary:
					return DatatypeEnumeration.binary;
				case RegistryValueKind.DWord:
				case RegistryValueKind.QWord:
					return DatatypeEnumeration.int64;
				case RegistryValueKind.None:
				case RegistryValueKind.String:
				case RegistryValueKind.MultiString:
				case RegistryValueKind.ExpandString:
				default:
					return DatatypeEnumeration.@string;
			}
		}

		/// <summary>
		/// Returns null for any kind not listed, such as None, which callers report as a missing
		/// type; Unknown is the kind that maps to reg_none.
		/// </summary>
		public static string ValueKindToRegistryType(RegistryValueKind kind)
		{
			switch (kind)
			{
				case RegistryValueKind.Binary:
					return "reg_binary";
				case RegistryValueKind.DWord:
					return "reg_dword";
				case RegistryValueKind.ExpandString:
					return "reg_expand_sz";
				case RegistryValueKind.MultiString:
					return "reg_multi_sz";
				case RegistryValueKind.Unknown:
					return "reg_none";
				case RegistryValueKind.QWord:
					return "reg_qword";
				case RegistryValueKind.String:
					return "reg_sz";
			}

			return null;
		}

		/// <summary>
		/// Converts by bit pattern rather than by sign: int -1 becomes 4294967295 through the uint
		/// cast, and long -1 becomes 18446744073709551615. Any other type throws, and a null value
		/// fails at value.GetType().
		/// </summary>
		public static ulong ConvertRegValue(object value)
		{
			if (value is uint || value is ulong)
			{
				return Convert.ToUInt64(value);
			}

			if (value is int)
			{
				return (uint)Convert.ToInt32(value);
			}

			if (value is long)
			{
				return (ulong)Convert.ToInt64(value);
			}

			throw new Exception(string.Format("Unknown registry value type \"{0}\".", value.GetType()));
		}

		/// <summary>
		/// Computes the key name inside the try, so a failure yields a key entity with error status
		/// instead of propagating.
		/// </summary>
		public static EntityItemType GenKeyEntity(Func<string> keyValueFunc)
		{
			try
			{
				return GenKeyEntity(keyValueFunc());
			}
			catch (Exception ex)
			{
				Logger.Warn(ex, "Unable to get registry key entity value.");
				return new EntityItemType(KeyEntityName, StatusEnumeration.error);
			}
		}

		/// <summary>
		/// A null or empty name gives a not_collected key entity rather than one with an empty
		/// value.
		/// </summary>
		public static EntityItemType GenKeyEntity(string keyValue)
		{
			return string.IsNullOrEmpty(keyValue)
					? new EntityItemType(KeyEntityName, StatusEnumeration.not_collected)
					: new EntityItemType(KeyEntityName, keyValue);
		}

		/// <summary>
		/// The view must already be resolved to 32 or 64 bits; Default throws, and so does any
		/// value that is not a defined view.
		/// </summary>
		public static string GetItemWindowView(RegistryView view)
		{
			switch (view)
			{
				case RegistryView.Default:
					throw new Exception("RegistryView must be determined (not default) before putting in a item entity");
				case RegistryView.Registry64:
					return WindowsViewEnumeration.Microsoft_64_bit.GetNameOrDescription();
				case RegistryView.Registry32:
					return WindowsViewEnumeration.Microsoft_32_bit.GetNameOrDescription();
				default:
					throw new ArgumentOutOfRangeException("view", view, null);
			}
		}
	}
}
