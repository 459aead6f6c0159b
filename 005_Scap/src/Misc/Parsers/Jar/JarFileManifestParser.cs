using System;
using System.Collections.Generic;
using System.IO;

namespace Scap.Misc.Parsers.Jar
{
    /// <summary>
    /// Parses the main section of a JAR manifest (META-INF/MANIFEST.MF): "Name: value" lines, where a
    /// line starting with one space continues the one before, up to the first blank line. The
    /// per-entry sections after it are not read.
    /// </summary>
    internal class JarFileManifestParser
    {
        /// <summary>
        /// The main attributes; names are matched ignoring case, as the JAR specification says.
        /// </summary>
        public IDictionary<string, string> Interpret(string manifestText)
        {
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string name = null;
            var reader = new StringReader(manifestText);
            for (var line = reader.ReadLine(); line != null && line.Length > 0; line = reader.ReadLine())
            {
                if (line[0] == ' ' && name != null)
                {
                    attributes[name] += line.Substring(1);
                    continue;
                }
                var colon = line.IndexOf(": ", StringComparison.Ordinal);
                if (colon <= 0)
                {
                    throw new FormatException("Invalid manifest line \"" + line + "\".");
                }
                name = line.Substring(0, colon);
                attributes[name] = line.Substring(colon + 2);
            }
            return attributes;
        }
    }
}
