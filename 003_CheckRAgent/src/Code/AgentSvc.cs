/*
 * Implements the agent's WCF operations. A new instance serves each call, checks the caller's
 * role, and either answers directly (ping, version information) or parses an XML command and
 * dispatches it to AgentProcessor. Commands that carry an ID attribute run on a worker thread
 * through Run. Run waits on a per-job event kept in a static map, so a CancelFrom call can stop
 * the job, and a configured timeout can also end it. File upload and download resolve every path
 * under the process's current directory and refuse any path that leaves it. The compressed
 * variants wrap the same operations with ZipHelper.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using NLog;
using RedCheck.Security.Legacy;
using Check.R.Agent.Shared;
using Check.R.Agent.ServiceContract;
using Check.R.Crawlers.Fix.Hashing;
using Check.R.Shared;
using Check.R.Shared.Utils;

namespace Check.R.Agent.Code
{
    /// <summary>
    /// A new AgentSvc is created per call, so instance fields such as _jobId live for one request
    /// only, while static fields carry state across calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    internal class AgentSvc : IAgentSvc
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static lock shared by all calls; it makes GetSystemInfo, GetMachineUuid,
        /// GetNetworkParameters and Fixate run one at a time across concurrent requests.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Set from the request's ID attribute in GetDataElements and read by Run and by the
        /// GetSystemInfo and Fixate branches of ProcessCommand.
        /// </summary>
        private int _jobId;
        /// <summary>
        /// One event per job ID, shared across calls: Run waits on it and CancelFrom signals it.
        /// Entries are kept after a job ends and are reused when the same ID runs again.
        /// </summary>
        private static readonly ConcurrentDictionary<int, AutoResetEvent> _ares = new ConcurrentDictionary<int, AutoResetEvent>();

        private const string InvalidCommandUpper = "INVALID COMMAND";

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public XElement GetAgentInformation()
        {
            // Fixation version is 4 both at the top level and inside Fixation; the checksum list
            // holds every hasher registered with HasherFactory at the time of the call.
            var agentInformation = new AgentInformation
            {
                Version = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                FixationVersion = 4,
                Fixation =
                    new Fixation
                    {
                        Version = 4,
                        SupportedChecksums = HasherFactory.GetRegisteredHashers().ToList()
                    }
            };

            return agentInformation.ToXElement();
        }

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public void CancelFrom(int jobId)
        {
            // Waking the waiting Run before its worker finishes makes it throw
            // OperationCanceledException, which GetDataElements turns into a STOPPED element. An
            // ID with no entry in _ares throws KeyNotFoundException.
            _ares[jobId].Set();
        }

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public byte[] Ping()
        {
            Logger.Info("{0} | PING", GetIncomingHostIpAddress());

            var agentGuid = Assistant.GetOrCreateAgentGuid();

            string agentVersion;
            try
            {
                agentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to get agent version.");
                agentVersion = "Unknown version.";
            }

            // The reply is "guid|version" encoded as UTF-16, with "Unknown version." in place of
            // the version when reading the assembly version fails.
            var response = string.Join("|", agentGuid, agentVersion);

            return Encoding.Unicode.GetBytes(response);
        }

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public XElement GetDataElements(string rqst)
        {
            try
            {
                // A null here means an empty, unparsable or COMMAND-less request, and the reason
                // has already been logged.
                var elm = ValidateGetDataElements(rqst);
                if (elm == null)
                {
                    return null;
                }

                var xCommand = elm.Element("COMMAND");
                var xId = xCommand.Attribute("ID");
                var command = xCommand.Value;
                Logger.Info("{0} | COMMAND: {1}.", GetIncomingHostIpAddress(), command);

                // Without an ID the command runs on the calling thread and can be neither
                // cancelled nor timed out.
                if (xId == null)
                {
                    return ProcessCommand(elm, command);
                }

                // A non-numeric ID throws FormatException here, which the catches below do not
                // handle, so it leaves the operation as a fault.
                _jobId = Convert.ToInt32(xId.Value);
                // Runs under Run, keyed by this ID, so that CancelFrom with the same ID can stop
                // it.
                return Run(() => ProcessCommand(elm, command));
            }
            catch (OperationCanceledException)
            {
                return new XElement("STOPPED");
            }
            catch (TimeoutException)
            {
                return new XElement("TIMEOUT");
            }
        }

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public byte[] GetDataElementsCompressed(byte[] rqst)
        {
            Logger.Info("Decompressing request.");

            string decompressedRqst;
            try
            {
                // The pipeline is: decompress with ZipHelper, decode as UTF-8, process, then
                // re-encode the XML text as UTF-8 and compress. A failure in either codec step
                // returns null rather than a fault.
                var bufInflated = ZipHelper.Decompress(rqst);
                decompressedRqst = Encoding.UTF8.GetString(bufInflated);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                return null;
            }

            Logger.Info("Getting data.");
            var response = GetDataElements(decompressedRqst);

            if (response == null)
            {
                Logger.Info("Data is empty. Nothing to compress.");

                return null;
            }

            Logger.Info("Compressing response.");

            try
            {
                var rspBytes = Encoding.UTF8.GetBytes(response.ToString());

                return ZipHelper.Compress(rspBytes);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                return null;
            }
        }

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public void UploadFileEx(string folder, string fileName, byte[] file)
        {
            // Both paths are checked before anything on disk changes, so a folder or name that
            // escapes the current directory throws UnauthorizedAccessException and nothing is
            // created or deleted.
            var workDir = GetPathInside(Environment.CurrentDirectory, folder);
            var filePath = GetPathInside(workDir, fileName);

            // Creates the folder if needed and removes an existing file of the same name, so the
            // write below replaces it.
            PreUploadFile(folder, fileName);

            Logger.Info("{0} | UploadFile | UploadDirectory: {1} | FileName: {2}.", GetIncomingHostIpAddress(), workDir, fileName);

            try
            {
                File.WriteAllBytes(filePath, file);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Error writing file \"{fileName}\" to folder \"{folder}\".");
                throw ex;
            }

            Logger.Info("{0} | UploadFile | UploadDirectory: {1} | FileName: {2} | COMPLETED.", GetIncomingHostIpAddress(), workDir, fileName);
        }

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public byte[] DownloadFile(string folder, string fileName)
        {
            Logger.Info("{0} | DownloadFile | DownloadDirectory: {1} | FileName: {2}.", GetIncomingHostIpAddress(), folder, fileName);

            try
            {
                var downloadDir = GetPathInside(Environment.CurrentDirectory, folder);
                var downloadPath = GetPathInside(downloadDir, fileName);

                var file = File.ReadAllBytes(downloadPath);

                Logger.Info("{0} | DownloadFile | DownloadDirectory: {1} | FileName: {2} | COMPLETED.", GetIncomingHostIpAddress(), folder, fileName);

                Logger.Info("{0} | DeleteFile | Directory: {1} | FileName: {2}.", GetIncomingHostIpAddress(), folder, fileName);

                // The file is deleted once it has been read, so each file can be downloaded only
                // once. A second call fails while reading, and the error is logged and rethrown.
                File.Delete(downloadPath);

                Logger.Info("{0} | DeleteFile | Directory: {1} | FileName: {2} | COMPLETED.", GetIncomingHostIpAddress(), folder, fileName);

                return file;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Error reading file \"{fileName}\" from folder \"{folder}\".");
                throw ex;
            }
        }

        [CustomPrincipalPermission(
           System.Security.Permissions.SecurityAction.Demand,
           RChRole = RedCheckRoles.Agent,
           CheckedSource = UserGroupCheckedSourceType.Local)]
        public byte[] DownloadFileCompressed(string folder, string fileName)
        {
            // Reuses DownloadFile, so the file is deleted here too; only the returned bytes are
            // compressed.
            var file = DownloadFile(folder, fileName);

            Logger.Info("Compressing file bytes.");
            try
            {
                return ZipHelper.Compress(file);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                throw;
            }
        }

        // Private ---------------------------------------------------------------

        private XElement ProcessCommand(XElement xe, string command)
        {
            // Dispatches on the COMMAND text. Each branch checks its required child elements and,
            // when one is missing, logs and returns null. Any exception inside a branch is also
            // logged and yields null, so callers see the same null for bad input and for failures.
            try
            {
                switch (command)
                {
                    case "ExecOvalStrip":
                        if (xe.Element("DEF_FILEPATH") == null)
                        {
                            Logger.Error("{0} | ExecOvalStrip | {1}.", InvalidCommandUpper, "EMPTY FOLDER OR STRIPFILENAME");
                            return null;
                        }
                        return AgentProcessor.ExecStrip(xe.Element("DEF_FILEPATH").Value,
                            xe.Element("EXTVAR_FILEPATH") != null ? xe.Element("EXTVAR_FILEPATH").Value : null);
                    case "ExecOvalStripEx":
                        var xOvalStripName = xe.Element("OVAL_STRIPNAME");
                        var xDefNode = xe.Element("DEFINITIONS");
                        var xVarNode = xe.Element("EXTVARS");

                        var inventory = false;
                        var save_sc = false;
                        var save_res = false;
                        var save_html = false;
                        var options = xe.Element("SAVE_OPTIONS");
                        if (options != null)
                        {
                            // INVENTORY goes through Convert.ToBoolean, so only "true" or "false"
                            // (ignoring case) is accepted. Any other value throws, and the outer
                            // catch returns null.
                            inventory = options.Attribute("INVENTORY") != null ? Convert.ToBoolean(options.Attribute("INVENTORY").Value) : false;
                            // Each save flag is on when its child element is present, whatever its
                            // content; e.g. SAVE_OPTIONS holding <SC/> and <HTML/> sets save_sc
                            // and save_html only.
                            save_sc = options.Element("SC") != null;
                            save_res = options.Element("RES") != null;
                            save_html = options.Element("HTML") != null;
                        }

                        if (xOvalStripName == null)
                        {
                            Logger.Error("{0} | ExecOvalStripEx | {1}.", InvalidCommandUpper, "EMPTY OVALSTRIPNAME");
                            return null;
                        }

                        if (xDefNode == null || !xDefNode.Elements().Any())
                        {
                            Logger.Error("{0} | ExecOvalStripEx | {1}.", InvalidCommandUpper, "EMPTY DEFINITIONS");
                            return null;
                        }

                        // Only the first child of DEFINITIONS and of EXTVARS is passed on, and
                        // further children are ignored. A missing or empty EXTVARS gives null.
                        return AgentProcessor.ExecStripEx(xDefNode.Elements().FirstOrDefault(),
                            xVarNode != null && xVarNode.Elements().Any() ? xVarNode.Elements().FirstOrDefault() : null,
                            xOvalStripName.Value,
                            inventory,
                            save_sc,
                            save_res,
                            save_html);


                    case "GetSystemInfo":
                        if (xe.Element("JOB") == null)
                        {
                            Logger.Error("{0} | GetSystemInfo | {1}.", InvalidCommandUpper, "EMPTY JOB");
                            return null;
                        }
                        // These branches read _jobId, which is 0 when the request had no ID
                        // attribute.
                        lock (SyncRoot)
                        {
                            return AgentProcessor.GetSystemInfo(xe.Element("JOB").Element("settings"), _jobId);
                        }
                    case "GetMachineUuid":
                        lock (SyncRoot)
                        {
                            return AgentProcessor.GetMachineUuid();
                        }
                    case "GetNetworkParameters":
                        lock (SyncRoot)
                        {
                            return AgentProcessor.GetNetworkParameters();
                        }
                    case "Fixate":
                        if (xe.Element("JOB") == null)
                        {
                            Logger.Error("{0} | Fixate | {1}.", InvalidCommandUpper, "EMPTY JOB");
                            return null;
                        }
                        lock (SyncRoot)
                        {
                            return AgentProcessor.Fixate(xe.Element("JOB"), _jobId);
                        }
                    default:
                        Logger.Error("{0} | UNKNOWN COMMAND.", GetIncomingHostIpAddress());
                        return null;
                }
            }
            catch (Exception ex)
            {
                // ThreadAbortException comes from Run aborting the worker on cancel or timeout, so
                // it is not logged as an error.
                if (!(ex is ThreadAbortException))
                {
                    Logger.Error(ex, GetIncomingHostIpAddress() + " | UNKNOWN EXCEPTION.");
                }
                return null;
            }
        }

        /// <summary>
        /// Runs the operation on a new thread and waits on the job's event until one of three
        /// things happens: the worker signals completion, CancelFrom signals the event, or the
        /// timeout passes. The worker sets isCompleted before it calls Set, so a successful wait
        /// with isCompleted still false can only mean a cancel.
        /// </summary>
        private T Run<T>(Func<T> operation)
        {
            var result = default(T);
            var isCompleted = false;
            var are = _ares.GetOrAdd(_jobId, id => new AutoResetEvent(false));
            // Clears any cancel signal left on a reused event by an earlier job with the same ID,
            // which would otherwise end this run at once.
            _ares[_jobId].Reset();

            // threadTimeout is read in whole hours; e.g. "3" gives 3 hours, while a missing or
            // non-integer value gives 1 hour.
            var sTimeout = ConfigurationManager.AppSettings["threadTimeout"];
            var tsTimeout = sTimeout != null && int.TryParse(sTimeout, out var iTimeout)
                          ? TimeSpan.FromHours(iTimeout)
                          : TimeSpan.FromHours(1);

            var thread = new Thread(() =>
            {
                result = operation();
                isCompleted = true;
                are.Set();
            });

            thread.Start();

            // On timeout the worker is aborted, and the TimeoutException becomes a TIMEOUT element
            // in GetDataElements.
            if (!are.WaitOne(tsTimeout))
            {
                thread.Abort();
                throw new TimeoutException();
            }

            // The event fired without the worker finishing, which means CancelFrom signalled it.
            if (!isCompleted)
            {
                thread.Abort();
                throw new OperationCanceledException();
            }

            return result;
        }

        /// <summary>
        /// Returns the parsed root only when the request is non-empty, well-formed XML and has a
        /// COMMAND child; otherwise it logs the reason and returns null.
        /// </summary>
        private XElement ValidateGetDataElements(string rqst)
        {
            if (string.IsNullOrEmpty(rqst))
            {
                Logger.Error("{0} | EMPTY REQUEST.", GetIncomingHostIpAddress());
                return null;
            }

            XElement xe;
            try
            {
                xe = XElement.Parse(rqst);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "{0} | ERROR PARSE COMMAND.", GetIncomingHostIpAddress());
                return null;
            }

            if (xe.Element("COMMAND") == null)
            {
                Logger.Error("{0} | INVALID COMMAND.", GetIncomingHostIpAddress());
                return null;
            }

            return xe;
        }

        private static string GetIncomingHostIpAddress()
        {
            // Fallback for the log prefix when there is no operation context or the transport
            // gives no remote address.
            var ret = "IP ?";

            try
            {
                var prop = OperationContext.Current?.IncomingMessageProperties;

                var address = (prop?[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty)?.Address;

                if (!string.IsNullOrEmpty(address))
                {
                    ret = address;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unable to get endpoint IP address.");
            }

            return ret;
        }

        /// <summary>
        /// Resolves relativePath against baseDir and accepts the result only if it is baseDir
        /// itself or lies beneath it, comparing without regard to case. E.g. base C:\agent with
        /// "..\x" resolves to C:\x, which lacks the prefix C:\agent\, so the call throws
        /// UnauthorizedAccessException.
        /// </summary>
        private static string GetPathInside(string baseDir, string relativePath)
        {
            var basePath = Path.GetFullPath(baseDir);
            // A null relativePath is treated as empty, which resolves to baseDir itself.
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath ?? string.Empty));
            // The trailing separator keeps a sibling such as C:\agent2 from passing as inside
            // C:\agent.
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? basePath
                : basePath + Path.DirectorySeparatorChar;

            if (!string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException($"Path \"{relativePath}\" is outside of \"{basePath}\".");
            }

            return fullPath;
        }

        /// <summary>
        /// Prepares the upload target: it ensures the folder exists under the current directory and
        /// removes any earlier file of the same name. Errors are logged and rethrown, so the upload
        /// stops.
        /// </summary>
        private void PreUploadFile(string folder, string fileName)
        {
            var workDir = GetPathInside(Environment.CurrentDirectory, folder);

            if (!Directory.Exists(workDir))
            {
                Logger.Info("  {0}: {1}.", "Creating directory", workDir);
                try
                {
                    Directory.CreateDirectory(workDir);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Error creating directory: {workDir}.");
                    throw;
                }
            }

            var filePath = GetPathInside(workDir, fileName);

            if (File.Exists(filePath))
            {
                Logger.Info("  {0}: {1}.", "Deleting file", filePath);
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Error deleting file: {filePath}.");
                    throw;
                }
            }
        }
    }
}
