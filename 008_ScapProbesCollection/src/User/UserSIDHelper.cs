/*
 * Shared collection for the user_sid and user_sid55 objects. resolvedObj.Name decides the key
 * entity ("user_sid" or "user") and the group entity name ("group_sid" or "group"). All lookups go
 * through WindowsCommon; scapTarget and specificTunnel are not read. SIDs are selected first, then
 * each one gets an item with its enabled flag, group SIDs and last logon. A failure for one SID
 * becomes an error item for that SID, and a failure outside the loop appends a general error item.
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
using Scap.Probes.Collection.Processes;
using Scap.Probes.Specific;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.User
{
    /// <summary>
    /// OVAL probe collects user information for windows platform
    /// </summary>
    internal class UserSIDHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Collects user information
        /// </summary>
        /// <returns>user information</returns>
        #region * Collect item *

        public static List<ItemType> CollectItems(string itemName, System.Xml.Linq.XNamespace itemNs, ScapTarget scapTarget, ResolvedObject resolvedObj, TunnelType? specificTunnel)
        {
            var items = new List<ItemType>();
            try
            {
                // user_sid55_object keys on "user_sid"; any other object name keys on "user".
                var dataEntity = resolvedObj.Name == "user_sid55_object" ? resolvedObj.Entities.Element("user_sid") : resolvedObj.Entities.Element("user");

                if (dataEntity == null)
                {
                    var errorMsg = "Key entity \"" + (resolvedObj.Name == "user_sid55_object" ? "user_sid" : "user") + "\" is missing in resolved object \"" + resolvedObj.Name + "\".";
                    Logger.Error(errorMsg);
                    // A missing key entity returns the error result directly, with no further
                    // lookups.
                    return Assistant.GenSpecificResult(itemName, itemNs, StatusEnumeration.Error, MessageLevelEnumeration.Error, errorMsg);
                }

                var sids = new List<string>();
                if (dataEntity.Operation != OperationEnumeration.Equals)
                {
                    // Every user name is converted to a SID, then compared to the entity value
                    // without regard to case.
                    sids = WindowsCommon.FindAllUsers().Select(WindowsCommon.GetSidByName).Where(sid =>
                       ComparerProvider.Instance[DatatypeEnumeration.String].Compare(
                        dataEntity.Operation, sid, dataEntity.Value,
                        new CompareOptions {IgnoreCase = true})
                    ).ToList();
                }
                else
                {
                    if (!WindowsCommon.IsSidExists(dataEntity.Value))
                    {
                        // With Equals and an unknown SID, a single DoesNotExist item with no
                        // entities is returned at once.
                        items.Add(new ItemType { Name = itemName, Namespace = itemNs, Status = StatusEnumeration.DoesNotExist });
                        return items;
                    }
                    sids.Add(dataEntity.Value);
                }

                foreach (string sid in sids)
                {
                    try
                    {
                        String userName = WindowsCommon.GetNameBySid(sid);

                        var item = new ItemType { Name = itemName, Namespace = itemNs, Entities = { AllowDuplicateName = true } };
                        // The entity name mirrors the key entity, so the item uses the same field
                        // the object was keyed on.
                        item.Entities.Add(new EntityItemType { Name = dataEntity.Name, Value = sid });
                        item.Entities.Add(new EntityItemType { Name = "enabled", DataType = DatatypeEnumeration.Boolean, Value = WindowsCommon.IsUserEnabled(userName).ToOvalString() });
                        // Group names are converted to SIDs. A user with no groups gets no group
                        // entity, unlike UserProber's DoesNotExist placeholder.
                        WindowsCommon.GetAllUserGroups(WindowsCommon.GetNameBySid(sid)).Select(WindowsCommon.GetSidByName).Select( 
                            (gs) => { return new EntityItemType { Name = resolvedObj.Name == "user_sid55_object" ? "group_sid" : "group", Value = gs }; }).ToList().ForEach(item.Entities.Add);
                        // last_logon is always written from the lookup's string form, with no
                        // NotCollected fallback.
                        item.Entities.Add(new EntityItemType("last_logon", WindowsCommon.GetUserLastLogin(userName).ToString(), DatatypeEnumeration.Int));
                        items.Add(item);
                    }
                    catch (Exception ex)
                    {
                        // Only this SID becomes an error item; the loop moves on to the next SID.
                        var errorMessage = "Can't obtain information for user sid: \"" + sid + "\".";
                        Logger.Error(ex, errorMessage);
                        items.Add(new ItemType
                        {
                            Name = itemName,
                            Namespace = itemNs,
                            Status = StatusEnumeration.Error,
                            Messages = new List<MessageType> { new MessageType {Level = MessageLevelEnumeration.Error, Value = errorMessage} }
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                // Items added before the failure are kept, and this error item is appended after
                // them.
                var errorMsg = "General execution error of the " + resolvedObj.Name + ".";
                Logger.Error(ex, errorMsg);
                items.Add(new ItemType
                {
                    Name = itemName,
                    Namespace = itemNs,
                    Status = StatusEnumeration.Error,
                    Messages = new List<MessageType> { new MessageType {Level = MessageLevelEnumeration.Error, Value = errorMsg} }
                });
            }
            return items;
        }

        #endregion *** Collect item ***
    }
}
