using Scap.Bridge.Oval.Schema;
using System.Xml.Linq;

namespace Scap.Probes.Collection.Registries
{
    /// <summary>
    /// Support for Galralin-specific entities and objects.
    /// </summary>
    class RegistryProberSelvarix : RegistryProber
    {
        /// <summary>
        /// Objects are matched in Ns.SelvarixDef, while collected items are written under Ns.WinSc.
        /// </summary>
        public override string Namespace
        {
            get { return Ns.SelvarixDef.NamespaceName; }
        }

        public override XNamespace ItemNamespace
        {
            get { return Ns.WinSc; }
        }
    }
}
