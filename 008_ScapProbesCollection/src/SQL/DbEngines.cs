/*
 * Lists database engine identifiers in lowercase; several carry a DataProvider attribute with a
 * provider label, the others carry none.
 */
namespace Scap.Probes.Collection.SQL
{
    public enum DbEngines
    {
        /// <summary>
        /// Engines with no DataProvider attribute, such as access, have no provider label to read.
        /// </summary>
        access,
        [DataProvider("DB2")]
        db2, 
        cache, 
        firebird, 
        firstsql, 
        foxpro,
        informix,
        ingres,
        interbase,
        lightbase,
        maxdb,
        monetdb,
        mimer,
        [DataProvider("MySQL")]
        mysql,
        
        [DataProvider("Oracle")]
        oracle,
        
        paradox,
        pervasive,
        [DataProvider("PostgreSQL")]
        postgre,
        
        sqlbase,
        sqlite,
        
        [DataProvider("SQL Server")]
        sqlserver,
        
        sybase,

        [DataProvider("saphana")]
        saphana
    }
}
