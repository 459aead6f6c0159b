using System.Collections.Generic;
using static Scap.Bridge.Oval.Schema.Ns;
using Scap.Bridge.Targets;

namespace Scap.Bridge.Oval.Probe
{
    /// <summary>
    /// Base class for all probes implemented in Selvarix namespace. It automatically defines namespace and supported platforms for all children
    /// </summary>
    public abstract class SelvarixNsProber : ProberBase
    {
        /// <summary>
        /// Returns "http://oval.mitre.org/XMLSchema/oval-definitions-5#selvarix" string value
        /// </summary>
        public override string Namespace
        {
            // The value comes from SelvarixDef, so this namespace always matches the one the Selvarix
            // schema types declare.
            get { return SelvarixDef.NamespaceName; }
        }

        /// <summary>
        /// Derived probes inherit the ExceptWindows family list and need no override of their own.
        /// </summary>
        public override IEnumerable<OsFamily> SupportedFamilies
        {
            get { return ProberConsts.ExceptWindows; }
        }
    }
}
