using System.Xml;
using System.Xml.Linq;

namespace Check.R.Agent.Shared.Utils
{
    public static class XmlExtensions
    {
        /// <summary>
        /// A DOM copy of the document, for code that takes an XmlDocument.
        /// </summary>
        public static XmlDocument ToXmlDocument(this XDocument document)
        {
            var result = new XmlDocument();
            using (var reader = document.CreateReader())
                result.Load(reader);
            return result;
        }
    }
}
