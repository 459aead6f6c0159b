/*
 * Exposes static operations that turn agent jobs into XML replies: the machine UUID and network
 * parameters from the system-info crawler, a full inventory, a fixation run, and OVAL definition
 * evaluation from either a file on disk or in-memory XML. Each method is independent and shares
 * only the logger and the two directories resolved once when the type loads. Inventory failures
 * are absorbed into an empty Inventory element. A missing fixation block and OVAL evaluation
 * errors reach the caller instead, the evaluation errors after being logged.
 */
using Check.R.Agent.Shared;
using Check.R.Agent.Shared.Utils;
using Check.R.Crawlers.Fix;
using Check.R.Crawlers.SystemInfoLib;
using NLog;
using Scap.Api;
using Scap.Bridge;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Targets;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Check.R.Agent
{
    public class AgentProcessor
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Folder holding the executing assembly; relative definition and variable file paths in
        /// ExecStrip are resolved against it.
        /// </summary>
        static readonly string RootDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Schema folder under the machine-wide application data directory, handed to every
        /// DefinitionEvaluator through Ns.
        /// </summary>
        static readonly string XsdDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "LORMENEX-SOFT",
            "RedCheckAgent",
            "Xsd");

        public static XElement GetMachineUuid()
        {
            return new XElement("UUID", SysInfoRetriever.GetMachineUuid());
        }

        public static XElement GetNetworkParameters()
        {
            var xdoc = SysInfoRetriever.RetrieveNetworkParameters();
            // The crawler returns an XmlDocument; reading it through an XmlNodeReader turns it
            // into a detached LINQ to XML tree.
            return XElement.Load(new XmlNodeReader(xdoc));
        }

        public static XElement GetSystemInfo(XElement xJob, int jobId)
        {
            Logger.Info($"GetSystemInfo | JOB: {jobId}");

            // Wraps the job element in a document so it can be converted to the XmlDocument form
            // the crawler accepts.
            var doc = new XDocument(xJob);

            XmlDocument root;

            try
            {
                root = new SysInfoRetriever().RetrieveAll(doc.ToXmlDocument());
            }
            catch (Exception ex)
            {
                // A crawler failure and a load failure both yield an empty Inventory element, so
                // callers cannot tell an error from an inventory with no data except through the
                // log.
                Logger.Error(ex, "Error during GetSystemInfo from crawler");
                return new XElement("Inventory");
            }

            try
            {
                var xroot = XElement.Load(new XmlNodeReader(root));

                // The cleanup is applied in place to the converted tree, so the element returned
                // is the sanitized one.
                xroot.Sanitize();
                return xroot;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error during load results from inventory results");
                return new XElement("Inventory");
            }
        }

        public static XElement Fixate(XElement xJob, int jobId)
        {
            Logger.Info($"Fixate | JOB: {xJob}");

            var xFixation = xJob.Element("fixation");

            // A missing fixation child is a caller error and, unlike inventory failures, is thrown
            // rather than mapped to an empty result.
            if (xFixation == null)
                throw new ArgumentException("Job parameters' XML does not contain fixation block.");

            var fixParams = xFixation.ToFixationParameters();
            var result = FileSystemAndRegistryFixationExecutor.New.Fixate(fixParams);

            return result.ToXml();
        }

        public static XElement ExecStrip(string defFilePath, string extVarFilePath)
        {
            Logger.Info("EXECOVALSTRIP | OVALFILEPATH: \"{0}\" | EXTNLVAR: \"{1}\"",
                defFilePath, !string.IsNullOrEmpty(extVarFilePath) ? extVarFilePath : string.Empty);

            // Path.Combine returns defFilePath unchanged when it is already rooted, so absolute
            // paths bypass RootDir.
            var absoluteDefPath = Path.Combine(RootDir, defFilePath);

            // The results element carries the path exactly as given, not the resolved one, so the
            // caller can match it to its request.
            var rez = new XElement("ovalresults",
                new XAttribute("stripFilePath", defFilePath));

            try
            {
                var evaluator = new DefinitionEvaluator(new Ns(XsdDir))
                {
                    Validator =
                    {
                        SuppressWarnings = true
                    }
                };

                // An empty or null variable path falls back to "external-variables.xml" in
                // RootDir.
                if (string.IsNullOrEmpty(extVarFilePath))
                {
                    evaluator.Load(absoluteDefPath, null, ValidationKind.Transform, Path.Combine(RootDir, "external-variables.xml"), "oval-directives.xml");
                }
                else
                {
                    evaluator.Load(absoluteDefPath, null, ValidationKind.Transform, Path.Combine(RootDir, extVarFilePath), "oval-directives.xml");
                }

                var definitionResults = evaluator.Evaluate();

                var doc = evaluator.GetOvalResultsDocument(null);
                // The saved results file name is prefixed with the lower-cased definition file
                // name, e.g. "Defs/Win10.xml" gives "win10".
                doc.FileNamePrefix = Path.GetFileNameWithoutExtension(defFilePath).ToLower();

                doc.Save();

                // Each evaluated definition becomes one child, giving ROOT/ovalresults/definition
                // with definition_id and result attributes.
                foreach (var definitionId in definitionResults.Keys)
                {
                    rez.Add(new XElement("definition",
                        new XAttribute("definition_id", definitionId),
                        new XAttribute("result", definitionResults[definitionId])));
                }

                return new XElement("ROOT", rez);
            }
            catch (Exception ex)
            {
                // The failure is logged with the file path and rethrown with its original stack.
                Logger.Error(ex, $"Error executing OVAL file: {defFilePath}.");
                throw;
            }
        }

        /// <summary>
        /// Takes the definitions and optional external variables as XML elements rather than file
        /// paths. It can also write system-characteristics, results and HTML files to a shared
        /// output folder and reports their paths back.
        /// </summary>
        public static XElement ExecStripEx(XElement xDefinition, XElement xExtVar, string ovalStripName, bool isInventory, bool saveScScheme, bool saveResults, bool saveHtmlResults)
        {
            Logger.Info("EXECOVALSTRIPEX | OVALSTRIPNAME: \"{0}\"", ovalStripName);

            var rez = new XElement("ovalresults",
                new XAttribute("stripName", ovalStripName));

            try
            {
                // xExtVar may be null; the loader then gets no variables reader.
                var doc = OvalDocument.Load(
                    xDefinition.CreateReader(),
                    xExtVar?.CreateReader(),
                    "oval-directives.xml");

                // Unlike ExecStrip, the engine here has standard output enabled through its flags.
                var evaluator = new DefinitionEvaluator(new Ns(XsdDir))
                {
                    Validator =
                    {
                        SuppressWarnings = true
                    },
                    Options = new EngineOptions
                    {
                        Flags = EngineFlag.EnableStdOutput
                    }
                };

                evaluator.Load(doc, null);

                var definitionResults = evaluator.Evaluate();

                // Collecting the schema is best effort: if building the results document fails,
                // the error is logged and schemes stays empty while definition results are still
                // returned.
                var xsd = new XElement("schemes");

                try
                {
                    var ovres = evaluator.GetOvalResultsDocument(null, true);
                    xsd.Add(ovres.SchemaDocument);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Unable to save non-source results on agent.");
                }

                var xschsave = new XElement("SAVE_PATHS");

                try
                {
                    var di = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LORMENEX-SOFT\RedCheckAgent\OutputSchemes"));
                    // A fresh GUID per call keeps runs from sharing file names; the suffix marks
                    // inventory versus data, e.g. "<guid>-inventory-results.xml".
                    var fileName = Guid.NewGuid().ToString() + (isInventory ? "-inventory" : "-data");

                    var scPath = Path.Combine(di.FullName, fileName + "-system-characteristics.xml");
                    var resPath = Path.Combine(di.FullName, fileName + "-results.xml");
                    var htmlResPath = Path.Combine(di.FullName, fileName + "-results.html");

                    if (saveScScheme)
                    {
                        evaluator.GetOvalScDocument(null).Save(scPath);
                        xschsave.Add(new XElement("SC", scPath));
                    }

                    if (saveResults)
                    {
                        var ovres = evaluator.GetOvalResultsDocument(null);
                        ovres.Save(resPath);
                        xschsave.Add(new XElement("RES", resPath));

                        // HTML output is nested under saveResults, so saveHtmlResults alone writes
                        // nothing.
                        if (saveHtmlResults)
                        {
                            ovres.Save(htmlResPath, true);
                            xschsave.Add(new XElement("HTML", htmlResPath));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Saving files is also best effort; paths added to SAVE_PATHS before a failure
                    // stay in the reply even though later files were not written.
                    Logger.Error(ex, "Unable to save temporary sc or results file on agent.");
                }


                foreach (var definitionId in definitionResults.Keys)
                {
                    rez.Add(new XElement("definition",
                        new XAttribute("definition_id", definitionId),
                        new XAttribute("result", definitionResults[definitionId])));
                }

                // The reply combines definition results, any collected schema documents and the
                // list of written file paths.
                return new XElement("ROOT", rez, xsd, xschsave);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Error executing oval profile: {ovalStripName}.");
                throw;
            }
        }

        /// <summary>
        /// Builds an external OVAL variable of the given datatype, copying the array's values into
        /// a new list.
        /// </summary>
        static VariableType GenExtOvalVar(string id, DatatypeEnumeration datatype, string[] values)
        {
            var result = new VariableType();
            result.Id = id;
            result.Type = VariableTypeEnumeration.External;
            result.Datatype = datatype;
            result.Values = new List<string>(values);

            return result;
        }
    }
}
