/*
 * Reads the machine's forced-logoff and account lockout settings and returns them as one
 * lockoutpolicy_item with four integer entities. CollectItems picks the source of the values. A
 * remote target uses the ILockoutInfo type found in its remoting assembly, while a local run calls
 * GetLockoutInfo, which reads NetUserModalsGet levels 0 and 3. Nothing is cached between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Scap.Probes.Win32;
using System.Threading;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Probes.Collection.Policy
{
	// ReSharper disable once InconsistentNaming
	// ReSharper disable once ClassNeverInstantiated.Global
	[Author(Authors.LanvaTia, CodeQuality = CodeQualityMetric.TotalControl)]
	class LockoutPolicyProber : WinProber
	{
        /// <summary>
        /// Local holder that GetLockoutInfo fills with values copied unchanged from the native
        /// structures.
        /// </summary>
        private class LockoutInfo : ILockoutInfo {
            public uint ForceLogoff { get; set; }
            public uint LockoutDuration { get; set; }
            public uint LockoutObservationWindow { get; set; }
            public uint LockoutThreshold { get; set; }
        }

		public override string Name
		{
			get { return "lockoutpolicy_object"; }
		}

		public override string ItemName
		{
			get { return "lockoutpolicy_item"; }
		}

		public override bool IsRemotingSupported
		{
			get { return true; }
		}

		public override IEnumerable<TunnelType> SupportedTunnels
		{
			get { return new List<TunnelType> { TunnelType.RemoteNetApi }; }
		}

		protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj,
													   TunnelType? specificTunnel, CancellationToken ct)
		{
			var items = new List<ItemType>();

            ILockoutInfo lockoutInfo;
		    // A null target means local collection. Otherwise the remote type is built with the
		    // target as its only constructor argument, so that type needs such a constructor.
		    if (target != null)
		    {
                var lockoutInfoType = target.RemotingAssembly.GetFirstTypeByInterface(typeof (ILockoutInfo));
                lockoutInfo = (ILockoutInfo)Activator.CreateInstance(lockoutInfoType, target);
            }
		    else
		    {
                lockoutInfo = GetLockoutInfo();
            }
            
			var item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
		    // Invariant-culture formatting keeps the uint text as plain digits whatever the host
		    // locale is, e.g. 1800 becomes "1800".
		    item.Entities.Add(new EntityItemType("force_logoff", lockoutInfo.ForceLogoff.ToString(CultureInfo.InvariantCulture), DatatypeEnumeration.Int));
		    item.Entities.Add(new EntityItemType("lockout_duration", lockoutInfo.LockoutDuration.ToString(CultureInfo.InvariantCulture), DatatypeEnumeration.Int));
		    item.Entities.Add(new EntityItemType("lockout_observation_window", lockoutInfo.LockoutObservationWindow.ToString(CultureInfo.InvariantCulture), DatatypeEnumeration.Int));
		    item.Entities.Add(new EntityItemType("lockout_threshold", lockoutInfo.LockoutThreshold.ToString(CultureInfo.InvariantCulture), DatatypeEnumeration.Int));
			items.Add(item);
			return items;
		}

	    private LockoutInfo GetLockoutInfo()
		{
			var info = new LockoutInfo();
			IntPtr infoPtr;

			// A null server name queries the local computer. PtrToStructure copies the structure
			// out before the buffer is freed, so info0 stays valid afterwards.
			var status = NativeMethods.NetUserModalsGet(null, 0, out infoPtr);
			USER_MODALS_INFO_0 info0;
			
			if (status == 0)
			{
				info0 = (USER_MODALS_INFO_0)Marshal.PtrToStructure(infoPtr, typeof(USER_MODALS_INFO_0));
				NativeMethods.NetApiBufferFree(infoPtr);
			}
			else
			{
				// A non-zero status aborts with a Win32Exception that carries the code, so no
				// partial item is built.
				throw new System.ComponentModel.Win32Exception(status);
			}

			info.ForceLogoff = info0.usrmod0_force_logoff;

			// infoPtr is reused for the level-3 call, so the level-0 buffer must already be freed
			// by this point.
			status = NativeMethods.NetUserModalsGet(null, 3, out infoPtr);
			USER_MODALS_INFO_3 info3;
			if (status == 0)
			{
				info3 = (USER_MODALS_INFO_3)Marshal.PtrToStructure(infoPtr, typeof(USER_MODALS_INFO_3));
			}
			else
			{
				throw new System.ComponentModel.Win32Exception(status);
			}

            info.LockoutDuration = info3.usrmod3_lockout_duration;
            info.LockoutObservationWindow = info3.usrmod3_lockout_observation_window;
            info.LockoutThreshold = info3.usrmod3_lockout_threshold;

			// This buffer is freed only after its lockout fields have been copied into info.
			NativeMethods.NetApiBufferFree(infoPtr);
			return info;
		}

		protected override void ClearCachedData()
		{
		}
	}
}
