/*
 * Stands in for a registry key that reads through an API, but it can be constructed only with a
 * null target and every member then throws NotSupportedException. The one exception is NotExpand,
 * whose getter returns its backing value. Any call through the IRegKey interface on an instance
 * therefore fails, and so does Dispose, including the implicit call at the end of a using block.
 */
using System;

using Microsoft.Win32;

using Scap.Bridge;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Targets;

namespace Scap.Probes.Collection.Registries
{
	internal class ApiRegKey : IRegKey
	{
		/// <summary>
		/// The hive and view are accepted but not stored; a non-null target makes construction
		/// itself throw.
		/// </summary>
		public ApiRegKey(ScapTarget scapTarget, RegistryHive hive, RegistryView regView)
		{
			if (scapTarget != null)
			{
				throw new Exception("ApiRegKey does not support remote mode.");
			}
		}

		public string Name
		{
			get { throw new NotSupportedException(); }
		}

		public RegistryView View
		{
			get { throw new NotSupportedException(); }
		}

		public bool NotExpand { get; private set; }

		public IRegKey OpenSubKey(string keyName)
		{
			throw new NotSupportedException();
		}

		public string[] GetSubKeyNames()
		{
			throw new NotSupportedException();
		}

		public string[] GetValueNames()
		{
			throw new NotSupportedException();
		}

		public object GetValue(string valueName)
		{
			throw new NotSupportedException();
		}

		public RegistryValueKind GetValueKind(string valueName)
		{
			throw new NotSupportedException();
		}

		public ProbeRegistryRights GetAccessRights(string sid)
		{
			throw new NotSupportedException();
		}

		public bool NotExpandSupported
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		#region Dispose

		public void Dispose()
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
