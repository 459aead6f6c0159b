using System.Collections.Generic;
using System.Xml.Linq;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Misc.Parsers.Jar
{
    /// <summary>
    /// A .jar file found on disk, with the version read from its name and its manifest.
    /// </summary>
    internal class JarFile
    {
        public JarFile(string fullName, string directory, string name)
        {
            FullName = fullName;
            Directory = directory;
            Name = name;
        }

        public string FullName { get; }

        public string Directory { get; }

        public string Name { get; }

        /// <summary>
        /// Null when the file name holds no version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The main manifest attributes; null when the archive has no manifest or could not be read.
        /// </summary>
        public IDictionary<string, string> Manifest { get; set; }

        /// <summary>
        /// The item: filepath, path, filename, version (from the name) and manifest, a record with one
        /// field per main attribute under its lower-case name (e.g. implementation-version).
        /// </summary>
        public ItemType ToItem(string itemName, XNamespace ns)
        {
            var item = new ItemType { Name = itemName, Namespace = ns, Status = StatusEnumeration.Exists };
            item.Entities.Add(new EntityItemType("filepath", FullName));
            item.Entities.Add(new EntityItemType("path", Directory));
            item.Entities.Add(new EntityItemType("filename", Name));
            item.Entities.Add(Version != null
                ? new EntityItemType("version", Version, DatatypeEnumeration.Version)
                : new EntityItemType("version", StatusEnumeration.DoesNotExist, DatatypeEnumeration.Version));
            if (Manifest == null)
            {
                item.Entities.Add(new EntityItemType("manifest", StatusEnumeration.DoesNotExist, DatatypeEnumeration.Record));
                return item;
            }
            var manifest = new EntityItemType("manifest") { DataType = DatatypeEnumeration.Record };
            foreach (var attribute in Manifest)
            {
                manifest.Fields.Add(new ItemFieldType { Name = attribute.Key.ToLowerInvariant(), Value = attribute.Value });
            }
            item.Entities.Add(manifest);
            return item;
        }
    }
}
