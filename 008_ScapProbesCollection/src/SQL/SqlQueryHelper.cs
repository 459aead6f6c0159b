/*
 * Opens a database connection through a provider-neutral data layer, runs one query and turns the
 * result rows into OVAL entities or record fields. ExecuteSql resolves a provider for the engine
 * and opens the connection, first impersonating a Windows account when a SQL Server connection
 * string asks for integrated security and also carries a user and password. It then reads every
 * row into a dictionary keyed by column name. GetEntities and GetFields map each value's runtime
 * type onto an OVAL datatype; the first produces flat entities under one shared name, the second
 * produces fields named after the columns.
 */
using Devart.Data.Universal;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Scap.Probes.Win32;

namespace Scap.Probes.Collection.SQL
{
    /// <summary>
    /// SQL database query helper.
    /// </summary>
    public class SqlQueryHelper
    {
        /// <summary>
        /// Provider name used both to look up an already registered provider and to name the one
        /// built on demand in GetProvider.
        /// </summary>
        public const string SapHanaDataProviderName = "saphana";

        /// <summary>
        /// Executes SQL query.
        /// </summary>
        /// <param name="dbEngine">Database Engine.</param>
        /// <param name="connectionString">Connection string.</param>
        /// <param name="sqlQuery">SQL query.</param>
        /// <returns>Query result.</returns>
        public IList<Dictionary<string, object>> ExecuteSql(DbEngines dbEngine, string connectionString, string sqlQuery)
        {
            IUniProvider prov = GetProvider(dbEngine);

            // GetProvider itself throws when the engine has no provider attribute, so this check
            // covers a null coming back from GetProvider.
            if(prov == null)
            {
                throw new Exception(string.Format("Unable to get data provider for {0} engine.", dbEngine));
            }

            using (var conn = prov.CreateConnection())
            {
                conn.ConnectionString = connectionString;

                // Only SQL Server connection strings are parsed here, so other engines never
                // impersonate. The builder throws for keywords it does not recognise.
                if (dbEngine == DbEngines.sqlserver)
                {
                    var connStrBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);

                    // Impersonation needs all three: integrated security set plus a non-empty user
                    // ID and password. With integrated security but no credentials, the connection
                    // opens as the current process identity.
                    if (connStrBuilder.IntegratedSecurity && !String.IsNullOrEmpty(connStrBuilder.UserID) && !String.IsNullOrEmpty(connStrBuilder.Password))
                    {
                        SafeTokenHandle safeTokenHandle;

                        if (
                            !NativeMethods.LogonUser(
                                connStrBuilder.UserID,
                                null,
                                connStrBuilder.Password,
                                2 /* interactive logon */,
                                0 /* default logon provider */,
                                out safeTokenHandle))
                        {
                            // GetLastWin32Error returns the error code LogonUser set, so the
                            // exception carries the logon failure reason.
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }

                        using (safeTokenHandle)
                        {
                            // Use the token handle returned by LogonUser.
                            using (WindowsIdentity.Impersonate(safeTokenHandle.DangerousGetHandle()))
                            {
                                // Only Open runs under the impersonated identity. The
                                // impersonation context is undone and the token handle released
                                // once the connection is open, while the connection itself stays
                                // in use below.
                                conn.Open();
                            }
                        }
                    }
                    else
                    {
                        conn.Open();
                    }
                }
                else
                {
                    conn.Open();
                }

                using (var command = conn.CreateCommand())
                {
                    command.CommandText = sqlQuery;

                    using (var reader = command.ExecuteReader())
                    {
                        // Rows are fully buffered before returning, so the reader and connection
                        // are closed by the time the list reaches the caller.
                        var rows = new List<Dictionary<string, object>>();
                        while (reader.Read())
                        {
                            var row = new Dictionary<string, object>();

                            for (var i = 0; i < reader.FieldCount; i++)
                            {
                                var key = reader.GetName(i);
                                // Database nulls arrive here as DBNull, which the mappers below
                                // turn into empty values.
                                var value = reader[key];

                                row.Add(key, value);
                            }

                            rows.Add(row);
                        }

                        return rows;
                    }
                }
            }
        }

