/*
 * Collects jarfilemanifest items by finding .jar files on a Windows target through a FileSearcher.
 * Each file found becomes one item, with a version parsed from its file name and, when present,
 * its parsed manifest. CollectItems works out a starting directory from either filepath or path
 * plus filename. It then runs a search that matches every .jar under that directory and caches the
 * result in a static dictionary shared by all instances. It narrows the result by the requested
 * filename on each call. ClearCachedData must run to force a fresh search, because the cache key
 * ignores every other entity.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Base;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using static Scap.Bridge.Oval.Schema.Ns;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Misc.Parsers.Jar;
using Scap.Misc.Zip;
using Scap.Probes.Collection.Files;

namespace Scap.ProbesEx.Collection.JarFileContent
{
  internal class JarFileManifestProber : WinProber
  {
    private readonly JarFileVersionParser _jarFileVersionParser = new JarFileVersionParser();
    private readonly JarFileManifestParser _jarFileManifestParser = new JarFileManifestParser();
    /// <summary>
    /// The searcher calls back into CreateFileItems for each file and CreateDirItem for each
    /// directory it visits.
    /// </summary>
    private readonly FileSearcher _searcher;

    #region Properties

    public override string Name
    {
      get { return "jarfilemanifest_object"; }
    }

    public override string ItemName
    {
      get { return "jarfilemanifest_item"; }
    }

    public override string Namespace
    {
      get { return SelvarixDef.NamespaceName; }
    }

    #endregion

    #region Constructs

    public JarFileManifestProber()
    {
      _searcher = new FileSearcher
      {
        CreateFileItems = CreateFileItems,
        CreateDirItem = CreateDirItem,
      };
    }

    #endregion

    #region Methods

    protected override void ClearCachedData()
    {
      // The item cache is static, so clearing it here drops the cached searches of every prober
      // instance, not just this one.
      _searcher.IsWaitingForCleanCache = true;
      _itemsCache.Clear();
    }

    /// <summary>
    /// The target is reassigned on every call; a target that is not a WinTarget leaves the searcher
    /// with a null target.
    /// </summary>
    protected override List<ItemType> CollectItems(
      ScapTarget scapTarget,
      ResolvedObject resolvedObj,
      TunnelType? specificTunnel,
      CancellationToken ct)
    {
      // Assignment of fields
      _searcher.Target = scapTarget as WinTarget;

      // Get data
      var filePathEntity = resolvedObj.Entities.Element("filepath");
      var pathEntity = resolvedObj.Entities.Element("path");
      var fileNameEntity = resolvedObj.Entities.Element("filename");

      // Get starting point
      var startingPoint = GetStartingPoint(filePathEntity, pathEntity, fileNameEntity);
      // For example, starting point C:\lib with MaxDepth 2 gives "CollectItems C:\lib 2"; an
      // object with no behaviors gets "null" in place of the depth.
      var key = string.Format("{0} {1} {2}",
                              MethodBase.GetCurrentMethod().Name,
                              startingPoint,
                              resolvedObj.Behaviors != null ? resolvedObj.Behaviors.MaxDepth.ToString() : "null");

      // Try get item from cache
      // The cache is static and shared by every instance, and the key holds only the starting
      // point and max depth. Two objects that differ in other entities share one search result,
      // and the filename filter below narrows it afterwards, so the search always runs with the
      // rebuilt object.
      var result = _itemsCache.GetOrAdd(
        key,
        cacheKey => _searcher.Search(
          GetResolvedObjectForJarFile(resolvedObj, startingPoint),
          ct));

      // The cached list holds every .jar under the starting point, so the requested filename is
      // applied here on each call, with the string comparer for the other operations.
      if (pathEntity != null && fileNameEntity != null)
      {
        // The filter runs only for path plus filename objects; a filepath object returns whatever
        // the search produced.
        if (fileNameEntity.Operation == OperationEnumeration.Equals)
        {
          // The == comparison is ordinal and case-sensitive, so "App.jar" does not match
          // "app.jar".
          result = result.Where(item => item.Entities.Element("filename").Value == fileNameEntity.Value).ToList();
        }
        else if (fileNameEntity.Operation == OperationEnumeration.PatternMatch)
        {
          // The filename value is used as an unanchored regex, so it matches anywhere in the name
          // unless the pattern itself anchors it.
          var regexPattern = new Regex(fileNameEntity.Value);
          result = result.Where(item => regexPattern.IsMatch(item.Entities.Element("filename").Value)).ToList();
        }
        else
        {
          result = result.Where(item => ComparerProvider.Instance[DatatypeEnumeration.String].Compare(
            fileNameEntity.Operation, item.Entities.Element("filename").Value, fileNameEntity.Value)).ToList();
        }
      }

      // When no filter runs, this is the same list instance held in the static cache.
      return result;
    }

    /// <summary>
    /// A filepath object is searched as given. Otherwise the object is rebuilt with a fixed .jar
    /// filename pattern and with path set to the starting point, keeping path's original operation.
    /// Behaviors are copied field by field into a new instance.
    /// </summary>
    private ResolvedObject GetResolvedObjectForJarFile(ResolvedObject resolvedObj, string startingPoint)
    {
      var filePathEntity = resolvedObj.Entities.Element("filepath");

      if (filePathEntity != null)
      {
        return resolvedObj;
      }

      BehaviorsType behaviors = null;

      if (resolvedObj.Behaviors != null)
      {
        behaviors = new BehaviorsType
        {
          MaxDepth = resolvedObj.Behaviors.MaxDepth,
          RecurseDirection = resolvedObj.Behaviors.RecurseDirection,
          RecurseFileSystem = resolvedObj.Behaviors.RecurseFileSystem,
          WindowsView = resolvedObj.Behaviors.WindowsView,
        };
      }

      return new ResolvedObject
      {
        Id = resolvedObj.Id,
        Behaviors = behaviors,
        Entities =
        {
          new EntityType
          {
            // The default Regex is case-sensitive, so only names ending exactly in ".jar" are
            // matched.
            Name = "filename",
            Operation = OperationEnumeration.PatternMatch,
            Value = @"^.*\.jar$",
            XsiNil = false
          },
          new EntityType
          {
            Name = "path",
            Operation = resolvedObj.Entities.Element("path").Operation,
            Value = startingPoint
          }
        }
      };
    }

    private List<ItemType> CreateFileItems(IFileInfo file, WindowsViewEnumeration windowsView)
    {
      // The version comes from the file name alone, not from the archive contents.
      var jarFile = new JarFile(file.FullName, file.DirectoryName, file.Name)
      {
        Version = _jarFileVersionParser.Interpret(file.Name)
      };

      // Any failure while opening or parsing the archive is logged as a warning. The item is still
      // returned, with no manifest set.
      try
      {
        var contents = GetManifest(file.FullName);

        if (contents != null)
        {
          jarFile.Manifest = _jarFileManifestParser.Interpret(contents);
        }
      }
      catch (Exception err)
      {
        var warning = @"Error while reading file: """ + file.FullName + @""".";
        Logger.Warn(err, warning);
      }

      return new List<ItemType> { jarFile.ToItem(ItemName, ItemNamespace) };
    }

    private List<ItemType> CreateDirItem(string dirName, WindowsViewEnumeration windowsView)
    {
      // Returns null for every directory; only files become jar items.
      return null;
    }

    /// <summary>
    /// When path and filename are both present and path uses equals or pattern match, path
    /// overrides filepath. For example, filepath null, path "C:\lib" with equals and filename
    /// "a.jar" gives "C:\lib". With any other path operation and no filepath, the result is the
    /// empty string.
    /// </summary>
    private string GetStartingPoint(EntityType filePath, EntityType path, EntityType fileName)
    {
      var startingPoint = string.Empty;

      if (filePath != null)
      {
        startingPoint = filePath.Value;
      }

      if (path != null && fileName != null)
      {
        if (path.Operation == OperationEnumeration.Equals ||
            path.Operation == OperationEnumeration.PatternMatch)
        {
          startingPoint = path.Value;
        }
      }

      return startingPoint;
    }

    private string GetManifest(string filePath)
    {
      // FileShare.Read lets other processes keep reading the file while it is open here.
      using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
      using (var zf = new ZipFile(fs, "META-INF/MANIFEST.MF"))
      {
        // The entry name must match exactly; a jar without it yields null, and the item then has
        // no manifest.
        var ze = zf.GetEntry("META-INF/MANIFEST.MF");

        if (ze == null)
        {
          return null;
        }

        using (Stream stm = zf.GetInputStream(ze))
        {
          using (var ms = new MemoryStream())
          {
            stm.CopyTo(ms);
            var buff = ms.ToArray();
            // Encoding.Default is platform-dependent, so non-ASCII manifest text may decode
            // differently from host to host.
            return Encoding.Default.GetString(buff);
          }
        }
      }
    }

    #endregion

    #region Fields

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// The cache is keyed only by method name, starting point and depth, and it lives as long as
    /// the process unless ClearCachedData is called.
    /// </summary>
    private static ConcurrentDictionary<string, List<ItemType>> _itemsCache = new ConcurrentDictionary<string, List<ItemType>>();

    #endregion
  }
}
