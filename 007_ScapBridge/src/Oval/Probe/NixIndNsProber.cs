using System.Collections.Generic;
using static Scap.Bridge.Oval.Schema.Ns;
using Scap.Bridge.Targets;

namespace Scap.Bridge.Oval.Probe
{
    /// <summary>
    /// Base class for all probes implemented in Ind namespace. It automatically defines namespace and supported platforms for all children
    /// </summary>
    public abstract class NixIndNsProber : ProberBase
    {
        /// <summary>
        /// Returns "http://oval.mitre.org/XMLSchema/oval-definitions-5#independent" string value
        /// </summary>
        public override string Namespace
        {
            // The independent namespace is shared, and this base class covers only its non-Windows
            // probes.
            get { return IndDef.NamespaceName; }
        }

        /// <summary>
        /// Windows families are excluded here, so Windows probes in this namespace need another
        /// base class.
        /// </summary>
        public override IEnumerable<OsFamily> SupportedFamilies
        {
            get { return ProberConsts.ExceptWindows; }
        }
    }
}
