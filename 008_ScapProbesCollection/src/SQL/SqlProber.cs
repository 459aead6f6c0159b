/*
 * Runs a SELECT or SHOW query from an OVAL sql object and returns one item with the object's
 * engine, version and connection string, plus its query. These are followed by flat result
 * entities taken from every returned row. Unlike the record-based sql57 form, each column value of
 * each row becomes its own entity named result, so rows are not grouped. Invalid queries produce a
 * single error item without touching the database.
 */
using System;
using System.Text.RegularExpressions;
using NLog;
using Scap.Bridge.Oval.Comparers;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using Scap.Bridge.Oval.Probe;
using Scap.Bridge.Oval.Schema;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;
using Scap.Bridge.Tunnels;
using System.Collections.Generic;
using System.Threading;

namespace Scap.Probes.Collection.SQL
{
    [Author(Authors.SoldeLix, CodeQuality = CodeQualityMetric.Excellent)]
    class SqlProber : IndProber
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public override string Name
        {
            get { return "sql_object"; }
        }

        public override string ItemName
        {
            get { return "sql_item"; }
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

            // Same guard as in the record-based prober: case-insensitive, anchored at the start,
            // and needing at least one character after SELECT or SHOW.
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
                    Value = "SQL query doesn`t matches specification format: SELECT field FROM ..."
                });

                Logger.Warn("SQL query doesn`t matches specification format: SELECT field FROM ...");
                items.Add(invalidQueryItem);
                return items;
            }

            IList<Dictionary<string, object>> queryResult;
            var helper = new SqlQueryHelper();
            // The engine text must exactly match a DbEngines member name, otherwise Enum.Parse
            // throws.
            var engineType = (DbEngines)Enum.Parse(typeof(DbEngines), engine);

            // Exceptions from connecting or executing are not handled here and reach the caller.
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
                // Set in both branches so the item accepts repeated entities named result.
                item.Entities.AllowDuplicateName = true;
            }
            else
            {
                item = new ItemType
                {
                    Name = ItemName,
                    Namespace = ItemNamespace
                };
                item.Entities.AllowDuplicateName = true;
            }

            item.Entities.Add(new EntityItemType { Name = "engine", Value = engine });
            item.Entities.Add(new EntityItemType { Name = "version", Value = version });
            item.Entities.Add(new EntityItemType { Name = "connection_string", Value = connectionString });
            item.Entities.Add(new EntityItemType { Name = "sql", Value = sql });

            if (queryResult.Count == 0)
            {
                // A single untyped result entity with DoesNotExist status marks the empty result
                // set.
                item.Entities.Add(new EntityItemType { Name = "result", Status = StatusEnumeration.DoesNotExist });
            }
            else
            {
                foreach (var row in queryResult)
                {
                    // Columns are flattened in row order. For 2 rows of 3 columns this adds 6
                    // result entities, and the entities alone do not show where one row ends.
                    helper.GetEntities(row, "result").ForEach(item.Entities.Add);
                }
            }

            items.Add(item);

            return items;
        }
    }
}
