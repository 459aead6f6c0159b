using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace Scap.Bridge.Oval.Schema
{
    /// <summary>
    /// Renders OVAL documents for people.
    /// </summary>
    public static class XmlTransformer
    {
        private static readonly Lazy<XslCompiledTransform> ResultsTransform = new Lazy<XslCompiledTransform>(() =>
        {
            var transform = new XslCompiledTransform();
            using (var stream = typeof(XmlTransformer).Assembly.GetManifestResourceStream("Scap.Bridge.Oval.Schema.results.xslt"))
            using (var reader = XmlReader.Create(stream))
            {
                transform.Load(reader);
            }
            return transform;
        });

        /// <summary>
        /// Renders an oval_results document as an HTML page with one table of definition results (id,
        /// class, title, result) and one of test results, per system.
        /// </summary>
        public static string TransformToHtmlString(XElement document)
        {
            using (var writer = new Utf8StringWriter())
            {
                using (var reader = document.CreateReader())
                {
                    ResultsTransform.Value.Transform(reader, null, writer);
                }
                return writer.ToString();
            }
        }

        /// <summary>
        /// The page's charset meta then says utf-8, the encoding callers write the string in.
        /// </summary>
        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
