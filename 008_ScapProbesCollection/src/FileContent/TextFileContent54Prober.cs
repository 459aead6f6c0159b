/*
 * Collects textfilecontent items by running one regular expression over the whole text of each
 * file. CollectItems reads the "pattern" entity and the object's behaviors, compiles the regex
 * into a field, and then hands the search to FileSearcher. The searcher calls back CreateFileItems
 * for files and CreateDirItem for directories, and both callbacks read the fields set by
 * CollectItems. So those fields must be assigned before Search runs. If the search yields nothing,
 * CollectItems builds a single does_not_exist item that names the filepath, path or filename that
 * was not found.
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
    [Author(Authors.DalberoMarat, CodeQuality = CodeQualityMetric.SILVER_LEVEL)]
    class TextFileContent54Prober : WinIndProber
    {
        /// <summary>
        /// Created in the constructor with this instance's two callbacks, so every search made by
        /// this prober produces items through CreateFileItems and CreateDirItem.
        /// </summary>
        private readonly FileSearcher _searcher;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set on every CollectItems call before the search starts; CreateFileItems matches each
        /// file against it.
        /// </summary>
        private Regex _pattern;

        /// <summary>
        /// The raw pattern text, which is copied into the "pattern" entity of every match item.
        /// </summary>
        private String _patternValue;

        public TextFileContent54Prober()
        {
            _searcher = new FileSearcher
            {
                CreateFileItems = CreateFileItems,
                CreateDirItem = CreateDirItem
            };
        }

        public override string Name
        {
            get { return "textfilecontent54_object"; }
        }

        public override string ItemName
        {
            get { return "textfilecontent_item"; }
        }

        protected override void ClearCachedData()
        {
            // Only raises a flag on the searcher; when and how the cache is actually cleared is up
            // to the searcher.
            _searcher.IsWaitingForCleanCache = true;
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel,
            CancellationToken ct)
        {
            EntityType pattern = resolvedObj.Entities.Element("pattern");
            // Without a pattern no search is made, and the caller gets a single error item
            // carrying this message.
            if (pattern == null)
            {
                const string mes = "Required element \"pattern\" is missing.";
                Logger.Error(mes);
                return Assistant.GenSpecificResult(ItemName, ItemNamespace, StatusEnumeration.error, MessageLevelEnumeration.Error, mes);
            }

            _patternValue = pattern.Value;

            RegexOptions options = RegexOptions.Compiled;

            // With no behaviors, Multiline is the default. With behaviors present, Multiline is
            // set only if it is requested. For example, ignore_case alone gives
            // Compiled|IgnoreCase, so ^ and $ then anchor only at the ends of the whole file text.
            if (resolvedObj.Behaviors != null)
            {
                if (resolvedObj.Behaviors.IgnoreCase)
                {
                    options |= RegexOptions.IgnoreCase;
                }

                if (resolvedObj.Behaviors.Singleline)
                {
                    options |= RegexOptions.Singleline;
                }

                if (resolvedObj.Behaviors.Multiline)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            else
            {
                options |= RegexOptions.Multiline;
            }

            // An invalid pattern makes the Regex constructor throw, and that exception leaves
            // CollectItems before any search is made.
            _pattern = new Regex(_patternValue, options);

            _searcher.ItemName = ItemName;

            var result = _searcher.Search(resolvedObj, ct);

            // An empty result is replaced by one does_not_exist item that reports how far the
            // lookup got.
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
                    item.Entities.Add(new EntityItemType(
                        "filepath", filepath.Value, StatusEnumeration.does_not_exist));
                }
                else
                {
                    EntityType pathEntity = resolvedObj.Entities.Element("path");
                    // A missing path entity becomes an empty string, and Directory.Exists returns
                    // false for that, so the path is then reported as does_not_exist.
                    string folderPath = pathEntity == null ? String.Empty : pathEntity.Value;

                    EntityType filenameEntity = resolvedObj.Entities.Element("filename");
                    string file = filenameEntity == null ? String.Empty : filenameEntity.Value;

                    if (!Directory.Exists(folderPath))
                    {
                        item.Entities.Add(new EntityItemType("path", folderPath, StatusEnumeration.does_not_exist));
                    }
                    else
                    {
                        // The folder exists, so the missing piece must be the file: path is
                        // reported plainly and filename as does_not_exist.
                        item.Entities.Add(new EntityItemType("path", folderPath));

                        item.Entities.Add(new EntityItemType("filename", file, StatusEnumeration.does_not_exist));
                    }
                }

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Reads the whole file and makes one item per regex match, numbering the instances from 1
        /// in match order; for example, three matches give instances 1, 2 and 3.
        /// </summary>
        private List<ItemType> CreateFileItems(IFileInfo file, WindowsViewEnumeration windowsView)
        {
            List<ItemType> items = new List<ItemType>();

            int i = 1;
            MatchCollection matches = _pattern.Matches(TextFileContentProber.GetFileContent(file.FullName));
            foreach (Match match in matches)
            {
                ItemType item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.exists,
                    Entities = {AllowDuplicateName = true}
                };

                item.Entities.Add(new EntityItemType("filepath", file.FullName));
                item.Entities.Add(new EntityItemType("path", file.DirectoryName));
                item.Entities.Add(new EntityItemType("filename", file.Name));
                item.Entities.Add(new EntityItemType("pattern", _patternValue));
                item.Entities.Add(new EntityItemType("instance", Convert.ToString(i), DatatypeEnumeration.integer));

                // Only groups that took part in the match are kept, and group 0 is the whole
                // match. For example, (a)?(b) against "b" keeps the whole match "b" and group 2
                // "b", which gives a single subexpression.
                Group[] grs =
                    match.Groups.Cast<Group>().Where(gr => gr.Success).ToArray();

                item.Entities.Add(new EntityItemType("text", grs[0].Value));

                if (grs.Length > 1)
                {
                    for (int j = 1; j < grs.Length; j++)
                    {
                        item.Entities.Add(new EntityItemType("subexpression", grs[j].Value));
                    }
                }
                else
                {
                    // A match with no successful capture groups still carries one subexpression
                    // entity, marked not_collected.
                    item.Entities.Add(new EntityItemType("subexpression", StatusEnumeration.not_collected));
                }

                item.Entities.Add(new EntityItemType("windows_view", windowsView.GetNameOrDescription()));
                items.Add(item);
                i++;
            }

            return items;
        }

        /// <summary>
        /// A directory reached by the search gives one item with its path and a nil, not_collected
        /// filename; no Status is set on it.
        /// </summary>
        private List<ItemType> CreateDirItem(string dirName, WindowsViewEnumeration windowsView)
        {
            ItemType item = new ItemType()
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
