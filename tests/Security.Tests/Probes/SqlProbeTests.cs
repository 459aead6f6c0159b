/*
 * Each test builds the same fixture through xUnit's per-test construction. The constructor fills a
 * fresh table in both databases and writes a definitions file from the shared template, with the
 * table name and the XML-escaped connection strings substituted. It then loads that file into a
 * DefinitionEvaluator and keeps its system-characteristics document. The tests read collected
 * items from that document through Item and call Evaluate for the verdicts.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml.Linq;
using Devart.Data.Universal;
using Scap.Api;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Schema;
using Xunit;

namespace Security.Tests.Probes
{
    /// <summary>
    /// sql and sql57 objects against PostgreSQL and MariaDB through the Devart stand-in, evaluated by
    /// DefinitionEvaluator. .ci/run starts both servers; SECURITY_TEST_PG and SECURITY_TEST_MYSQL
    /// override the connection strings. Each test makes its own table in both and drops it.
    /// </summary>
    public class SqlProbeTests : IDisposable
    {
        /// <summary>
        /// Setting falls back to the default only when the variable is unset; a variable set to an
        /// empty string is used as it is.
        /// </summary>
        private static readonly string Pg = Setting("SECURITY_TEST_PG", "Host=localhost;Username=scaptest;Password=scaptest;Database=scaptest");
        private static readonly string MySql = Setting("SECURITY_TEST_MYSQL", "Server=localhost;User ID=scaptest;Password=scaptest;Database=scaptest");
        /// <summary>
        /// The name is "scap_" plus 12 lowercase hex digits, so it is 17 characters. These are
        /// letters, digits and an underscore, so it works unquoted in both engines and is distinct
        /// for each test instance.
        /// </summary>
        private readonly string _table = "scap_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "sql-" + Guid.NewGuid().ToString("N"));
        private readonly DefinitionEvaluator _evaluator;
        private readonly XElement _sc;

        public SqlProbeTests()
        {
            // Each tuple is a provider name for ProviderManager plus its connection string;
            // Dispose uses the same two names.
            foreach (var db in new[] { ("PostgreSQL", Pg), ("MySQL", MySql) })
            {
                // Both statements run on one connection per database, in order. The tests rely on
                // the rows being alpha then beta.
                Execute(db.Item1, db.Item2, $"CREATE TABLE {_table} (id int, name varchar(20), size int, enabled boolean)",
                        $"INSERT INTO {_table} VALUES (1, 'alpha', 3, true), (2, 'beta', 5, false)");
            }
            Directory.CreateDirectory(_dir);
            var defs = Path.Combine(_dir, "definitions.xml");
            // SecurityElement.Escape turns characters such as & and ' into entities so the
            // connection strings can sit inside XML. The table name needs no escaping.
            File.WriteAllText(defs, File.ReadAllText(DataPath("sql-definitions.xml"))
                .Replace("{table}", _table).Replace("{pg}", SecurityElement.Escape(Pg)).Replace("{mysql}", SecurityElement.Escape(MySql)));
            _evaluator = new DefinitionEvaluator(new Ns(_dir));
            _evaluator.Load(defs, null, ValidationKind.None, null, null);
            // The SC document is taken once here, and Item searches only this copy.
            _sc = _evaluator.GetOvalScDocument(null).SchemaDocument;
        }

        public void Dispose()
        {
            Execute("PostgreSQL", Pg, $"DROP TABLE {_table}");
            Execute("MySQL", MySql, $"DROP TABLE {_table}");
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SqlObject_GivesOneResultPerRow_InPostgreSqlAndMariaDb()
        {
            foreach (var obj in new[] { "oval:sql:obj:1", "oval:sql:obj:2" })
            {
                var item = Item(obj);
                // A missing status attribute casts to null and falls back to "exists", so the
                // check passes if the attribute is absent or is "exists".
                Assert.Equal("exists", (string)item.Attribute("status") ?? "exists");
                // Assert.Equal compares the sequences in order, so the results must follow the row
                // order.
                Assert.Equal(new[] { "alpha", "beta" }, item.Elements(Ns.IndSc + "result").Select(r => r.Value));
            }
            Assert.Equal(ResultEnumeration.True, _evaluator.Evaluate("oval:sql:def:1"));
            Assert.Equal(ResultEnumeration.False, _evaluator.Evaluate("oval:sql:def:2"));
            Assert.Equal(ResultEnumeration.True, _evaluator.Evaluate("oval:sql:def:3"));
            Assert.Equal(ResultEnumeration.False, _evaluator.Evaluate("oval:sql:def:4"));
        }

        [Fact]
        public void Sql57Object_GivesOneRecordPerRow_InPostgreSqlAndMariaDb()
        {
            foreach (var obj in new[] { "oval:sql:obj:3", "oval:sql:obj:4" })
            {
                // Each result element is a record whose child elements are fields, each carrying a
                // name attribute.
                var records = Item(obj).Elements(Ns.IndSc + "result").ToList();
                Assert.All(records, r => Assert.Equal("record", (string)r.Attribute("datatype")));
                // Field values are lowercased so boolean text compares the same whatever case the
                // engine returns; for example, "True" becomes "true".
                Assert.Equal(new[] { "name=alpha size=3 enabled=true", "name=beta size=5 enabled=false" },
                    records.Select(r => string.Join(" ", r.Elements().Select(f => f.Attribute("name").Value + "=" + f.Value.ToLowerInvariant()))));
            }
            // A row matches all fields; name alpha and size 5 are in different rows.
            Assert.Equal(ResultEnumeration.True, _evaluator.Evaluate("oval:sql:def:5"));
            Assert.Equal(ResultEnumeration.False, _evaluator.Evaluate("oval:sql:def:6"));
            Assert.Equal(ResultEnumeration.True, _evaluator.Evaluate("oval:sql:def:7"));
            Assert.Equal(ResultEnumeration.False, _evaluator.Evaluate("oval:sql:def:8"));
        }

        [Fact]
        public void BadConnectionOrEngine_GivesAnErrorItemWithAMessage()
        {
            foreach (var obj in new[] { "oval:sql:obj:5", "oval:sql:obj:6" })
            {
                var item = Item(obj);
                Assert.Equal("error", (string)item.Attribute("status"));
                // Single requires exactly one message element, and NotEmpty requires it to have
                // text.
                Assert.NotEmpty(item.Elements(Ns.OvalSc + "message").Single().Value);
            }
            Assert.Contains("oracle", Item("oval:sql:obj:6").Element(Ns.OvalSc + "message").Value);
            // An error item makes its definition evaluate to Error rather than False.
            Assert.Equal(ResultEnumeration.Error, _evaluator.Evaluate("oval:sql:def:9"));
            Assert.Equal(ResultEnumeration.Error, _evaluator.Evaluate("oval:sql:def:10"));
        }

        /// <summary>
        /// The single item that the collected object references in the SC document.
        /// </summary>
        private XElement Item(string objectId)
        {
            // Single throws if no collected object, or more than one, has this id. If the object
            // has no reference element, the next line throws a NullReferenceException.
            var reference = _sc.Descendants(Ns.OvalSc + "object").Single(o => (string)o.Attribute("id") == objectId)
                               .Element(Ns.OvalSc + "reference");
            // Items are matched only among the direct children of system_data, so other elements
            // with an equal id attribute are not counted.
            return _sc.Descendants().Single(e => e.Parent?.Name == Ns.OvalSc + "system_data" && (string)e.Attribute("id") == (string)reference.Attribute("item_ref"));
        }

        private static void Execute(string provider, string connectionString, params string[] statements)
        {
            // Each call opens its own connection and disposes it. If a statement throws, the
            // statements after it do not run.
            using (var conn = ProviderManager.GetProvider(provider).CreateConnection())
            {
                conn.ConnectionString = connectionString;
                conn.Open();
                foreach (var sql in statements)
                {
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        private static string Setting(string name, string localDefault)
        {
            return Environment.GetEnvironmentVariable(name) ?? localDefault;
        }

        private static string DataPath(string name, [CallerFilePath] string source = null)
        {
            // CallerFilePath supplies this source file's path at compile time, so the Data folder
            // is found beside the test sources rather than the build output. The source tree must
            // therefore be present when the tests run.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "Data", name));
        }
    }
}
