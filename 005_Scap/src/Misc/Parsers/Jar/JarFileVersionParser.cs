using System.Linq;
using System.Text.RegularExpressions;

namespace Scap.Misc.Parsers.Jar
{
    /// <summary>
    /// Reads the version from a .jar file name in the Maven layout "artifact-version[-classifier].jar".
    /// </summary>
    internal class JarFileVersionParser
    {
        private static readonly Regex Leading = new Regex(@"^\d+(\.\d+)*");

        /// <summary>
        /// The version is the last hyphen-separated part that starts with a dotted number, else the last
        /// part that starts with a digit: "log4j-1.2-api-2.17.1.jar" gives 2.17.1, "guava-31.1-jre.jar"
        /// 31.1, "spring-core-5.3.20.RELEASE.jar" 5.3.20. Null when no part starts with a digit.
        /// </summary>
        public string Interpret(string fileName)
        {
            var name = fileName.EndsWith(".jar", System.StringComparison.OrdinalIgnoreCase) ? fileName.Substring(0, fileName.Length - 4) : fileName;
            var versions = name.Split('-').Skip(1).Select(p => Leading.Match(p).Value).Where(v => v.Length > 0).ToList();
            return versions.LastOrDefault(v => v.Contains('.')) ?? versions.LastOrDefault();
        }
    }
}
