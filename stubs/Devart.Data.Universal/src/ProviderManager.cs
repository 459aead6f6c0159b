// Stand-in for Devart dotConnect Universal (Devart.Data.Universal), the commercial universal ADO.NET
// provider, which is not served. A provider names the assembly and namespace of an ADO.NET provider
// factory, and its connections, commands and readers are that provider's own. The registered
// providers hand on to served packages: PostgreSQL to Npgsql, MySQL (and MariaDB) to MySqlConnector.
// Only the members SqlQueryHelper calls exist.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace Devart.Data.Universal
{
    /// <summary>
    /// A data provider that opens connections to one kind of database.
    /// </summary>
    public interface IUniProvider
    {
        string ProviderName { get; }

        DbConnection CreateConnection();
    }

    /// <summary>
    /// A provider found by assembly and namespace, which must hold a DbProviderFactory with the usual
    /// static Instance field.
    /// </summary>
    public class UniProvider : IUniProvider
    {
        public string AssemblyName { get; set; }

        public string Namespace { get; set; }

        public string ProviderName { get; set; }

        /// <summary>
        /// Loads the assembly from beside the program (FileNotFoundException when it is not there) and
        /// creates a connection from its factory.
        /// </summary>
        public DbConnection CreateConnection()
        {
            var factoryType = Assembly.Load(AssemblyName).GetExportedTypes()
                .FirstOrDefault(t => t.Namespace == Namespace && typeof(DbProviderFactory).IsAssignableFrom(t));
            var factory = factoryType?.GetField("Instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as DbProviderFactory;
            if (factory == null)
            {
                throw new InvalidOperationException(string.Format("The {0} provider is unavailable: {1} has no provider factory in {2}.", ProviderName, AssemblyName, Namespace));
            }
            return factory.CreateConnection();
        }
    }

    /// <summary>
    /// The registered providers.
    /// </summary>
    public static class ProviderManager
    {
        private static readonly UniProvider[] Providers =
        {
            new UniProvider { ProviderName = "PostgreSQL", AssemblyName = "Npgsql", Namespace = "Npgsql" },
            new UniProvider { ProviderName = "MySQL", AssemblyName = "MySqlConnector", Namespace = "MySqlConnector" }
        };

        public static IEnumerable<string> GetProviderNames()
        {
            return Providers.Select(p => p.ProviderName);
        }

        /// <summary>
        /// The provider registered under the name (case-insensitive), or null for an engine with no
        /// served provider here (DB2, Oracle, SQL Server, SAP HANA, ...): the caller reports it unavailable.
        /// </summary>
        public static IUniProvider GetProvider(string name)
        {
            return Providers.FirstOrDefault(p => string.Equals(p.ProviderName, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
