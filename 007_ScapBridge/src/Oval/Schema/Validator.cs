using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using NLog;

namespace Scap.Bridge.Oval.Schema
{
    /// <summary>
    /// Validates OVAL documents against the XSD schemas (*.xsd) and Schematron rules (*.sch) found in
    /// <see cref="Ns.SchemasPath"/>. A folder without them skips that check with a warning in the log.
    /// </summary>
    public class Validator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Ns _ns;
        private XmlSchemaSet _schemas;

        public Validator(Ns ns)
        {
            _ns = ns;
        }

        /// <summary>
        /// When false, schema warnings (e.g. an element no loaded schema declares) throw like errors.
        /// </summary>
        public bool SuppressWarnings { get; set; }

        /// <summary>
        /// Validates the file against the XSD schemas; throws <see cref="XmlSchemaValidationException"/>.
        /// </summary>
        public void Validate(string path)
        {
            using (var reader = XmlReader.Create(path))
            {
                Validate(reader);
            }
        }

        /// <summary>
        /// Validates the document read from <paramref name="reader"/> against the XSD schemas; throws
        /// <see cref="XmlSchemaValidationException"/> on the first error (or warning).
        /// </summary>
        public void Validate(XmlReader reader)
        {
            var schemas = GetSchemas();
            if (schemas.Count == 0)
            {
                Logger.Warn("No XSD schemas in '{0}': schema validation skipped.", _ns.SchemasPath);
                return;
            }
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = schemas };
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += (sender, e) =>
            {
                if (e.Severity == XmlSeverityType.Warning && SuppressWarnings)
                    return;
                throw e.Exception as XmlSchemaValidationException
                      ?? new XmlSchemaValidationException(e.Message, e.Exception, e.Exception.LineNumber, e.Exception.LinePosition);
            };
            using (var validating = XmlReader.Create(reader, settings))
            {
                while (validating.Read())
                {
                }
            }
        }

        /// <summary>
        /// Checks the file against the Schematron rules: each sch:rule's context is matched anywhere in
        /// the document (first matching rule of a pattern wins), its sch:assert tests must hold and its
        /// sch:report tests must not. Throws <see cref="XmlSchemaValidationException"/> listing them all.
        /// </summary>
        public void ValidateSchematron(string path)
        {
            var files = ListFiles("*.sch");
            if (files.Length == 0)
            {
                Logger.Warn("No Schematron rules in '{0}': Schematron validation skipped.", _ns.SchemasPath);
                return;
            }
            var document = XDocument.Load(path);
            var failures = new List<string>();
            foreach (var schema in files.Select(XDocument.Load))
            {
                var sch = schema.Root.Name.Namespace;
                var nsManager = new XmlNamespaceManager(new NameTable());
                foreach (var ns in schema.Root.Elements(sch + "ns"))
                    nsManager.AddNamespace((string)ns.Attribute("prefix"), (string)ns.Attribute("uri"));
                foreach (var pattern in schema.Root.Descendants(sch + "pattern"))
                {
                    var fired = new HashSet<XObject>();
                    foreach (var rule in pattern.Elements(sch + "rule"))
                    {
                        var contexts = ((IEnumerable<object>)document.XPathEvaluate(ToAbsolute((string)rule.Attribute("context")), nsManager))
                            .Cast<XObject>().Where(fired.Add).ToList();
                        foreach (var check in rule.Elements().Where(e => e.Name == sch + "assert" || e.Name == sch + "report"))
                        {
                            var isAssert = check.Name.LocalName == "assert";
                            foreach (var context in contexts)
                            {
                                var attribute = context as XAttribute;
                                var navigator = (attribute != null ? attribute.Parent : (XNode)context).CreateNavigator();
                                if (attribute != null)
                                    navigator.MoveToAttribute(attribute.Name.LocalName, attribute.Name.NamespaceName);
                                if ((bool)navigator.Evaluate("boolean(" + (string)check.Attribute("test") + ")", nsManager) != isAssert)
                                    failures.Add(Message(check, navigator, nsManager));
                            }
                        }
                    }
                }
            }
            if (failures.Count > 0)
                throw new XmlSchemaValidationException("Schematron validation failed:\n" + string.Join("\n", failures));
        }

        private XmlSchemaSet GetSchemas()
        {
            if (_schemas != null)
                return _schemas;
            var schemas = new XmlSchemaSet { XmlResolver = new XmlUrlResolver() };
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse };
            foreach (var file in ListFiles("*.xsd"))
            {
                // A schema already pulled in by another's xs:import is not added twice.
                var uri = new System.Uri(file).AbsoluteUri;
                if (schemas.Schemas().Cast<XmlSchema>().Any(s => s.SourceUri == uri))
                    continue;
                using (var reader = XmlReader.Create(file, readerSettings))
                {
                    schemas.Add(null, reader);
                }
            }
            schemas.Compile();
            return _schemas = schemas;
        }

        private string[] ListFiles(string pattern)
        {
            return Directory.Exists(_ns.SchemasPath)
                ? Directory.GetFiles(_ns.SchemasPath, pattern).OrderBy(f => f).ToArray()
                : new string[0];
        }

        /// <summary>
        /// Schematron contexts are XSLT match patterns; a relative one matches at any depth.
        /// </summary>
        private static string ToAbsolute(string context)
        {
            return string.Join(" | ", context.Split('|').Select(p => p.Trim()).Select(p => p.StartsWith("/") ? p : "//" + p));
        }

        /// <summary>
        /// The assert's text with sch:name and sch:value-of filled in for the context node.
        /// </summary>
        private static string Message(XElement check, XPathNavigator context, IXmlNamespaceResolver nsManager)
        {
            var text = string.Concat(check.Nodes().Select(n =>
                n is XText t ? t.Value
                : n is XElement e && e.Name == check.Name.Namespace + "name" ? context.Name
                : n is XElement v && v.Name == check.Name.Namespace + "value-of" ? context.Evaluate("string(" + (string)v.Attribute("select") + ")", nsManager).ToString()
                : ""));
            return check.Name.LocalName + " failed at " + context.Name + ": " + string.Join(" ", text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
