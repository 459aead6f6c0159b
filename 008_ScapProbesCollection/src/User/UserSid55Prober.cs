/*
 * Probe for user_sid55_object that hands all work to UserSIDHelper. Because of this Name, the
 * helper reads the "user_sid" key entity and writes "group_sid" entities. Items are named
 * user_sid_item, the same as in UserSidProber.
 */
using System.Collections.Generic;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Collection.Processes;
using Scap.Probes.Specific;

namespace Scap.Probes.Collection.User
{
    /// <summary>
    /// OVAL probe collects user (by SID) information for windows platform
    /// </summary>
    [Author(Authors.KPM, CodeQuality = CodeQualityMetric.Good)]
    class UserSid55Prober : WinProber
    {
        #region * Properties *

        public override string Name
        {
            get
            {
                // UserSIDHelper compares against this exact string; any other value makes it use
                // "user" and "group" instead.
                return "user_sid55_object";
            }
        }

        public override string ItemName
        {
            get
            {
                return "user_sid_item";
            }
        }
        #endregion *** Properties ***

        #region * Collect item *

        /// <summary>
        /// Collects user information
        /// </summary>
        /// <returns>user information</returns>
        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, System.Threading.CancellationToken ct)
        {
            // The cancellation token is not passed on, so collection can't be cancelled through
            // it.
            return UserSIDHelper.CollectItems(ItemName, ItemNamespace, target, resolvedObj, specificTunnel);
        }

        #endregion *** Collect item ***
    }
}