        /// <summary>
        /// Convert table record to entity items.
        /// </summary>
        public List<EntityItemType> GetEntities(Dictionary<string, object> query, string elementName)
        {
            var entities = new List<EntityItemType>();
            foreach (var key in query.Keys)
            {
                // Invariant culture keeps number formats stable, so 1.5 stays "1.5" regardless of
                // the machine's locale.
                var val = Convert.ToString(query[key], CultureInfo.InvariantCulture);
                var type = DatatypeEnumeration.String;

                // All integer widths, signed or unsigned, map to the integer datatype, the three
                // floating and decimal types map to float, and any other type stays string.
                switch (Type.GetTypeCode(query[key].GetType()))
                {
                    case TypeCode.Boolean:
                        type = DatatypeEnumeration.Boolean;
                        break;
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        type = DatatypeEnumeration.Integer;
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        type = DatatypeEnumeration.Integer;
                        break;
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                        type = DatatypeEnumeration.Integer;
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        type = DatatypeEnumeration.Float;
                        break;
                    case TypeCode.Empty:
                    case TypeCode.DBNull:
                        // Null values yield an entity with an empty value and no datatype set, and
                        // they skip the binary check below.
                        entities.Add(new EntityItemType { Name = elementName, Value = "" });
                        continue;
                    default:
                        break;
                }

                // A byte array falls to the default case above and is then rewritten as lower-case
                // hex without separators: bytes 0x0A and 0xFF become BitConverter's 0A-FF, then
                // 0aff.
                if (query[key].GetType() == typeof(byte[]))
                {
                    type = DatatypeEnumeration.Binary;
                    val = BitConverter.ToString(query[key] as byte[]).Replace("-", string.Empty).ToLower();
                }

                // One entity per column, all sharing the element name, so the column names are not
                // kept in the entities.
                entities.Add(new EntityItemType
                                        {
                                            Name = elementName.ToLower(),
                                            DataType = type,
                                            Value = val
                                        });
            }

            return entities;
        }

        /// <summary>
        /// Same type mapping as GetEntities, but each value becomes a field named after its
        /// lower-cased column, for use inside a record entity.
        /// </summary>
        public List<ItemFieldType> GetFields(Dictionary<string, object> query)
        {
            var fields = new List<ItemFieldType>();
            foreach (var key in query.Keys)
            {
                var val = Convert.ToString(query[key], CultureInfo.InvariantCulture);
                var type = DatatypeEnumeration.String;

                switch (Type.GetTypeCode(query[key].GetType()))
                {
                    case TypeCode.Boolean:
                        type = DatatypeEnumeration.Boolean;
                        break;
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        type = DatatypeEnumeration.Integer;
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        type = DatatypeEnumeration.Integer;
                        break;
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                        type = DatatypeEnumeration.Integer;
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        type = DatatypeEnumeration.Float;
                        break;
                    case TypeCode.Empty:
                    case TypeCode.DBNull:
                        // Null values give a field with an empty value and no datatype set.
                        fields.Add(new ItemFieldType { Name = key.ToLower(), Value = "" });
                        continue;
                    default:
                        break;
                }

                if (query[key].GetType() == typeof(byte[]))
                {
                    type = DatatypeEnumeration.Binary;
                    val = BitConverter.ToString(query[key] as byte[]).Replace("-", string.Empty).ToLower();
                }

                fields.Add(new ItemFieldType
                {
                    Name = key.ToLower(),
                    DataType = type,
                    Value = val
                });
            }

            return fields;
        }

        private static IUniProvider GetProvider(DbEngines dbEngine)
        {
            // For the saphana engine, a provider is built from its assembly and namespace when
            // none with that name is registered. Once one is registered, the attribute lookup
            // below is used as for any other engine.
            if (dbEngine == DbEngines.saphana)
            {
                if (!ProviderManager.GetProviderNames().ToArray().Any(pn => pn.Equals(SapHanaDataProviderName)))
                {
                    return new UniProvider()
                             {
                                 AssemblyName = "Sap.Data.Hana.v3.5",
                                 Namespace = "Sap.Data.Hana",
                                 ProviderName = SapHanaDataProviderName
                             };
                }
            }

            // Other engines name their provider through a DataProviderAttribute on the enum
            // member, which is then looked up in the provider manager.
            var attr = dbEngine.GetFirstCustomAttribute<DataProviderAttribute>();

            if(attr == null)
            {
                throw new Exception(string.Format("Unable to identify data provider for {0} engine.", dbEngine));
            }
            
            return ProviderManager.GetProvider(attr.Name);
        }
    }
}
