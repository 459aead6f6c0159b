using System.Collections.Generic;

namespace Scap.Bridge.Oval.Probe {
	/// <summary>
	/// Base class for OVAL probes of the Linux name space on all non-Windows families
	/// </summary>
	public abstract class LinuxNsProber : ProberBase {
		/// <summary>
		/// Name space for the definition and objects
		/// </summary>
		public override string Namespace {
			// All derived probes share the Linux definition namespace.
			get { return Schema.Ns.LinuxDef.NamespaceName; }
		}

        /// <summary>
        /// Offered only for families listed in ProberConsts.ExceptWindows, so Windows targets never
        /// get these probes.
        /// </summary>
        public override IEnumerable<Targets.OsFamily> SupportedFamilies { get { return ProberConsts.ExceptWindows; } }

		protected LinuxNsProber() { }
	}
}
