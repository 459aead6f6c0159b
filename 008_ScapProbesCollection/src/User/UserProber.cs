/*
 * Collects OVAL user items: for each matching account name, its enabled flag, group memberships
 * and last logon. CollectItems picks the IUserInfo source, either local or created from the
 * target's remoting assembly, and stores it in _userInfo. It then selects names, and CreateElement
 * builds one item per name from that same source. CreateElement therefore depends on CollectItems
 * having set the field first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;

namespace Scap.Probes.Collection.User
{
    /// <summary>
    /// OVAL probe collects user information for windows platform
    /// </summary>
    [Author(Authors.KPM, CodeQuality = CodeQualityMetric.Good)]
    class UserProber : WinProber
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reassigned on every CollectItems call and read by CreateElement.
        /// </summary>
        private IUserInfo _userInfo;

        #region * Properties *

        /// <summary>
        /// Gets a probe name
        /// </summary>
        public override string Name { get { return "user_object"; } }

        /// <summary>
        /// Gets a item name
        /// </summary>
        public override string ItemName {get { return "user_item"; }}

        /// <summary>
        /// Gets a value indicating whether remoting is supported
        /// </summary>
        public override bool IsRemotingSupported { get { return true; } }

        /// <summary>
        /// Supported tunnel types of the user probe
        /// </summary>
        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new List<TunnelType> { TunnelType.WinRm }; }
        }

        #endregion *** Properties ***

        #region * Collect user item *

        /// <summary>
        /// Collects user information
        /// </summary>
        /// <returns>user information</returns>
        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, System.Threading.CancellationToken ct)
        {
            // Instantiates the first type in the target's remoting assembly that implements
            // IUserInfo, passing the target to its constructor.
            _userInfo = target == null ? new LocalUserInfo() : (IUserInfo)Activator.CreateInstance(target.RemotingAssembly.GetFirstTypeByInterface(typeof(IUserInfo)), target);

            var items = new List<ItemType>();

            var userEntity = resolvedObj.Entities.Element("user");
            var userNames = new List<string>();
            // For any operation other than Equals, every user name is compared without regard to
            // case.
            if (userEntity.Operation != OperationEnumeration.Equals)
            {
                userNames = _userInfo.FindAllUsers().Where(userName =>
                       ComparerProvider.Instance[DatatypeEnumeration.String].Compare(
                        userEntity.Operation, userName, userEntity.Value,
                        new CompareOptions { IgnoreCase = true })
                ).ToList();
            }
            else if (!_userInfo.IsNameExists(userEntity.Value))
            {
                // With Equals and an unknown user, one DoesNotExist item is returned at once.
                var item = new ItemType { Name = ItemName, Namespace = ItemNamespace, Entities = { AllowDuplicateName = true }, Status = StatusEnumeration.DoesNotExist };
                item.Entities.Add(new EntityItemType("user", StatusEnumeration.DoesNotExist));
                items.Add(item);
                return items;
            }
            else
            {
                userNames.Add(userEntity.Value);
            }

            // Yields one item per name. If a non-Equals operation matched no one, the list stays
            // empty and no DoesNotExist item is added.
            items.AddRange(userNames.Select(CreateElement));
            return items;
        }
        
        /// <summary>
        /// Create a user item
        /// </summary>
        /// <returns>user item</returns>
        private ItemType CreateElement(string userName)
        {
            try
            {
                // Duplicate entity names are allowed because a user gets one "group" entity per
                // membership.
                var userElement = new ItemType { Name = ItemName, Namespace = ItemNamespace, Entities = { AllowDuplicateName = true } };
                userElement.Entities.Add(new EntityItemType("user", userName));
                userElement.Entities.Add(new EntityItemType("enabled", _userInfo.IsUserEnabled(userName).ToOvalString(), DatatypeEnumeration.Boolean));
                _userInfo.GetAllUserGroups(userName).Select(gs => new EntityItemType("group", gs)).ToList().ForEach(userElement.Entities.Add);

                // A user with no groups still gets a single group entity, marked DoesNotExist.
                if (!userElement.Entities.Elements("group").Any())
                {
                    userElement.Entities.Add(new EntityItemType("group", StatusEnumeration.DoesNotExist));
                }

                var lastLogonDate = _userInfo.GetUserLastLogin(userName);

                // last_logon is written only when a value is known; otherwise it is marked
                // NotCollected.
                userElement.Entities.Add(lastLogonDate.HasValue ? new EntityItemType("last_logon", lastLogonDate.ToString(), DatatypeEnumeration.Int) : new EntityItemType("last_logon", StatusEnumeration.NotCollected, DatatypeEnumeration.Int));

                return userElement;
            }
            catch (Exception ex)
            {
                var errorMessage = "Can't obtain information for user: \"" + userName + "\".";
                // Any failure replaces this user's whole item with an Error item and logs a
                // warning; other users are unaffected.
                var item = Assistant.GenSpecificItem(ItemName, ItemNamespace, StatusEnumeration.Error, MessageLevelEnumeration.Error, errorMessage);
                item.Entities.Add(new EntityItemType("user", StatusEnumeration.Error));
                Logger.Warn(ex, errorMessage);
                return item;
            }
        }

        #endregion *** Collect user item ***
    }
}
