/*
 * Wraps a RegistryKey as an IRegKey whose value reads can leave environment-variable references
 * unexpanded. That choice is fixed at construction as RegistryValueOptions and passed to every
 * subkey it opens, so a whole search reads values the same way. GetAccessRights computes allowed
 * minus denied rights for a SID, and Dispose closes the wrapped key.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using Scap.Bridge.Extensions;
using Scap.Bridge.Tunnels;

namespace Scap.Probes.Collection.Registries
{
	class WinRegKey : IRegKey, IDisposable
	{
		private readonly RegistryKey _regKey;
		private readonly RegistryValueOptions _regValueOptions;

		public WinRegKey(RegistryKey regKey, bool notExpand) : this(regKey, notExpand ? RegistryValueOptions.DoNotExpandEnvironmentNames : RegistryValueOptions.None)
		{
			NotExpand = notExpand;
		}

		private WinRegKey(RegistryKey regKey, RegistryValueOptions regValueOptions)
		{
			_regKey = regKey;
			_regValueOptions = regValueOptions;
			NotExpand = regValueOptions == RegistryValueOptions.DoNotExpandEnvironmentNames;
		}

		public TunnelType? Tunnel
		{
			get { return null; }
		}

		public IRegKey OpenSubKey(string keyName)
		{
			var subRegKey = _regKey.OpenSubKey(keyName);
			// Subkeys receive the same value options, which keeps NotExpand the same all the way
			// down the tree.
			return subRegKey == null ? null : new WinRegKey(subRegKey, _regValueOptions);
		}

		public string[] GetSubKeyNames()
		{
			return _regKey.GetSubKeyNames();
		}

		public string[] GetValueNames()
		{
			return _regKey.GetValueNames();
		}

		public object GetValue(string valueName)
		{
			// With DoNotExpandEnvironmentNames, the raw text, such as %SystemRoot%\system32, is
			// returned instead of its expansion.
			return _regKey.GetValue(valueName, null, _regValueOptions);
		}

		public RegistryValueKind GetValueKind(string valueName)
		{
			return _regKey.GetValueKind(valueName);
		}

		public string Name {
			get { return _regKey.Name; }
		}

		public RegistryView View
		{get { return _regKey.View; }}

		public bool NotExpandSupported {
			// Reporting support lets ProcessValues keep the ExpandString kind whenever NotExpand
			// is set.
			get { return true; }
		}

		public bool NotExpand { get; private set; }

		public ProbeRegistryRights GetAccessRights(string sid)
		{
			var accessRules = _regKey.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));

			// XOR of a value with itself gives an empty rights value that the rules are ORed into.
			var denyRights = RegistryRights.ReadKey ^ RegistryRights.ReadKey;
			var allowRights = RegistryRights.ReadKey ^ RegistryRights.ReadKey;
			var sidRules = accessRules.Cast<RegistryAccessRule>().Where(ar => ar.IdentityReference.Value == sid).ToList();
			foreach (var accessRule in sidRules)
			{
                // InheritOnly rules apply only to child objects, not to this key, so they add no
                // rights here.
                if (accessRule.PropagationFlags.EnumHasFlag(PropagationFlags.InheritOnly))
					continue;
				if (accessRule.AccessControlType == AccessControlType.Deny)
					denyRights |= accessRule.RegistryRights;
				else
					allowRights |= accessRule.RegistryRights;
			}

			// Return rights
			return new ProbeRegistryRights((int)(allowRights | denyRights) ^ (int)denyRights);
		}

		public void Dispose()
		{
			_regKey?.Close();
		}
	}
}
