/*
 * Probe for user_sid_object that hands all work to UserSIDHelper. Since this Name is not
 * user_sid55_object, the helper reads the "user" key entity and writes "group" entities, with
 * items named user_sid_item.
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
    class UserSidProber : WinProber
    {
        #region * Properties *

        public override string Name
        {
            get
            {
                return "user_sid_object";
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
