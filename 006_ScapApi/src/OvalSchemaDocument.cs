/*
 * Wraps a generated OVAL results or system characteristics XML tree, sanitizes and
 * schema-validates it on construction, and saves it as XML or, for results, as HTML. The root
 * element name sets the kind, and the kind decides the default file names and whether an HTML
 * transform is allowed; any other root leaves the kind unknown.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Xml.Schema;
using NLog;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Schema;
using static Scap.Bridge.Assistant;


namespace Scap.Api
{
    public class OvalSchemaDocument
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// True for oval_results, false for oval_system_characteristics, null for any other root.
        /// </summary>
        private bool? _isOvalResultsScheme;
        public string SaveDirectory { get; set; } = Path.Combine(GetWorkingDirectory(), "OutputSchemes");

        public OvalSchemaDocument(XElement document, Ns nsInstance)
        {
            SchemaDocument = document;
            SchemaDocument.Sanitize();

            var validator = new Validator(nsInstance) { SuppressWarnings = false };
            switch (SchemaDocument.Name.LocalName)
            {
                case "oval_results":
                    _isOvalResultsScheme = true;
                    break;
                case "oval_system_characteristics":
                    _isOvalResultsScheme = false;
                    break;
            }

            // Schema validation failures are recorded in ValidationError, Message and StackMessage
            // instead of being thrown, so the document can still be saved; other exceptions
            // propagate.
            try
            {
                using (var reader = SchemaDocument.CreateReader())
                {
                    validator.Validate(reader);
                }
            }
            catch (XmlSchemaValidationException ex)
            {
                ValidationError = true;
                Message = ex.Message;
                StackMessage = ex.ToString();
            }
        }

        public string Message { get; private set; }
        public string StackMessage { get; private set; }
        public XElement SchemaDocument { get; private set; }
        public bool ValidationError { get; private set; }
        public string FileNamePrefix { get; set; }

        /// <summary>
        /// Returns false with a null result for system characteristics or unknown documents, and
        /// when the transform throws.
        /// </summary>
        public bool TryTransformToHtmlString(out string result)
        {
            if (!_isOvalResultsScheme.HasValue || !_isOvalResultsScheme.Value)
            {
                result = null;
                return false;
            }

            try
            {
                result = XmlTransformer.TransformToHtmlString(SchemaDocument);
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Writes to the given path without checking the document kind. A bare file name yields an
        /// empty directory name, which CreateOutputDirIfNothing skips.
        /// </summary>
        public void Save(string path, bool toHtml = false)
        {
            CreateOutputDirIfNothing(Path.GetDirectoryName(path));
            if (toHtml)
            {
                File.WriteAllText(path, XmlTransformer.TransformToHtmlString(SchemaDocument));
            }
            else
            {
                SchemaDocument.Save(path);
            }
        }

        /// <summary>
        /// Saves data to working directory.
        /// </summary>
        /// <returns>Saved file path.</returns>
        public string Save(bool toHtml = false)
        {
            CreateOutputDirIfNothing(SaveDirectory);
            if (!_isOvalResultsScheme.HasValue)
                throw new Exception("Unknown output scheme detected.");

            // For example, FileNamePrefix "host1" gives host1-results.xml or
            // host1-system-characteristics.xml under SaveDirectory; with no prefix, results.xml or
            // system-characteristics.xml.
            var filePath = _isOvalResultsScheme.Value
                ? Path.Combine(SaveDirectory, string.IsNullOrEmpty(FileNamePrefix)? "results.xml" : FileNamePrefix + "-results.xml")
                : Path.Combine(SaveDirectory, string.IsNullOrEmpty(FileNamePrefix) ? "system-characteristics.xml" : FileNamePrefix + "-system-characteristics.xml");

            // toHtml is ignored for system characteristics, which are then saved as XML.
            if (_isOvalResultsScheme.Value && toHtml)
            {
                filePath = Path.Combine(SaveDirectory, string.IsNullOrEmpty(FileNamePrefix) ? "results.html" : FileNamePrefix + "-results.html");
                File.WriteAllText(filePath, XmlTransformer.TransformToHtmlString(SchemaDocument));
            }
            else
            {
                // Overwrites any existing file and writes UTF-8.
                using (TextWriter tw = new StreamWriter(filePath, false, Encoding.UTF8))
                {
                    SchemaDocument.Save(tw);
                }
            }

            return filePath;
        }

        public static void CreateOutputDirIfNothing(string dir)
        {
            if (string.IsNullOrEmpty(dir))
                return;
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }
    }
}
