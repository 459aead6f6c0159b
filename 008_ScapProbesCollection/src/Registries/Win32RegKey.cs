/*
 * Wraps a RegistryKey as an IRegKey, passing reads straight through and computing effective access
 * rights for a SID. Subkeys it opens are wrapped the same way, and each wrapper closes its own key
 * on Dispose. Values are read with default options, and the key reports no support for the
 * no-expand option.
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
	class Win32RegKey : IRegKey, IDisposable
	{
		private readonly RegistryKey _regKey;

		public Win32RegKey(RegistryKey regKey)
		{
			_regKey = regKey;
		}

		public TunnelType? Tunnel
		{
			get { return null; }
		}

		public IRegKey OpenSubKey(string keyName)
		{
			var subRegKey = _regKey.OpenSubKey(keyName);
			return subRegKey == null
				? null
				: new Win32RegKey(subRegKey);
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
			return _regKey.GetValue(valueName);
		}

		public RegistryValueKind GetValueKind(string valueName)
		{
			return _regKey.GetValueKind(valueName);
		}

		public string Name {
			get { return _regKey.Name; }
		}

		public RegistryView View {
			// Always reports the 32-bit view, whatever view the wrapped key was opened with.
			get { return RegistryView.Registry32; }
		}

		public bool NotExpandSupported
		{
			// Without no-expand support, ProcessValues reports every ExpandString value as String.
			get { return false; }
		}

		public bool NotExpand
		{
			get { return false; }
		}

		/// <summary>
		/// Combines explicit and inherited rules for the SID. InheritOnly rules apply only to child
		/// objects, so they are skipped. Denied bits are then removed from allowed ones: e.g. allow
		/// 0x3 and deny 0x1 give (0x3 | 0x1) ^ 0x1 = 0x2.
		/// </summary>
		public ProbeRegistryRights GetAccessRights(string sid)
		{
			var accessRules = _regKey.GetAccessControl().GetAccessRules(true, true, typeof (SecurityIdentifier));

			var denyRights = RegistryRights.ReadKey ^ RegistryRights.ReadKey;
			var allowRights = RegistryRights.ReadKey ^ RegistryRights.ReadKey;

			var sidRules = accessRules.Cast<RegistryAccessRule>().Where(ar => ar.IdentityReference.Value == sid).ToList();
			foreach (var accessRule in sidRules)
			{
                if (accessRule.PropagationFlags.EnumHasFlag(PropagationFlags.InheritOnly))
					continue;

				if (accessRule.AccessControlType == AccessControlType.Deny)
					denyRights |= accessRule.RegistryRights;
				else
					allowRights |= accessRule.RegistryRights;
			}

			// Return rights
			return new ProbeRegistryRights((int) (allowRights | denyRights) ^ (int) denyRights);
		}

		public void Dispose()
		{
			_regKey?.Close();
		}
	}
}
