/*
 * Runs a read-only SQL query from an OVAL sql57 object and returns one item. The item echoes the
 * object's engine, version, connection string and query, plus one record-typed result entity per
 * returned row. Queries not starting with SELECT or SHOW are rejected with an error item before
 * any connection is made. SqlQueryHelper opens the connection, reads the rows as column-name
 * dictionaries and turns each row into record fields.
 */
using System;
using System.Text.RegularExpressions;
using NLog;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using System.Collections.Generic;
using System.Threading;

namespace Scap.Probes.Collection.SQL
{
    [Author(Authors.SoldeLix, CodeQuality = CodeQualityMetric.Excellent)]
    class Sql57Prober : IndProber
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public override string Name
        {
            get { return "sql57_object"; }
        }

        public override string ItemName
        {
            get { return "sql57_item"; }
        }

        public override bool IsRemotingSupported
        {
            get { return true; }
        }

        protected override List<ItemType> CollectItems(ScapTarget target, ResolvedObject resolvedObj, TunnelType? specificTunnel, CancellationToken ct)
        {
            var items = new List<ItemType>();

            var engine = resolvedObj.Entities.Element("engine").Value;
            var version = resolvedObj.Entities.Element("version").Value;
            var connectionString = resolvedObj.Entities.Element("connection_string").Value;
            var sql = resolvedObj.Entities.Element("sql").Value;

            // The check is case-insensitive and needs at least one character after the keyword,
            // with Singleline letting that tail span lines. Leading whitespace fails it, so "
            // SELECT 1" is rejected while "show tables" passes.
            if (!Regex.IsMatch(sql, "^(SELECT|SHOW).+", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var invalidQueryItem = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.Error
                };
                invalidQueryItem.Messages.Add(new MessageType
                {
                    Level = MessageLevelEnumeration.Error,
                    Value = "SQL query doesn't matches specification format: SELECT <field_1>,...,<field_N> FROM ..."
                });

                Logger.Warn("SQL query doesn't matches specification format: SELECT <field_1>,...,<field_N> FROM ...");
                items.Add(invalidQueryItem);
                // Returning here leaves the item list with only the error item and skips the
                // database entirely.
                return items;
            }

            IList<Dictionary<string, object>> queryResult;
            var helper = new SqlQueryHelper();
            // Enum.Parse is case-sensitive here and throws for an engine name that is not a
            // DbEngines member, so the engine text must match a member name exactly.
            var engineType = (DbEngines)Enum.Parse(typeof(DbEngines), engine);

            // Connection or query failures are not caught in this method and propagate to the
            // caller.
            queryResult = helper.ExecuteSql(engineType, connectionString, sql);

            ItemType item;

            if (queryResult.Count == 0)
            {
                item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace,
                    Status = StatusEnumeration.DoesNotExist
                };
            }
            else
            {
                item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace
                };
                // Duplicate names are allowed because every row adds another entity named result.
                item.Entities.AllowDuplicateName = true;
            }

            item.Entities.Add(new EntityItemType { Name = "engine", Value = engine });
            item.Entities.Add(new EntityItemType { Name = "version", Value = version });
            item.Entities.Add(new EntityItemType { Name = "connection_string", Value = connectionString });
            item.Entities.Add(new EntityItemType { Name = "sql", Value = sql });
            if (queryResult.Count == 0)
            {
                // One result record marked DoesNotExist stands in for the rows, so the empty case
                // keeps the same entity layout.
                item.Entities.Add(new EntityItemType { Name = "result", DataType = DatatypeEnumeration.Record, Status = StatusEnumeration.DoesNotExist });
            }
            else
            {
                // Each row becomes its own result record, as sql57_item has one record per row
                // (result is unbounded in the OVAL schema). For example, 3 rows of 2 columns give 3
                // records of 2 fields.
                foreach (var row in queryResult)
                {
                    var resultEntity = new EntityItemType { Name = "result", DataType = DatatypeEnumeration.Record };
                    // Each column of the row becomes one field named after the lower-cased column
                    // name, with its datatype inferred from the value's runtime type.
                    helper.GetFields(row).ForEach(resultEntity.Fields.Add);
                    item.Entities.Add(resultEntity);
                }
            }

            items.Add(item);

            return items;
        }
    }
}
