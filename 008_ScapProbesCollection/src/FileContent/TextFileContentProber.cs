/*
 * Collects textfilecontent items by splitting each file into lines and testing every line
 * separately against a regex built from the "line" entity. CollectItems builds that regex,
 * requires the pattern_match operation and runs FileSearcher. The searcher calls CreateFileItems
 * for each file and CreateDirItem for each directory. An empty search result is turned into one
 * does_not_exist item. GetFileContent is static and public, and it also provides the file text for
 * the textfilecontent54 prober.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Collection.Files;

namespace Scap.Probes.Collection.FileContent
{
    [Author(Authors.IslamSolvivex, CodeQuality = CodeQualityMetric.GOLD_LEVEL)]
    class TextFileContentProber : WinIndProber
    {
        private readonly FileSearcher _searcher;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Assigned on each CollectItems call; the regex in _pattern is built from it.
        /// </summary>
        private string _lineValue;

        /// <summary>
        /// Built by CollectItems before the search, and read by CreateFileItems for every line of
        /// every file.
        /// </summary>
        private Regex _pattern;

        public TextFileContentProber()
        {
            _searcher = new FileSearcher
            {
                CreateFileItems = CreateFileItems,
                CreateDirItem = CreateDirItem
            };
        }

        public override string Name
        {
            get { return "textfilecontent_object"; }
        }

        public override string ItemName
        {
            get { return "textfilecontent_item"; }
        }

        /// <summary>
        /// Reads the whole file into one string. Encoding.Default is used unless the file starts
        /// with a byte order mark, in which case detection switches the encoding. The encoding
        /// actually used is logged after reading.
        /// </summary>
        public static string GetFileContent(string filename)
        {
            string data;
            
            using (StreamReader sReader = new StreamReader(filename, System.Text.Encoding.Default, true))
            {
                data = sReader.ReadToEnd();
                Logger.Debug("File \"" + filename + "\" has been read in \"" + sReader.CurrentEncoding.WebName + "\" encoding.");
            }

            return data;
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, 
            CancellationToken ct)
        {
            EntityType lineObj = resolvedObj.Entities.Element("line");
            if (lineObj == null)
            {
                const string mes = "Required element \"line\" is missing.";
                Logger.Error(mes);
                return Assistant.GenSpecificResult(ItemName, ItemNamespace, StatusEnumeration.error, MessageLevelEnumeration.Error, mes);
            }

            _lineValue = lineObj.Value;

            // The regex is compiled before the operation is checked, so an invalid pattern throws
            // even when the operation is wrong.
            _pattern = new Regex(_lineValue, RegexOptions.Compiled);
            // Any operation other than pattern_match throws out of CollectItems instead of
            // returning an error item.
            if (lineObj.Operation != OperationEnumeration.pattern_match)
            {
                throw new Exception("For \"line\" field in textfilecontent object operation should be only \"pattern match\"!");
            }

            _searcher.ItemName = ItemName;

            var result = _searcher.Search(resolvedObj, ct);

            // With no items found, one does_not_exist item records the missing filepath, or the
            // missing path or filename.
            if (result.Count == 0)
            {
                ItemType item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.does_not_exist
                };

                EntityType filepath = resolvedObj.Entities.Element("filepath");

                if (filepath != null)
                {
                    item.Entities.Add(new EntityItemType("filepath", filepath.Value, StatusEnumeration.does_not_exist));
                }
                else
                {
                    EntityType pathEntity = resolvedObj.Entities.Element("path");
                    // A missing path becomes an empty string, and Directory.Exists returns false
                    // for that, so the path is reported as does_not_exist.
                    string folderPath = pathEntity == null ? String.Empty : pathEntity.Value;
                    
                    EntityType filenameEntity = resolvedObj.Entities.Element("filename");
                    string file = filenameEntity == null ? String.Empty : filenameEntity.Value;
                    
                    if (!Directory.Exists(folderPath))
                    {
                        item.Entities.Add(new EntityItemType("path", folderPath, StatusEnumeration.does_not_exist));
                    }
                    else
                    {
                        item.Entities.Add(new EntityItemType("path", folderPath));

                        item.Entities.Add(new EntityItemType("filename", file, StatusEnumeration.does_not_exist));
                    }
                }

                result.Add(item);
            }

            return result;
        }

        protected override void ClearCachedData()
        {
            _searcher.IsWaitingForCleanCache = true;
        }

        /// <summary>
        /// Makes one item per matching line. A line that fails to match yields nothing.
        /// </summary>
        private List<ItemType> CreateFileItems(IFileInfo file, WindowsViewEnumeration windowsView)
        {
            List<ItemType> items = new List<ItemType>();
            // Each character of Environment.NewLine is its own separator, and empty pieces are
            // dropped. For example, "a\r\n\r\nb" splits into "a" and "b". Blank lines therefore
            // never reach the regex, so a pattern such as ^$ cannot match.
            var lines = 
                GetFileContent(file.FullName).Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                // Only the first match in a line is used, so a line contributes at most one item.
                var match = _pattern.Match(line);
                if (match.Success)
                {
                    // Status is left at its default, and duplicate names are allowed because of
                    // repeated "subexpression" entities.
                    ItemType item = new ItemType
                    {
                        Name = ItemName,
                        Namespace = ItemNamespace,
                        Entities = { AllowDuplicateName = true }
                    };

                    item.Entities.Add(new EntityItemType("path", file.DirectoryName));
                    item.Entities.Add(new EntityItemType("filename", file.Name));
                    item.Entities.Add(new EntityItemType("line", line));

                    // Only successful groups are kept, and group 0 (the whole match) is skipped
                    // below, so the subexpressions list only the capture groups that took part.
                    Group[] grs =
                        match.Groups.Cast<Group>().Where(gr => gr.Success).ToArray();

                    if (grs.Length > 1)
                    {
                        for (int i = 1; i < grs.Length; i++)
                        {
                            item.Entities.Add(new EntityItemType("subexpression", grs[i].Value));
                        }
                    }
                    else
                    {
                        // A line matched by a pattern without successful capture groups gets one
                        // not_collected subexpression.
                        item.Entities.Add(new EntityItemType("subexpression", StatusEnumeration.not_collected));
                    }

                    item.Entities.Add(new EntityItemType("windows_view", windowsView.GetNameOrDescription()));
                    items.Add(item);
                }
            }

            return items;    
        }

        /// <summary>
        /// A directory gives one item holding its path and a nil, not_collected filename.
        /// </summary>
        private List<ItemType> CreateDirItem(string dirName, WindowsViewEnumeration windowsView)
        {
            ItemType item = new ItemType
            {
                Name = ItemName,
                Namespace = ItemNamespace
            };

            item.Entities.Add(new EntityItemType("path", dirName));
            item.Entities.Add(new EntityItemType("filename", StatusEnumeration.not_collected) { XsiNil = true });
            return new List<ItemType> { item };
        }
    }
}
