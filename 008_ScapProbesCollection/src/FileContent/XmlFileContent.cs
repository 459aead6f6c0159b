/*
 * Gathers OVAL xmlfilecontent items by running one XPath expression against each XML file that a
 * FileSearcher finds. CollectItems reads and compiles the "xpath" entity into two fields. It then
 * starts the search, and the searcher calls back into CreateFileItems for each file and
 * CreateDirItem for each directory. CreateFileItems parses the file and passes a navigator to
 * Evaluate, which turns the compiled expression's result into strings. These become "value_of"
 * entities. If the search yields nothing, a single doesnotexist item is built that names whichever
 * of filepath or path/filename the object used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using Scap.Probes.Collection.Files;

namespace Scap.Probes.Collection.FileContent
{
    [Author(Authors.ZenvoTia, CodeQuality = CodeQualityMetric.Stable)]
    class XmlFileContent : WinIndProber
    {
        /// <summary>prober logger</summary>
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by both parse paths: DTDs are parsed, and with a null resolver no external entity
        /// or DTD is fetched from outside the text being read.
        /// </summary>
        private static readonly XmlReaderSettings SafeReaderSettings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Parse,
            XmlResolver = null
        };
        
        private readonly FileSearcher _searcher;
        /// <summary>
        /// Compiled form of the xpath entity, set by CollectItems before each search and read by
        /// Evaluate during the searcher's callbacks, so the search must never start before it is
        /// assigned.
        /// </summary>
        private XPathExpression _xpath;
        /// <summary>
        /// The raw xpath entity for the current object; CreateFileItems reads its Value for the
        /// reported "xpath" entity and its Operation to decide whether the file text is lowercased.
        /// </summary>
        private EntityType _xpathEntity; 

        public XmlFileContent()
        {
            // The searcher owns the file walk; the two delegates are how it hands each found file
            // or directory back to this prober to be turned into items.
            _searcher = new FileSearcher
                            {
                                CreateFileItems = CreateFileItems,
                                CreateDirItem = CreateDirItem
                            };
        }

        public override string Name
        {
            get
            {
                return @"xmlfilecontent_object";
            }
        }

        public override string ItemName
        {
            get
            {
                return @"xmlfilecontent_item";
            }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {         
            // Without an xpath there is nothing to evaluate, so the object yields a single error
            // result carrying the message instead of searching files.
            _xpathEntity = resolvedObj.Entities.Element(@"xpath");
            if (_xpathEntity == null)
            {
                string msg = @"Required element ""xpath"" is missing.";
                Logger.Error(msg);
                return Assistant.GenSpecificResult(ItemName,
                                                   ItemNamespace,
                                                   StatusEnumeration.error,
                                                   MessageLevelEnumeration.Error,
                                                   msg);
            }
            
            // For case-insensitive equality both sides are lowercased: the expression here and the
            // whole file text in CreateFileItems, so "/Root/@Name" becomes "/root/@name" and
            // matches a file written as <ROOT NAME=...>. A malformed expression throws from
            // Compile and is not caught in this method.
            _xpath = XPathExpression.Compile(_xpathEntity.Operation == OperationEnumeration.CaseInsensitiveEquals ? _xpathEntity.Value.ToLower() : _xpathEntity.Value);
            _searcher.ItemName = ItemName;
            // The searcher needs ItemName set first because it builds items itself; Search drives
            // the CreateFileItems and CreateDirItem callbacks, so _xpath and _xpathEntity must
            // already hold this object's values.
            List<ItemType> items = _searcher.Search(resolvedObj, ct);

            // An empty search still has to report something, so one doesnotexist item is built
            // that names the part of the location that failed.
            if (items.Count == 0)
            {
                var item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.doesnotexist
                };
                // When the object used filepath, the whole path is reported missing as a single
                // entity.
                EntityType filepathEntity = resolvedObj.Entities.Element(@"filepath");
                if (filepathEntity != null)
                {
                    item.Entities.Add(new EntityItemType("filepath", filepathEntity.Value, StatusEnumeration.doesnotexist));
                }
                else
                {
                    // Missing path or filename entities fall back to empty strings;
                    // Directory.Exists("") is false, so an absent path is reported as a
                    // doesnotexist path.
                    EntityType pathEntity = resolvedObj.Entities.Element(@"path");
                    string path = pathEntity == null ? string.Empty : pathEntity.Value;
                    EntityType filenameEntity = resolvedObj.Entities.Element(@"filename");
                    string filename = filenameEntity == null ? string.Empty : filenameEntity.Value;
                    // Tells apart a missing directory from an existing directory that lacks the
                    // file: the first case marks only path, the second marks path as found and
                    // filename as doesnotexist.
                    if (!Directory.Exists(path))
                    {
                        item.Entities.Add(new EntityItemType("path", path, StatusEnumeration.doesnotexist));
                    }
                    else
                    {
                        item.Entities.Add(new EntityItemType("path", path));
                        item.Entities.Add(new EntityItemType("filename", filename, StatusEnumeration.doesnotexist));
                    }
                }
                items.Add(item);
            }

            return items;
        }

        protected override void ClearCachedData()
        {
            // Caching lives in the searcher, so clearing only raises its flag.
            if (_searcher != null) _searcher.IsWaitingForCleanCache = true;
        }

        List<ItemType> CreateFileItems(IFileInfo file, WindowsViewEnumeration windowsView)
        {
            List<ItemType> result = new List<ItemType>();
            var item = new ItemType
            {
                Name = ItemName,
                Namespace = ItemNamespace,
            };
            // Needed because an expression that selects several nodes adds one "value_of" entity
            // per node under the same name.
            item.Entities.AllowDuplicateName = true;
            item.Entities.Add(new EntityItemType(@"filepath", file.FullName));
            item.Entities.Add(new EntityItemType("path", file.DirectoryName));
            item.Entities.Add(new EntityItemType("filename", file.Name));
            item.Entities.Add(new EntityItemType("xpath", _xpathEntity.Value));

            try
            {
                List<string> resultValues;
                XPathNavigator navigator;
                // The case-insensitive branch reads the whole file as text and lowercases it
                // before parsing, so every returned value is lowercase as well. The other branch
                // parses straight from the file path.
                if (_xpathEntity.Operation == OperationEnumeration.CaseInsensitiveEquals)
                {
                    using (var reader = new StringReader(File.ReadAllText(file.FullName).ToLower()))
                    using (var xmlReader = XmlReader.Create(reader, SafeReaderSettings))
                    {
                        var doc = new XPathDocument(xmlReader);
                        navigator = doc.CreateNavigator();
                        resultValues = Evaluate(navigator);
                    }
                }
                else
                {
                    XPathDocument doc;
                    // The reader is closed once the XPathDocument is built, since the document
                    // keeps its own copy of the tree and the navigator no longer needs the file.
                    using (var xmlReader = XmlReader.Create(file.FullName, SafeReaderSettings))
                    {
                        doc = new XPathDocument(xmlReader);
                    }
                    navigator = doc.CreateNavigator();
                    resultValues = Evaluate(navigator);
                }

                // No match still produces an item, but both the item and a "value_of" entity are
                // marked doesnotexist rather than leaving the values empty.
                if (resultValues.Count == 0)
                {
                    item.Status = StatusEnumeration.doesnotexist;
                    item.Entities.Add(new EntityItemType(@"value_of", StatusEnumeration.doesnotexist));
                }
                else
                {
                    foreach (string resultValue in resultValues)
                    {
                        item.Entities.Add(new EntityItemType(@"value_of", resultValue));
                    }
                }
            }
            catch (Exception e)
            {
                // Read, parse and Evaluate failures (for example, a bad XML file or an xpath that
                // selects elements) only mark this file's item as error with the exception
                // message; the identity entities already added stay in place.
                item.Status = StatusEnumeration.error;
                item.Messages.Add(new MessageType { Level = MessageLevelEnumeration.Error, Value = e.Message });
            }

            // Added after the value entities and on both the success and error paths, so every
            // file item carries windows_view last.
            item.Entities.Add(new EntityItemType(@"windows_view", windowsView.GetNameOrDescription()));
            result.Add(item);

            return result;
        }

        /// <summary>
        /// Builds an item for a directory with no file: the path is given and filename is nil with
        /// status notcollected.
        /// </summary>
        List<ItemType> CreateDirItem(string dirName, WindowsViewEnumeration windowsView)
        {
            var item = new ItemType
                                   {
                                       Name = ItemName,
                                       Namespace = ItemNamespace
                                   };
            item.Entities.Add(new EntityItemType(@"path", dirName));
            item.Entities.Add(new EntityItemType(@"filename", StatusEnumeration.notcollected)
            {
                XsiNil = true
            });
            return new List<ItemType> { item };
        }

        /// <summary>
        /// Turns the compiled expression's result into strings according to its static return type.
        /// Any exception thrown here is caught by CreateFileItems and becomes an error item.
        /// </summary>
        public List<string> Evaluate(XPathNavigator navigator)
        {
            var result = new List<string>();

            switch (_xpath.ReturnType)
            {
                case XPathResultType.Number:
                    // Invariant culture keeps the decimal point fixed: count(//a) over three
                    // elements gives "3", and 0.5 gives "0.5" regardless of the machine's locale.
                    result.Add(((double)navigator.Evaluate(_xpath)).ToString(CultureInfo.InvariantCulture));
                    break;
                case XPathResultType.NodeSet:
                    XPathNodeIterator iterator = navigator.Select(_xpath);
                    while (iterator.MoveNext())
                    {
                        // Only text and attribute nodes are allowed, and the first node of any
                        // other type aborts the whole evaluation, so "//b/text()" yields values
                        // while "//b" throws.
                        if (iterator.Current.NodeType != XPathNodeType.Text && iterator.Current.NodeType != XPathNodeType.Attribute)
                            throw new Exception(
                                "Invalid xpath specified. An xpath expression is only allowed to select text nodes or attributes from a document.");
                        // XPathNavigator.ToString gives the node's string value, so for an
                        // attribute it returns the attribute text.
                        result.Add(iterator.Current.ToString());
                    }
                    break;
                case XPathResultType.Boolean:
                    // A boolean result is formatted by bool.ToString, giving "True" or "False".
                    result.Add(navigator.Evaluate(_xpath).ToString());
                    break;
                case XPathResultType.String:
                    result.Add(navigator.Evaluate(_xpath).ToString());
                    break;
                // Any return type that is not number, node-set, boolean or string is rejected, for
                // example XPathResultType.Any from an expression whose type cannot be known at
                // compile time.
                default:
                    throw new Exception(
                        "Invalid xpath object type was specified. An xpath object must be of type boolean, number, string, or node-set.");
            }
            return result;
        }
    }
}
