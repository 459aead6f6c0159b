/*
 * Loads a cached oval_system_characteristics document into lookup tables of objects by id and
 * items by id. Read then rebuilds one object's record and items from those tables, storing each
 * item once through the caller's callback. The static Write builds a new document from collected
 * records and items, and GetSystemInfo describes this machine when no cached system_info is used.
 * Collector builds an instance per run when the OVAL document carries a cached document, calls
 * Read per object, and calls Write when the output is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using NLog;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Executable;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;

namespace Scap.Logic
{
    /// <summary>
    /// Reads the collected objects and items of a cached oval_system_characteristics document, and
    /// writes that document. Elements are matched by local name, so a cache without namespaces
    /// reads as well.
    /// </summary>
    internal class SystemCharacteristicsXml
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly XNamespace Sc = Ns.OvalSc;

        /// <summary>
        /// Object elements by id; of duplicate ids the first element wins.
        /// </summary>
        private readonly Dictionary<string, XElement> _objects;
        private readonly Dictionary<int, XElement> _items;
        /// <summary>Cached item id to the stored item.</summary>
        private readonly Dictionary<int, ItemType> _read = new Dictionary<int, ItemType>();

        public SystemCharacteristicsXml(XElement sc)
        {
            // Children looks only at direct children of the root, so sections nested deeper are
            // not found.
            _objects = Children(sc, "collected_objects").Where(o => o.Name.LocalName == "object")
                                                         .GroupBy(o => (string)o.Attribute("id")).ToDictionary(g => g.Key, g => g.First());
            // Every direct child of system_data is taken as an item; a missing or non-numeric id
            // attribute makes the int cast throw, so the constructor fails.
            _items = Children(sc, "system_data").GroupBy(i => (int)i.Attribute("id")).ToDictionary(g => g.Key, g => g.First());
            var info = sc.Elements().FirstOrDefault(e => e.Name.LocalName == "system_info");
            // The copy puts unqualified elements into the SC namespace, so Write can embed it
            // directly.
            SystemInfo = info == null ? null : ToScNamespace(info);
        }

        /// <summary>The cached system_info, in the SC namespace.</summary>
        public XElement SystemInfo { get; }

        /// <summary>
        /// Fills the collected object from the cache and returns its items, stored through addItem.
        /// An object the cache lacks is not collected.
        /// </summary>
        public List<ItemType> Read(ObjectType obj, CollectedObjectType collected, Func<ItemType, ItemType> addItem)
        {
            var items = new List<ItemType>();
            if (!_objects.TryGetValue(obj.Id, out var element))
            {
                collected.Flag = FlagEnumeration.NotCollected;
                collected.Messages.Add(new MessageType
                {
                    Level = MessageLevelEnumeration.Warning,
                    Value = "The object is not in the system characteristics."
                });
                return items;
            }
            // A missing or unknown flag token reads as Error.
            collected.Flag = Parse((string)element.Attribute("flag"), FlagEnumeration.Error);
            foreach (var child in element.Elements())
            {
                // Children other than these three are ignored.
                switch (child.Name.LocalName)
                {
                    case "message":
                        collected.Messages.Add(ReadMessage(child));
                        break;
                    case "variable_value":
                        collected.VariableValues.Add(new VariableValueType { Id = (string)child.Attribute("variable_id"), Value = child.Value });
                        break;
                    case "reference":
                        var id = (int)child.Attribute("item_ref");
                        if (!_read.TryGetValue(id, out var item))
                        {
                            // A reference to a missing item is logged and skipped; the object
                            // keeps the flag read from the cache.
                            if (!_items.TryGetValue(id, out var itemElement))
                            {
                                Logger.Warn("Item {0} referenced by object {1} is not in the system characteristics.", id, obj.Id);
                                continue;
                            }
                            // addItem may return an already stored equal item, and that instance
                            // is what is remembered and returned.
                            item = addItem(ReadItem(itemElement, Ns.ToSc(obj.Namespace)));
                            _read[id] = item;
                        }
                        items.Add(item);
                        break;
                }
            }
            return items;
        }

        /// <summary>
        /// The whole document: generator, system_info, then collected_objects and system_data when
        /// they have content.
        /// </summary>
        public static XElement Write(XElement systemInfo, IEnumerable<CollectedObjectType> objects, IEnumerable<ItemType> items)
        {
            // The root declares the common, SC and xsi prefixes; item namespace prefixes are added
            // after the items are known.
            var root = new XElement(Sc + "oval_system_characteristics",
                new XAttribute(XNamespace.Xmlns + "oval", Ns.OvalCommon),
                new XAttribute(XNamespace.Xmlns + "oval-sc", Sc),
                new XAttribute(XNamespace.Xmlns + "xsi", Ns.Xsi),
                About.Instance.GetGenerator(Sc),
                systemInfo);

            // A missing version is written as 1, and a null comment attribute is simply left out
            // of the element.
            var objectElements = objects.Select(o => new XElement(Sc + "object",
                new XAttribute("id", o.Id),
                new XAttribute("version", o.Version ?? "1"),
                o.Comment == null ? null : new XAttribute("comment", o.Comment),
                new XAttribute("flag", o.Flag.GetNameOrDescription()),
                o.Messages.Select(WriteMessage),
                o.VariableValues.Select(v => new XElement(Sc + "variable_value", new XAttribute("variable_id", v.Id), v.Value)),
                o.References.Select(r => new XElement(Sc + "reference", new XAttribute("item_ref", r.ItemRef))))).ToList();
            // Empty sections are left out of the document.
            if (objectElements.Count > 0)
                root.Add(new XElement(Sc + "collected_objects", objectElements));

            var itemList = items.ToList();
            if (itemList.Count > 0)
                root.Add(new XElement(Sc + "system_data", itemList.Select(WriteItem)));

            // One prefix declaration per distinct item namespace; items without a namespace count
            // as independent, as in WriteItem.
            foreach (var ns in itemList.Select(i => i.Namespace ?? Ns.IndSc).Distinct())
                root.Add(new XAttribute(XNamespace.Xmlns + Prefix(ns), ns));
            return root;
        }

        /// <summary>
        /// The system_info of this machine: OS, architecture, host name and the addresses of the
        /// active interfaces. A target's address replaces this machine's host name.
        /// </summary>
        public static XElement GetSystemInfo(ScapTarget target)
        {
            // When the interfaces cannot be read, the warning is logged and the element stays
            // empty.
            var interfaces = new XElement(Sc + "interfaces");
            try
            {
                // Only interfaces that are up and are not loopback are listed.
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up &&
                                                                                         n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    // The MAC bytes become two-digit hex joined by dashes, for example
                    // 00-1A-2B-3C-4D-5E.
                    var mac = string.Join("-", ni.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                    // One interface element per IPv4 or IPv6 address, each carrying the
                    // interface's name and MAC.
                    foreach (var address in ni.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork ||
                                                                                             a.Address.AddressFamily == AddressFamily.InterNetworkV6))
                    {
                        interfaces.Add(new XElement(Sc + "interface",
                            new XElement(Sc + "interface_name", ni.Name),
                            new XElement(Sc + "ip_address", address.Address.ToString()),
                            new XElement(Sc + "mac_address", mac)));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "The network interfaces could not be read.");
            }

            string hostName;
            try
            {
                // When the DNS host name cannot be read, the machine name is used instead.
                hostName = Dns.GetHostName();
            }
            catch (Exception)
            {
                hostName = Environment.MachineName;
            }

            // X64 is written as x86_64; any other architecture is written as its lowercased enum
            // name, for example Arm64 as arm64.
            var architecture = RuntimeInformation.OSArchitecture;
            return new XElement(Sc + "system_info",
                new XElement(Sc + "os_name", RuntimeInformation.OSDescription.Trim()),
                new XElement(Sc + "os_version", Environment.OSVersion.Version.ToString()),
                new XElement(Sc + "architecture", architecture == Architecture.X64 ? "x86_64" : architecture.ToString().ToLowerInvariant()),
                new XElement(Sc + "primary_host_name", target?.Address ?? hostName),
                interfaces);
        }

        private static XElement WriteItem(ItemType item)
        {
            // Items without a namespace are written in the independent SC namespace.
            var ns = item.Namespace ?? Ns.IndSc;
            return new XElement(ns + item.Name,
                new XAttribute("id", item.Id),
                item.Status == StatusEnumeration.Exists ? null : new XAttribute("status", item.Status.GetNameOrDescription()),
                item.Messages.Select(WriteMessage),
                item.Entities.Select(e => new XElement(ns + e.Name,
                    DataAttributes(e, e.Fields.Count > 0 ? DatatypeEnumeration.Record : e.DataType),
                    e.XsiNil ? new XAttribute(Ns.Xsi + "nil", "true") : null,
                    e.Fields.Count > 0
                        ? e.Fields.Select(f => new XElement(Sc + "field", new XAttribute("name", f.Name), DataAttributes(f, f.DataType), f.Value))
                        : (object)e.Value)));
        }

        /// <summary>
        /// The datatype, status and mask attributes, each left out at its default.
        /// </summary>
        private static IEnumerable<XAttribute> DataAttributes(EntityAttributeGroup data, DatatypeEnumeration datatype)
        {
            // Each attribute is written only when it differs from the value ReadAttributes takes
            // for a missing attribute, so a read-write round trip keeps the values.
            if (datatype != DatatypeEnumeration.String)
                yield return new XAttribute("datatype", datatype.GetNameOrDescription());
            if (data.Status != StatusEnumeration.Exists)
                yield return new XAttribute("status", data.Status.GetNameOrDescription());
            if (data.Mask)
                yield return new XAttribute("mask", "true");
        }

        private static XElement WriteMessage(MessageType message)
        {
            return new XElement(Sc + "message", new XAttribute("level", message.Level.GetNameOrDescription()), message.Value);
        }

        private static MessageType ReadMessage(XElement element)
        {
            // A missing or unknown level reads as Info.
            return new MessageType { Level = Parse((string)element.Attribute("level"), MessageLevelEnumeration.Info), Value = element.Value };
        }

        /// <summary>
        /// An item of the cache; one without a namespace takes the SC namespace of its object.
        /// </summary>
        private static ItemType ReadItem(XElement element, XNamespace objectNamespace)
        {
            // Duplicate names are allowed, since an item may repeat an entity name.
            var item = new ItemType
            {
                Name = element.Name.LocalName,
                Namespace = element.Name.Namespace == XNamespace.None ? objectNamespace : element.Name.Namespace,
                Status = Parse((string)element.Attribute("status"), StatusEnumeration.Exists),
                Entities = { AllowDuplicateName = true }
            };
            foreach (var child in element.Elements())
            {
                // Only a message in the SC namespace or in no namespace is read as a message;
                // every other child element becomes an entity.
                if (child.Name.LocalName == "message" && (child.Name.Namespace == Sc || child.Name.Namespace == XNamespace.None))
                {
                    item.Messages.Add(ReadMessage(child));
                    continue;
                }
                // An element with child elements is a record, so its value is null and its
                // children become fields.
                var entity = new EntityItemType(child.Name.LocalName, child.HasElements ? null : child.Value)
                {
                    XsiNil = (bool?)child.Attribute(Ns.Xsi + "nil") ?? false,
                    Fields = { AllowDuplicateName = true }
                };
                ReadAttributes(child, entity);
                // Each child element of the entity becomes a field named by its name attribute,
                // whatever the child element's own name.
                foreach (var field in child.Elements())
                {
                    var itemField = new ItemFieldType { Name = (string)field.Attribute("name"), Value = field.Value };
                    ReadAttributes(field, itemField);
                    entity.Fields.Add(itemField);
                }
                item.Entities.Add(entity);
            }
            return item;
        }

        private static void ReadAttributes(XElement element, EntityAttributeGroup data)
        {
            // A missing attribute takes the default that DataAttributes leaves unwritten.
            data.DataType = Parse((string)element.Attribute("datatype"), DatatypeEnumeration.String);
            data.Status = Parse((string)element.Attribute("status"), StatusEnumeration.Exists);
            data.Mask = (bool?)element.Attribute("mask") ?? false;
        }

        /// <summary>
        /// The member whose OVAL token is the text; the default when the text is absent or unknown.
        /// </summary>
        private static T Parse<T>(string token, T fallback) where T : struct, Enum
        {
            if (token == null)
                return fallback;
            // Each enum member's OVAL token is compared with the text, and the first match wins.
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (value.GetNameOrDescription() == token)
                    return value;
            }
            return fallback;
        }

        private static IEnumerable<XElement> Children(XElement root, string section)
        {
            // All children of every section with that local name, whatever its namespace.
            return root.Elements().Where(e => e.Name.LocalName == section).SelectMany(e => e.Elements());
        }

        /// <summary>
        /// A copy whose elements without a namespace are put in the SC namespace.
        /// </summary>
        private static XElement ToScNamespace(XElement element)
        {
            // Namespace declarations are dropped so the copy does not carry the cache's prefixes
            // into the new document; children are converted recursively.
            return new XElement(element.Name.Namespace == XNamespace.None ? Sc + element.Name.LocalName : element.Name,
                element.Attributes().Where(a => !a.IsNamespaceDeclaration),
                element.Nodes().Select(n => n is XElement e ? ToScNamespace(e) : n));
        }

        /// <summary>
        /// The prefix of an item namespace, e.g. ind-sc for ...#independent.
        /// </summary>
        private static string Prefix(XNamespace ns)
        {
            // The prefix is built from the text after the last hash, so a namespace ending in
            // #windows gives win-sc, one ending in #linux gives linux-sc, and one with no hash
            // gives item-sc.
            var hash = ns.NamespaceName.LastIndexOf('#');
            var family = hash < 0 ? "item" : ns.NamespaceName.Substring(hash + 1);
            return (family == "independent" ? "ind" : family == "windows" ? "win" : family) + "-sc";
        }
    }
}
