using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Check.R.Agent.Shared
{
    /// <summary>
    /// The GetAgentInformation reply: the agent version and what its fixation supports.
    /// </summary>
    public class AgentInformation
    {
        public string Version { get; set; }
        public int FixationVersion { get; set; }
        public Fixation Fixation { get; set; }

        /// <summary>
        /// &lt;AgentInformation Version FixationVersion&gt;&lt;Fixation Version&gt;
        /// &lt;SupportedChecksums&gt;&lt;Checksum&gt;MD5&lt;/Checksum&gt;...
        /// </summary>
        public XElement ToXElement()
        {
            return new XElement("AgentInformation",
                new XAttribute("Version", Version ?? string.Empty),
                new XAttribute("FixationVersion", FixationVersion),
                Fixation?.ToXElement());
        }
    }

    /// <summary>
    /// The fixation format version and the hash algorithm names a Fixate job may ask for.
    /// </summary>
    public class Fixation
    {
        public int Version { get; set; }
        public List<string> SupportedChecksums { get; set; } = new List<string>();

        public XElement ToXElement()
        {
            return new XElement("Fixation",
                new XAttribute("Version", Version),
                new XElement("SupportedChecksums",
                    SupportedChecksums.Select(c => new XElement("Checksum", c))));
        }
    }
}
