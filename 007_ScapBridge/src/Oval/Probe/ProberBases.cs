using System;
using System.Collections.Generic;
using System.Linq;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;

namespace Scap.Bridge.Oval.Probe
{
    public static class ProberConsts
    {
        /// <summary>
        /// Every family but Windows.
        /// </summary>
        public static readonly IEnumerable<OsFamily> ExceptWindows =
            Enum.GetValues(typeof(OsFamily)).Cast<OsFamily>().Where(f => f != OsFamily.Windows).ToArray();

        internal static readonly IEnumerable<OsFamily> Windows = new[] { OsFamily.Windows };

        internal static readonly IEnumerable<OsFamily> All = Enum.GetValues(typeof(OsFamily)).Cast<OsFamily>().ToArray();
    }

    /// <summary>
    /// Base of the probes of the Windows definitions namespace.
    /// </summary>
    public abstract class WinProber : ProberBase
    {
        public override string Namespace
        {
            get { return Ns.WinDef.NamespaceName; }
        }

        public override IEnumerable<OsFamily> SupportedFamilies
        {
            get { return ProberConsts.Windows; }
        }
    }

    /// <summary>
    /// Base of the probes of the independent namespace that work on every family.
    /// </summary>
    public abstract class IndProber : ProberBase
    {
        public override string Namespace
        {
            get { return Ns.IndDef.NamespaceName; }
        }

        public override IEnumerable<OsFamily> SupportedFamilies
        {
            get { return ProberConsts.All; }
        }
    }

    /// <summary>
    /// Base of the Windows implementations of independent-namespace probes.
    /// </summary>
    public abstract class WinIndProber : ProberBase
    {
        public override string Namespace
        {
            get { return Ns.IndDef.NamespaceName; }
        }

        public override IEnumerable<OsFamily> SupportedFamilies
        {
            get { return ProberConsts.Windows; }
        }
    }
}
