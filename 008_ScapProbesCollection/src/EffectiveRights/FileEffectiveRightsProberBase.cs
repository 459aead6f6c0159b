/*
 * Collects fileeffectiverights items for Windows files and directories, pairing each found path
 * with trustee SIDs and the effective access mask each one holds there. CollectItems stores the
 * object's behaviors, a local or remote rights source and the trustee entity in fields, then hands
 * the object to a FileSearcher. The searcher's file and directory callbacks both lead into
 * CreateItems. CreateItems asks the subclass for starting SIDs, expands groups according to the
 * behaviors, and turns each mask into boolean right entities. Subclasses supply the trustee entity
 * name, how a SID is reported and which SIDs to start from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Collection.Files;


namespace Scap.Probes.Collection.EffectiveRights
{
    internal abstract class FileEffectiveRightsProberBase : WinProber
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Rights source used by the callbacks. It is replaced on every CollectItems call, so it
        /// must be set before the searcher runs.
        /// </summary>
        protected IFileEffectiveRightsInfo FerInfo;
        protected EntityType TrusteeEntity;

        private readonly FileSearcher _searcher;
        /// <summary>
        /// Behaviors of the object being collected. When null, CreateItems includes groups but
        /// doesn't resolve their members.
        /// </summary>
        private BehaviorsType _behaviors;

        #endregion

        #region Constructors

        protected FileEffectiveRightsProberBase()
        {
            // The searcher calls back into this class for each file and directory it finds, so the
            // item layout is decided here while path matching stays in FileSearcher.
            _searcher = new FileSearcher
            {
                CreateFileItems = CreateFileItems,
                CreateDirItem = CreateDirItem
            };
        }

        #endregion

        #region CommonProber

        public override string ItemName
        {
            get { return "fileeffectiverights_item"; }
        }

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            get { return new List<TunnelType> { TunnelType.Common }; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        #endregion

        #region WinAbstractProber

        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            var winTarget = scapTarget as WinTarget;
            _behaviors = resolvedObj.Behaviors;

            _searcher.Target = winTarget;
            _searcher.ItemName = ItemName;

            // A remote target gets an instance of the first type in its remoting assembly that
            // implements IFileEffectiveRightsInfo, constructed with the target. Without a
            // WinTarget the local Win32 implementation is used.
            FerInfo = winTarget != null
                          ? (IFileEffectiveRightsInfo)Activator.CreateInstance(winTarget.RemotingAssembly.GetFirstTypeByInterface(typeof(IFileEffectiveRightsInfo)), winTarget)
                          : new LocalFileEffectiveRightsInfo();

            TrusteeEntity = resolvedObj.Entities.Element(TrusteeEntityName);

            // Checked before searching, so a missing trustee entity yields a single error result
            // instead of one failure per file.
            if (TrusteeEntity == null)
            {
                var msg = "Required element \"" + TrusteeEntityName + "\" is missing.";
                Logger.Error(msg);
                return Assistant.GenSpecificResult(ItemName, this.ItemNamespace, StatusEnumeration.error, MessageLevelEnumeration.error, msg);
            }

            // Runs last because the callbacks read FerInfo, TrusteeEntity and _behaviors, which
            // are set above.
            return _searcher.Search(resolvedObj, ct);
        }

        #endregion

        #region Helper Methods

        protected override void ClearCachedData()
        {
            // Only flags the searcher; nothing is cleared here.
            _searcher.IsWaitingForCleanCache = true;
        }

        /// <summary>
        /// Each right is true only when every bit of its constant is set in the mask. For example,
        /// a mask of 0x120089 gives generic_read true. A mask of 0x1 alone gives file_read_data
        /// true but generic_read false, because the other bits of 0x120089 are missing. The
        /// windows_view entity is added last, as a plain name rather than a boolean.
        /// </summary>
        private static IEnumerable<EntityItemType> GetFileEffectiveRightEntities(uint mask, WindowsViewEnumeration windowsView)
        {
            return new List<EntityItemType>
                       {
                           new EntityItemType("standard_delete", ((mask & 0x10000) == 0x10000).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("standard_read_control", ((mask & 0x20000) == 0x20000).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("standard_write_dac", ((mask & 0x40000) == 0x40000).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("standard_write_owner", ((mask & 0x80000) == 0x80000).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("standard_synchronize", ((mask & 0x100000) == 0x100000).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("access_system_security", ((mask & 0x1000000) == 0x1000000).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("generic_read", ((mask & 0x120089) == 0x120089).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("generic_write", ((mask & 0x120116) == 0x120116).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("generic_execute", ((mask & 0x1200A0) == 0x1200A0).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("generic_all", ((mask & 0x1F01FF) == 0x1F01FF).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_read_data", ((mask & 0x1) == 0x1).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_write_data", ((mask & 0x2) == 0x2).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_append_data", ((mask & 0x4) == 0x4).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_read_ea", ((mask & 0x8) == 0x8).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_write_ea", ((mask & 0x10) == 0x10).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_execute", ((mask & 0x20) == 0x20).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_delete_child", ((mask & 0x40) == 0x40).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_read_attributes", ((mask & 0x80) == 0x80).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("file_write_attributes", ((mask & 0x100) == 0x100).ToOvalString(), DatatypeEnumeration.boolean),
                           new EntityItemType("windows_view", windowsView.GetNameOrDescription())
                       };
        }

        /// <summary>
        /// Name of the trustee entity; it is read from the object and also written into each item.
        /// </summary>
        protected abstract string TrusteeEntityName { get; }
        /// <summary>
        /// Turns a SID into the value stored in the item's trustee entity. Error items use it too.
        /// </summary>
        protected abstract string GetTrusteeValue(string sid);
        /// <summary>
        /// Starting SIDs for a path, taken before any group expansion.
        /// </summary>
        protected abstract List<string> GetTargetSids(string path);
        #endregion

        #region Callback Functions

        /// <summary>
        /// Callback function for create dir element.
        /// </summary>
        private List<ItemType> CreateDirItem(string dirName, WindowsViewEnumeration windowsView)
        {
            // Directories pass a null file, so CreateItems uses dirName for both filepath and path
            // and reports filename as nil.
            return CreateItems(null, dirName, windowsView);
        }

        /// <summary>
        /// Callback function for create file element.
        /// </summary>
        private List<ItemType> CreateFileItems(IFileInfo file, WindowsViewEnumeration windowsView)
        {
            return CreateItems(file, null, windowsView);
        }

        /// <summary>
        /// Builds one item per expanded SID. A failure for one SID becomes an error item carrying
        /// the path and the exception message, and the loop moves on to the next SID, so one
        /// unreadable trustee doesn't drop the others.
        /// </summary>
        private List<ItemType> CreateItems(IFileInfo file, string dirName, WindowsViewEnumeration windowsView)
        {
            var items = new List<ItemType>();

            var path = Assistant.NormalizePath(file != null ? file.FullName : dirName);
            var dir = Assistant.NormalizePath(file != null ? file.DirectoryName : dirName);

            // Defaults when no behaviors are given: groups are included and their members are not
            // resolved.
            var includeGroup = _behaviors == null || _behaviors.IncludeGroup;
            var resolveGroup = _behaviors != null && _behaviors.ResolveGroup;

            var trusteeSids = GetTargetSids(path);
            trusteeSids = ExpandSidsWithBehaviours(trusteeSids, includeGroup, resolveGroup).ToList();

            foreach (var sid in trusteeSids)
            {
                try
                {
                    var mask = FerInfo.GetEffectivePermissionsAccessMask(path, sid);

                    var item = new ItemType { Name = ItemName, Namespace = ItemNamespace };
                    item.Entities.AllowDuplicateName = true;

                    item.Entities.Add(new EntityItemType("filepath", path));
                    item.Entities.Add(new EntityItemType("path", dir));
                    // Directories have no file name, so filename is written as nil with status
                    // not_collected.
                    item.Entities.Add(file == null
                                          ? new EntityItemType("filename", StatusEnumeration.not_collected) { XsiNil = true }
                                          : new EntityItemType("filename", file.Name));
                    item.Entities.Add(new EntityItemType(TrusteeEntityName, GetTrusteeValue(sid)));
                    item.Entities.Add(GetFileEffectiveRightEntities(mask, windowsView));

                    items.Add(item);
                }
                catch (Exception e)
                {
                    var item = Assistant.GenSpecificItem(ItemName, ItemNamespace, StatusEnumeration.error, MessageLevelEnumeration.error, "\"" + path + "\" : " + e.Message);
                    item.Entities.Add(new EntityItemType(TrusteeEntityName, GetTrusteeValue(sid), StatusEnumeration.error));

                    Logger.Warn(e, "Can't obtain effective rights for " + (file != null ? "file" : "directory") + ": \"" + path + "\" for \"" + sid + "\" sid.");
                    items.Add(item);
                }
            }

            return items;
        }

        /// <summary>
        /// Non-group SIDs are always kept. A group SID is kept only when includeGroup is set, and
        /// its members are added only when resolveGroup is set. Example: sources {user, group} with
        /// includeGroup false and resolveGroup true yield the user plus the group's members, but
        /// not the group itself. The HashSet drops duplicates, such as a user that is listed both
        /// directly and through a group.
        /// </summary>
        private HashSet<string> ExpandSidsWithBehaviours(IEnumerable<string> sourceSids, bool includeGroup, bool resolveGroup)
        {
            var expandedSids = new HashSet<string>();

            foreach (var sourceSid in sourceSids)
            {
                if (!FerInfo.IsGroup(FerInfo.GetFormattedNameFromSid(sourceSid)))
                {
                    expandedSids.Add(sourceSid);
                    continue;
                }

                var groupName = FerInfo.GetNameBySid(sourceSid);

                if (includeGroup)
                    expandedSids.Add(sourceSid);

                if (resolveGroup)
                {
                    // The third argument is always true; resolveGroup is already known to be set
                    // at this point.
                    foreach (var sp in FerInfo.FindAllSecurityPrincipalsInGroup(groupName, includeGroup, true))
                    {
                        expandedSids.Add(sp.Sid);
                    }
                }
            }

            return expandedSids;
        }

        #endregion
    }
}
