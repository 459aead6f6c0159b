using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Check.R.Crawlers.Fix
{
    /// <summary>
    /// What one fixation records: file-system paths to hash and registry keys whose values are read.
    /// </summary>
    public class FixationParameters
    {
        public List<PathParameter> Paths { get; } = new List<PathParameter>();
        public List<string> RegistryKeys { get; } = new List<string>();
    }

    /// <summary>
    /// A file, or a folder whose files matching Mask (default "*") are hashed; Recursive takes in
    /// the files of every subfolder too. Algorithm is a name known to HasherFactory.
    /// </summary>
    public class PathParameter
    {
        public string Path { get; set; }
        public string Algorithm { get; set; }
        public string Mask { get; set; }
        public bool Recursive { get; set; }
    }

    public static class FixationParametersExtensions
    {
        /// <summary>
        /// Reads &lt;path path="" algorithm="" [mask=""] [recursive="true"]/&gt; and &lt;key path=""/&gt;
        /// children of a fixation element; other children are ignored. A missing attribute reads
        /// as empty, so the entry is reported as not found or unknown rather than thrown on.
        /// </summary>
        public static FixationParameters ToFixationParameters(this XElement xFixation)
        {
            var parameters = new FixationParameters();

            parameters.Paths.AddRange(xFixation.Elements("path").Select(x => new PathParameter
            {
                Path = (string)x.Attribute("path") ?? string.Empty,
                Algorithm = (string)x.Attribute("algorithm") ?? string.Empty,
                Mask = (string)x.Attribute("mask") ?? "*",
                Recursive = (bool?)x.Attribute("recursive") ?? false
            }));
            parameters.RegistryKeys.AddRange(xFixation.Elements("key").Select(x => (string)x.Attribute("path") ?? string.Empty));

            return parameters;
        }
    }
}
