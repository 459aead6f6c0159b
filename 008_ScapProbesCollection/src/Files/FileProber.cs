/*
 * Collects OVAL file items for a Windows target by handing the resolved object to a FileSearcher
 * and turning each match into an item. The constructor wires two callbacks into the searcher:
 * CreateFileItems builds a full item for a matched file, and CreateDirItem builds a path-only item
 * for a directory. CollectItems has to run before the searcher uses those callbacks, because it
 * sets the searcher's target and item name and stores the required entity list that
 * GetDependedEntity reads when deciding which attributes to fetch. When the search finds nothing,
 * one Notexist item is built from the object's filepath entity, or else from its path and filename
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;

namespace Scap.Probes.Collection.Files
{
    [Author(Authors.CyteDor, CodeQuality = CodeQualityMetric.Alpha)]
    internal class FileProber : WinProber
    {
        #region Fields 

        /// <summary>
        /// Created once and reused across collections; its callbacks point back at this instance,
        /// so the items it builds read this prober's ItemName, ItemNamespace and _itemEntityNames.
        /// </summary>
        private readonly FileSearcher _searcher;

        /// <summary>
        /// Required entity names of the object being collected, replaced on each CollectItems call;
        /// while null, GetDependedEntity reads every attribute it has a case for.
        /// </summary>
        private IEnumerable<string> _itemEntityNames;

        #endregion

        #region Constructor

        /// <summary>
        /// Only the callbacks are set here; the searcher's Target and ItemName are assigned later
        /// in CollectItems, just before each search.
        /// </summary>
        public FileProber()
        {
			_searcher = new FileSearcher
			{
				CreateFileItems = CreateFileItems,
				CreateDirItem = CreateDirItem
			};
        }

        #endregion

        #region Properties

        public override IEnumerable<TunnelType> SupportedTunnels
        {
            // A new single-entry list is returned on every read, so callers cannot change what
            // later reads see.
            get { return new List<TunnelType> { TunnelType.CreateProcess }; }
        }

        public override string Name
        {
            get { return ObjectName.OValFileObject; }
        }

        public override string ItemName
        {
            get { return ObjectItemName.OValFileItem; }
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Stores per-call state on the prober and the searcher before searching. If scapTarget is
        /// not a WinTarget, the as cast leaves the searcher's Target null.
        /// </summary>
        protected override List<ItemType> CollectItems(ScapTarget scapTarget, ResolvedObject resolvedObj,
            TunnelType? specificTunnel, CancellationToken ct)
        {
            // This has to be assigned before Search, because GetDependedEntity, reached through
            // the searcher's callbacks, reads this field while building each item.
            _itemEntityNames = resolvedObj.RequiredEntityList;
			_searcher.Target = scapTarget as WinTarget;
			_searcher.ItemName = ItemName;

			var items = _searcher.Search(resolvedObj, ct);

			// INFO: Even if no file items are found - entity elements must be added
            if (items.Count == 0)
            {
                // Placeholder item so the result still carries the object's entities, with
                // Notexist status on the item itself.
                var noMatchedItem = new ItemType 
                                    {
                                        Name = ItemName,
                                        Namespace = ItemNamespace,
										Status = StatusEnumeration.Notexist
                                    };

                // A filepath entity takes precedence: for filepath C:\a\b.txt the placeholder gets
                // one entity, filepath = C:\a\b.txt with status Notexist, and path and filename
                // are not examined.
                var filepathEntity = resolvedObj.Entities.Element(WellknownEntityName.FilePath);
                if (filepathEntity != null)
                {
                    noMatchedItem.Entities.Add(new EntityItemType(WellknownEntityName.FilePath, 
                        filepathEntity.Value, StatusEnumeration.Notexist));
                }
                else
                {
                    // A missing path or filename entity falls back to an empty string.
                    // Directory.Exists runs in this process against its own file system, not
                    // through the searcher's target.
                    var pathEntity = resolvedObj.Entities.Element(WellknownEntityName.Path);
                    var path = (pathEntity == null) ? string.Empty : pathEntity.Value;
                    var fileNameEntity = resolvedObj.Entities.Element(WellknownEntityName.FileName);
                    var filename = (fileNameEntity == null) ? string.Empty : fileNameEntity.Value;

                    // When the directory is missing, only the path is reported, as Notexist, and
                    // no filename entity is added. For example, path C:\nope with filename x.dll
                    // yields just path = C:\nope (Notexist). An empty path also lands here,
                    // because Directory.Exists returns false for it.
                    if (!Directory.Exists(path))
                    {
                        noMatchedItem.Entities.Add(new EntityItemType(WellknownEntityName.Path,
                            path, StatusEnumeration.Notexist));
                    }
                    else
                    {
                        // The directory exists but nothing matched, so the path is reported with
                        // no error status and only the filename is marked Notexist.
                        noMatchedItem.Entities.Add(new EntityItemType(WellknownEntityName.Path, path));
                        noMatchedItem.Entities.Add(new EntityItemType(WellknownEntityName.FileName, 
                            filename, StatusEnumeration.Notexist));
                    }
                }

                items.Add(noMatchedItem);
            }

			return items;
        }

        protected override void ClearCachedData()
        {
            // Clears nothing itself; it only sets a flag on the searcher, which handles its own
            // cached data.
            _searcher.IsWaitingForCleanCache = true;
        }

        /// <summary>
        /// Builds the single item for a matched file. filepath, path and filename come straight
        /// from IFileInfo; the other entities go through GetDependedEntity, which yields
        /// Notcollected when a name is not required or its value is empty. The order of the Add
        /// calls fixes the entity order. Owner, MsChecksum, Version and the version-resource group
        /// are each wrapped so that an exception becomes an Error entity, but Size, the three
        /// times, Type and Development_Class are not wrapped.
        /// </summary>
        private List<ItemType> CreateFileItems(IFileInfo file, WindowsViewEnumeration windowsView)
        {
            var item = new ItemType
                       {
                           Name = ItemName,
                           Namespace = ItemNamespace
                       };
            item.Entities.Add(new EntityItemType(WellknownEntityName.FilePath, file.FullName));
            item.Entities.Add(new EntityItemType(WellknownEntityName.Path, file.DirectoryName));
            item.Entities.Add(new EntityItemType(WellknownEntityName.FileName, file.Name));

            // If reading the owner throws, an Error entity with no value is added in its place, so
            // the item still has an owner entry and collection goes on.
            try
            {
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Owner,
                DatatypeEnumeration.String));
            }
            catch
            {
                item.Entities.Add(new EntityItemType {Name = WellknownEntityName.Owner, Status = StatusEnumeration.Error});
            }

            item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Size,
                DatatypeEnumeration.Int));
            item.Entities.Add(GetDependedEntity(file, WellknownEntityName.ATime,
                DatatypeEnumeration.Int));
            item.Entities.Add(GetDependedEntity(file, WellknownEntityName.CTime,
                DatatypeEnumeration.Int));
            item.Entities.Add(GetDependedEntity(file, WellknownEntityName.MTime,
                DatatypeEnumeration.Int));
            try
            {
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.MsChecksum,
                    DatatypeEnumeration.String));
            }
            catch
            {
                item.Entities.Add(new EntityItemType {Name = WellknownEntityName.MsChecksum, Status = StatusEnumeration.Error});
            }
            try
            {
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Version,
                    DatatypeEnumeration.Version));
            }
            catch
            {
                item.Entities.Add(new EntityItemType(WellknownEntityName.Version, StatusEnumeration.Error));
            }
            // GetDependedEntity has no switch case for Type or Development_Class, so both of these
            // are added with Notcollected status and no value.
            item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Type,
                DatatypeEnumeration.String));
            item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Development_Class,
                DatatypeEnumeration.String));
            // These six come from version resources and share one try block: if any fails, those
            // not yet added are reported as Error.
            try
            {
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Company,
                    DatatypeEnumeration.String));
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Internal_Name,
                    DatatypeEnumeration.String));
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Language,
                    DatatypeEnumeration.String));
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Original_Filename,
                    DatatypeEnumeration.String));
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Product_Name,
                    DatatypeEnumeration.String));
                item.Entities.Add(GetDependedEntity(file, WellknownEntityName.Product_Version,
                    DatatypeEnumeration.Version));
            }
            catch
            {
                // Entities added before the throw keep their values, and each missing one gets an
                // Error entry. For example, if reading Language throws, Company and Internal_Name
                // stay, while Language, Original_Filename, Product_Name and Product_Version are
                // added as Error.
                if (item.Entities.Element(WellknownEntityName.Company) == null)
                    item.Entities.Add(new EntityItemType {Name = WellknownEntityName.Company, Status = StatusEnumeration.Error});
                if (item.Entities.Element(WellknownEntityName.Internal_Name) == null)
                    item.Entities.Add(new EntityItemType {Name = WellknownEntityName.Internal_Name, Status = StatusEnumeration.Error});
                if (item.Entities.Element(WellknownEntityName.Language) == null)
                    item.Entities.Add(new EntityItemType {Name = WellknownEntityName.Language, Status = StatusEnumeration.Error});
                if (item.Entities.Element(WellknownEntityName.Original_Filename) == null)
                    item.Entities.Add(new EntityItemType {Name = WellknownEntityName.Original_Filename, Status = StatusEnumeration.Error});
                if (item.Entities.Element(WellknownEntityName.Product_Name) == null)
                    item.Entities.Add(new EntityItemType {Name = WellknownEntityName.Product_Name, Status = StatusEnumeration.Error});
                if (item.Entities.Element(WellknownEntityName.Product_Version) == null)
                    item.Entities.Add(new EntityItemType {Name = WellknownEntityName.Product_Version, Status = StatusEnumeration.Error});
            }

            // Records the view the searcher passed for this match, as that enumeration value's
            // name-or-description text.
            item.Entities.Add(new EntityItemType(WellknownEntityName.Windows_View, 
				windowsView.GetNameOrDescription()));

            return new List<ItemType> { item };
        }

        /// <summary>
        /// Builds the item for a matched directory: a normalized path, a nil filename, the owner
        /// from the directory's ACL and a fixed type. Unlike file items, the owner here is read
        /// through DirectoryInfo in this process and does not consult _itemEntityNames.
        /// </summary>
        private List<ItemType> CreateDirItem(string dirName, WindowsViewEnumeration windowsView)
        {
            var item = new ItemType
                       {
                           Name = ItemName,
                           Namespace = ItemNamespace
                       };

            item.Entities.Add(new EntityItemType
                              {
                                  Name = WellknownEntityName.Path,
                                  Value = dirName.NormalizePath()
                              });

            // A directory has no file name, so filename is present but explicitly nil, with status
            // Notcollected.
            item.Entities.Add(new EntityItemType
                              {
                                  Name = WellknownEntityName.FileName,
                                  Status = StatusEnumeration.Notcollected,
                                  XsiNil = true
                              });

            try
            {
                var dirinfo = new DirectoryInfo(dirName);
                var acl = dirinfo.GetAccessControl();
                IdentityReference owner = acl.GetOwner(typeof(NTAccount));
                item.Entities.Add(new EntityItemType
                {
                    Name = WellknownEntityName.Owner,
                    Value = owner.Value
                });
            }
            catch (Exception ex)
            {
                item.Entities.Add(new EntityItemType
                {
                    Name = WellknownEntityName.Owner,
                    Status = StatusEnumeration.Error
                });
                // The exception text goes onto the item as an error message; this replaces the
                // item's Messages list rather than appending to it.
                item.Messages = new List<MessageType> { new MessageType { Level = MessageLevelEnumeration.Error, Value = ex.Message } };
            }


            item.Entities.Add(new EntityItemType
                            {
                                Name = WellknownEntityName.Type,
                                Value = "FILE_ATTRIBUTE_DIRECTORY"
                            });

            return new List<ItemType> { item };
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Returns one entity for a file attribute. The value is read only when _itemEntityNames is
        /// null or contains entityName, and only names with a switch case are read. For example,
        /// Size with required names {filepath, size} and a length of 1024 gives value "1024" typed
        /// Int, while with {filepath} alone it gives Notcollected. Any exception from reading the
        /// IFileInfo property reaches the caller.
        /// </summary>
        private EntityItemType GetDependedEntity(IFileInfo file, string entityName, 
            DatatypeEnumeration entityDataType)
        {
            // INFO: Owner, Version, Company, Internal_Name... Product_Version should be not empty
            string valueNullOrEmptyChecked = null;

            if (_itemEntityNames == null || (_itemEntityNames != null && _itemEntityNames.Contains(entityName)))
            {
                switch (entityName)
                {
                    case WellknownEntityName.Owner:
                        valueNullOrEmptyChecked = file.Owner;
                        break;
                    case WellknownEntityName.Size:
                        // InvariantCulture keeps the digits free of locale-specific formatting, so
                        // the same size gives the same string on every machine.
                        valueNullOrEmptyChecked = file.Length.ToString(CultureInfo.InvariantCulture);
                        break;
                    case WellknownEntityName.ATime:
                        // Times are emitted as Windows file times, counts of 100-nanosecond
                        // intervals, written as invariant-culture integers so they can be compared
                        // numerically as Int.
                        valueNullOrEmptyChecked = file.LastAccessTime.ToFileTimeUtc().ToString(CultureInfo.InvariantCulture);
                        break;
                    case WellknownEntityName.CTime:
                        valueNullOrEmptyChecked = file.CreationTime.ToFileTimeUtc().ToString(CultureInfo.InvariantCulture);
                        break;
                    case WellknownEntityName.MTime:
                        valueNullOrEmptyChecked = file.LastWriteTime.ToFileTimeUtc().ToString(CultureInfo.InvariantCulture);
                        break;
                    case WellknownEntityName.MsChecksum:
                        valueNullOrEmptyChecked = file.MsChecksum;
                        break;
                    case WellknownEntityName.Version:
                        valueNullOrEmptyChecked = file.Version;
                        break;
                    case WellknownEntityName.Company:
                        valueNullOrEmptyChecked = file.CompanyName;
                        break;
                    case WellknownEntityName.Internal_Name:
                        valueNullOrEmptyChecked = file.InternalName;
                        break;
                    case WellknownEntityName.Language:
                        valueNullOrEmptyChecked = file.Language;
                        break;
                    case WellknownEntityName.Original_Filename:
                        valueNullOrEmptyChecked = file.OriginalFilename;
                        break;
                    case WellknownEntityName.Product_Name:
                        valueNullOrEmptyChecked = file.ProductName;
                        break;
                    case WellknownEntityName.Product_Version:
                        valueNullOrEmptyChecked = file.ProductVersion;
                        break;
                }
            }

            // An empty string counts the same as null: a file whose CompanyName is empty yields a
            // Notcollected entity with the requested datatype, not an empty value.
            if (string.IsNullOrEmpty(valueNullOrEmptyChecked))
            {
                return new EntityItemType(entityName, StatusEnumeration.Notcollected, entityDataType);
            }

            return new EntityItemType(entityName, valueNullOrEmptyChecked, entityDataType);
        }

        #endregion

    }
}
