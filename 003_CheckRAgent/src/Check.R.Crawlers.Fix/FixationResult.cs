using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// The recorded state: one FileFixation per hashed file or failed path entry, one KeyFixation
    /// per registry key.
    /// </summary>
    public class FixationResult
    {
        public List<FileFixation> Files { get; } = new List<FileFixation>();
        public List<KeyFixation> Keys { get; } = new List<KeyFixation>();

        /// <summary>
        /// &lt;fixation&gt; with &lt;file path algorithm hash|error/&gt; and
        /// &lt;key path [error]&gt;&lt;value name kind&gt;text&lt;/value&gt;...&lt;/key&gt; children.
        /// </summary>
        public XElement ToXml()
        {
            return new XElement("fixation",
                Files.Select(f => new XElement("file",
                    new XAttribute("path", f.Path),
                    new XAttribute("algorithm", f.Algorithm),
                    f.Hash == null ? null : new XAttribute("hash", f.Hash),
                    f.Error == null ? null : new XAttribute("error", f.Error))),
                Keys.Select(k => new XElement("key",
                    new XAttribute("path", k.Path),
                    k.Error == null ? null : new XAttribute("error", k.Error),
                    k.Values.Select(v => new XElement("value",
                        new XAttribute("name", v.Name), new XAttribute("kind", v.Kind), v.Value)))));
        }
    }

    /// <summary>
    /// Hash is lower-case hex; Error is set instead when the path or the algorithm is unknown or
    /// the file cannot be read.
    /// </summary>
    public class FileFixation
    {
        public string Path { get; set; }
        public string Algorithm { get; set; }
        public string Hash { get; set; }
        public string Error { get; set; }
    }

    public class KeyFixation
    {
        public string Path { get; set; }
        public string Error { get; set; }
        public List<ValueFixation> Values { get; } = new List<ValueFixation>();
    }

    /// <summary>
    /// Kind is the RegistryValueKind name; Value is the data as text (numbers in decimal, binary
    /// data as lower-case hex, multi-strings one per line, environment names unexpanded).
    /// </summary>
    public class ValueFixation
    {
        public string Name { get; set; }
        public string Kind { get; set; }
        public string Value { get; set; }
    }
}
