/*
 * Sends each IAgentSvc operation over net.tcp to the agent that the shared AgentHostFixture starts
 * once for the class, and checks reply XML, hashes, saved files and faults. xUnit builds a new
 * instance for each test, so the constructor's temporary folder with its two .conf files is fresh
 * for every test, and Dispose deletes it. Requests are REQUEST/COMMAND elements sent through Get,
 * which opens one channel per call. The OVAL tests read their data through DataPath, with {dir}
 * replaced by the temporary folder. Only the timeout test starts a second agent, with
 * threadTimeout 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Check.R.Shared.Utils;
using Security.Tests.Inventory;
using Xunit;

namespace Security.Tests.Agent
{
    /// <summary>
    /// Every IAgentSvc operation through net.tcp to the agent as the service starts it. In the WMI
    /// collection, so the inventory commands answer from Data/wmi-repository.xml.
    /// </summary>
    [Collection(WmiRepositoryCollection.Name)]
    public class AgentTests : IClassFixture<AgentHostFixture>, IDisposable
    {
        /// <summary>
        /// Lowercase hex SHA-256 of the three bytes "abc", which the Fixate test writes to a.txt;
        /// the comparison is an exact string match, so the case of the hash attribute counts.
        /// </summary>
        private const string AbcSha256 = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
        /// <summary>
        /// Definition results in document order; both OVAL tests expect this one array, so a change
        /// to e2e-definitions.xml must be matched here.
        /// </summary>
        private static readonly string[] Expected = { "True", "True", "True", "True", "False" };

        private readonly AgentHostFixture _agent;
        /// <summary>
        /// The path-refusal test uses this folder as a place the agent must treat as outside its
        /// working folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "agent-" + Guid.NewGuid().ToString("N"));

        public AgentTests(AgentHostFixture agent)
        {
            _agent = agent;
            Directory.CreateDirectory(_dir);
            // Because each test has its own instance, these files are written again before every
            // test; Dispose removes them with the folder.
            File.WriteAllText(Path.Combine(_dir, "a.conf"), "a=on\nb=on");
            File.WriteAllText(Path.Combine(_dir, "b.conf"), "c=on\nd=comment");
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// A null reply is how the agent answers a request it cannot handle, as the bad-request
        /// theory checks.
        /// </summary>
        private XElement Get(string request)
        {
            return _agent.Call(a => a.GetDataElements(request));
        }

        private static XElement Request(string command, params object[] content)
        {
            return new XElement("REQUEST", new XElement("COMMAND", command), content);
        }

        /// <summary>
        /// A fixation of /usr takes long enough to be cancelled or to time out.
        /// </summary>
        private static XElement SlowJob(int id)
        {
            // The ID attribute on COMMAND is what CancelFrom names and what a threadTimeout of 0
            // applies to; hashing all of /usr recursively with SHA512 keeps the job running.
            return new XElement("REQUEST", new XElement("COMMAND", new XAttribute("ID", id), "Fixate"),
                new XElement("JOB", XElement.Parse(@"<fixation><path path=""/usr"" algorithm=""SHA512"" recursive=""true""/></fixation>")));
        }

        private string Definitions()
        {
            // Each {dir} in the definitions is replaced by this test's folder, so the one Data
            // file serves every run.
            return File.ReadAllText(DataPath("e2e-definitions.xml")).Replace("{dir}", _dir);
        }

        private static string[] Results(XElement root)
        {
            // One result attribute per definition element under ovalresults; a definition without
            // the attribute gives null in the array.
            return root.Element("ovalresults").Elements("definition").Select(d => (string)d.Attribute("result")).ToArray();
        }

        [Fact]
        public void Ping_IsGuidAndVersion_AndTheGuidStays()
        {
            // The reply is UTF-16 text of the form guid|version; if no separator comes back,
            // reply[1] throws.
            var reply = Encoding.Unicode.GetString(_agent.Call(a => a.Ping())).Split('|');

            Assert.True(Guid.TryParse(reply[0], out _));
            Assert.Equal("1.0.0.0", reply[1]);
            // A second ping on a new channel must give the same GUID.
            Assert.Equal(reply[0], Encoding.Unicode.GetString(_agent.Call(a => a.Ping())).Split('|')[0]);
        }

        [Fact]
        public void GetAgentInformation_ShowsFixationVersion4AndChecksums()
        {
            var info = _agent.Call(a => a.GetAgentInformation());

            Assert.Equal("4", (string)info.Attribute("FixationVersion"));
            Assert.Equal("4", (string)info.Element("Fixation").Attribute("Version"));
            Assert.Equal(new[] { "MD5", "SHA1", "SHA256", "SHA512" },
                info.Element("Fixation").Element("SupportedChecksums").Elements("Checksum").Select(c => c.Value));
        }

        [Fact]
        public void GetDataElements_InventoryCommands_AnswerFromTheWmiRepository()
        {
            // Both values come from the WMI repository file, not from this machine.
            Assert.Equal("4C4C4544-0042-3510-8052-B7C04F4E3632", Get(Request("GetMachineUuid").ToString()).Value);
            Assert.Equal("inv-srv-01", (string)Get(Request("GetNetworkParameters").ToString()).Element("DnsName"));

            // The inventory_profiles tree picks what to collect, and the reply mirrors it under an
            // Inventory root, so only BIOS/UUID and OS/Name are read back.
            var inventory = Get(Request("GetSystemInfo", new XElement("JOB", XElement.Parse(
                "<settings><inventory_profiles><Hardware><BIOS><UUID/></BIOS></Hardware><Software><OS><Name/></OS></Software>"
                + "</inventory_profiles></settings>"))).ToString());
            Assert.Equal("Inventory", inventory.Name.LocalName);
            Assert.Equal("4C4C4544-0042-3510-8052-B7C04F4E3632", (string)inventory.Element("Hardware").Element("BIOS").Element("UUID"));
            Assert.Equal("Microsoft Windows Server 2019 Standard", (string)inventory.Element("Software").Element("OS").Element("Name"));
        }

        [Fact]
        public void GetDataElements_Fixate_HashesTheFolder()
        {
            File.WriteAllText(Path.Combine(_dir, "a.txt"), "abc");
            // The mask *.txt leaves out a.conf and b.conf, so Single sees exactly one file
            // element.
            var request = Request("Fixate", new XElement("JOB", new XElement("fixation",
                new XElement("path", new XAttribute("path", _dir), new XAttribute("algorithm", "SHA256"), new XAttribute("mask", "*.txt")))));

            var file = Get(request.ToString()).Elements("file").Single();

            Assert.Equal(Path.Combine(_dir, "a.txt"), (string)file.Attribute("path"));
            Assert.Equal(AbcSha256, (string)file.Attribute("hash"));
        }

        [Fact]
        public void GetDataElements_ExecOvalStrip_EvaluatesAFileBesideTheAgentAndSavesResults()
        {
            var name = "agent-e2e-" + Guid.NewGuid().ToString("N");
            // The request names these files relatively, and ExecOvalStrip resolves them against
            // AgentDir, so they go beside the agent; the results land under WorkDir/OutputSchemes.
            var defs = Path.Combine(_agent.AgentDir, name + ".xml");
            var vars = Path.Combine(_agent.AgentDir, name + "-variables.xml");
            var saved = Path.Combine(_agent.WorkDir, "OutputSchemes", name + "-results.xml");
            File.WriteAllText(defs, Definitions());
            File.Copy(DataPath("e2e-variables.xml"), vars);
            try
            {
                var root = Get(Request("ExecOvalStrip", new XElement("DEF_FILEPATH", name + ".xml"),
                    new XElement("EXTVAR_FILEPATH", name + "-variables.xml")).ToString());

                // stripFilePath echoes the relative name as it was sent.
                Assert.Equal(name + ".xml", (string)root.Element("ovalresults").Attribute("stripFilePath"));
                Assert.Equal(Expected, Results(root));
                Assert.True(File.Exists(saved));
            }
            finally
            {
                File.Delete(defs);
                File.Delete(vars);
                File.Delete(saved);
            }
        }

        [Fact]
        public void GetDataElements_ExecOvalStripEx_EvaluatesAndSavesScResultsAndHtml()
        {
            // Here the definitions and variables travel inside the request; each SAVE_OPTIONS
            // child asks for one saved file, reported back under SAVE_PATHS by the same element
            // name.
            var root = Get(Request("ExecOvalStripEx", new XElement("OVAL_STRIPNAME", "e2e"),
                new XElement("DEFINITIONS", XElement.Parse(Definitions())),
                new XElement("EXTVARS", XElement.Load(DataPath("e2e-variables.xml"))),
                new XElement("SAVE_OPTIONS", new XElement("SC"), new XElement("RES"), new XElement("HTML"))).ToString());

            // The paths are collected before the try, so the finally block deletes the saved files
            // even when an assertion fails.
            var paths = root.Element("SAVE_PATHS").Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            try
            {
                Assert.Equal(Expected, Results(root));
                Assert.Equal("oval_results", root.Element("schemes").Elements().Single().Name.LocalName);
                // The comparison is ordered, so the agent must list SAVE_PATHS as SC, RES, HTML.
                Assert.Equal(new[] { "SC", "RES", "HTML" }, paths.Keys);
                Assert.All(paths.Values, p => Assert.True(File.Exists(p), p));
                // Read as text: without MONO_IOMAP the folder name keeps its backslashes, which a URI would turn.
                Assert.Equal("oval_system_characteristics", XElement.Parse(File.ReadAllText(paths["SC"])).Name.LocalName);
                Assert.Contains("oval:e2e:def:2", File.ReadAllText(paths["HTML"]));
            }
            finally
            {
                foreach (var p in paths.Values)
                {
                    File.Delete(p);
                }
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("<REQUEST/>")]
        [InlineData("<REQUEST><COMMAND>NoSuchCommand</COMMAND></REQUEST>")]
        public void GetDataElements_BadRequest_GivesNull(string request)
        {
            Assert.Null(Get(request));
        }

        [Fact]
        public async Task CancelFrom_StopsAJobStartedWithAnId()
        {
            var id = new Random().Next(1000, int.MaxValue);
            var job = Task.Run(() => Get(SlowJob(id).ToString()));

            // The ID is known only once the job runs; until then CancelFrom faults. A cancel that
            // lands just before the job resets its event is lost, so it is repeated.
            var deadline = DateTime.UtcNow.AddSeconds(60);
            // WhenAny returns the job once it ends, which stops the loop; until then a cancel goes
            // out every 200 ms up to the 60-second deadline, after which await job still waits for
            // the job to finish.
            while (await Task.WhenAny(job, Task.Delay(200)) != job && DateTime.UtcNow < deadline)
            {
                try
                {
                    _agent.Call(a => a.CancelFrom(id));
                }
                catch (FaultException)
                {
                }
            }

            // A cancelled job answers with a STOPPED root element.
            Assert.Equal("STOPPED", (await job).Name.LocalName);
        }

        [Fact]
        public void GetDataElements_JobOutlivingThreadTimeout_GivesTimeout()
        {
            // This agent has its own domain and port, so the shared fixture keeps its one-hour
            // timeout; the using block stops it and unloads its domain.
            using (var agent = new AgentHostFixture(0))
            {
                Assert.Equal("TIMEOUT", agent.Call(a => a.GetDataElements(SlowJob(1).ToString())).Name.LocalName);
            }
        }

        [Fact]
        public void GetDataElementsCompressed_RoundTrips()
        {
            // The request is UTF-8 XML compressed with ZipHelper; the reply comes back compressed
            // the same way and holds only the UUID element.
            var reply = _agent.Call(a => a.GetDataElementsCompressed(ZipHelper.Compress(Encoding.UTF8.GetBytes(Request("GetMachineUuid").ToString()))));

            Assert.Equal("<UUID>4C4C4544-0042-3510-8052-B7C04F4E3632</UUID>", Encoding.UTF8.GetString(ZipHelper.Decompress(reply)));
        }

        [Fact]
        public void UploadFileEx_ThenDownload_GivesTheBytesOnceAndDeletesTheFile()
        {
            var folder = "upload-" + Guid.NewGuid().ToString("N");
            var data = Encoding.UTF8.GetBytes("agent upload \u00e9");
            try
            {
                // DownloadFile returns the bytes and deletes the file, so the second download of
                // a.bin faults.
                _agent.Call(a => a.UploadFileEx(folder, "a.bin", data));
                Assert.Equal(data, _agent.Call(a => a.DownloadFile(folder, "a.bin")));
                Assert.False(File.Exists(Path.Combine(_agent.WorkDir, folder, "a.bin")));
                Assert.ThrowsAny<FaultException>(() => _agent.Call(a => a.DownloadFile(folder, "a.bin")));

                _agent.Call(a => a.UploadFileEx(folder, "b.bin", data));
                Assert.Equal(data, ZipHelper.Decompress(_agent.Call(a => a.DownloadFileCompressed(folder, "b.bin"))));
                Assert.False(File.Exists(Path.Combine(_agent.WorkDir, folder, "b.bin")));
            }
            finally
            {
                // Recursive, because a failed assertion can leave a file in the folder.
                Directory.Delete(Path.Combine(_agent.WorkDir, folder), true);
            }
        }

        [Fact]
        public void FileOperations_PathOutsideTheWorkingFolder_AreRefused()
        {
            var outside = Path.Combine(_dir, "x.bin");
            File.WriteAllText(outside, "x");

            // Four ways out: an absolute folder, a name climbing out with .., an absolute download
            // folder, and an absolute file name under the folder "."; every one must fault, and
            // only the first message is checked.
            Assert.Contains("outside", Assert.ThrowsAny<FaultException>(() => _agent.Call(a => a.UploadFileEx(_dir, "y.bin", new byte[1]))).Message);
            Assert.ThrowsAny<FaultException>(() => _agent.Call(a => a.UploadFileEx(".", "../y.bin", new byte[1])));
            Assert.ThrowsAny<FaultException>(() => _agent.Call(a => a.DownloadFile(_dir, "x.bin")));
            Assert.ThrowsAny<FaultException>(() => _agent.Call(a => a.DownloadFileCompressed(".", outside)));
            // The refused calls must leave the outside file in place and write nothing to _dir or
            // to the parent of WorkDir, where ../y.bin would land.
            Assert.True(File.Exists(outside));
            Assert.False(File.Exists(Path.Combine(_dir, "y.bin")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(_agent.WorkDir), "y.bin")));
        }

        private static string DataPath(string name, [CallerFilePath] string source = null)
        {
            // CallerFilePath is fixed at compile time, so Agent/../Data resolves to
            // tests/Security.Tests/Data in the source tree, which must be present where the tests
            // run.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "Data", name));
        }
    }
}
