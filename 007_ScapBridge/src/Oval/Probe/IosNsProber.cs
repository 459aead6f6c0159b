using System.Collections.Generic;
using static Scap.Bridge.Oval.Schema.Ns;
using Scap.Bridge.Targets;

namespace Scap.Bridge.Oval.Probe
{
    /// <summary>
    /// Base class for all probes implemented in Ios namespace. It automatically defines namespace and supported platforms for all children
    /// </summary>
    public abstract class IosNsProber : ProberBase
    {
        /// <summary>
        /// Returns "http://oval.mitre.org/XMLSchema/oval-definitions-5#ios" string value
        /// </summary>
        public override string Namespace
        {
            // The value comes from IosDef, so probe and schema namespaces cannot drift apart.
            get { return IosDef.NamespaceName; }
        }

        /// <summary>
        /// Only Cisco targets are listed, so probes deriving from this class are offered for no
        /// other family.
        /// </summary>
        public override IEnumerable<OsFamily> SupportedFamilies
        {
            get
            {
                // A new array is built on every read, so callers cannot alter the list other
                // callers see.
                return new[]
                {
                    OsFamily.Cisco
                };
            }
        }
    }
}
