
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Enum für die ServerTypen.
    /// </summary>
    public enum ServerType
    {
        /// <summary>
        /// None
        /// None : -1
        /// </summary>
        None = -1,

        /// <summary>
        /// MS SQL
        /// MSSQL : 0
        /// </summary>
        [LocalEnumDescription("MSSQL")]
        MSSQL = 0,

        /// <summary>
        /// SQL CE
        /// SQLCE : 1
        /// </summary>
        [LocalEnumDescription("SQLCE")]
        SQLCE = 1,

        /// <summary>
        /// SQLite
        /// SQLite : 2
        /// </summary>
        [LocalEnumDescription("SQLite")]
        SQLite = 2,

        /// <summary>
        /// Postgre SQL
        /// Postgre : 3
        /// </summary>
        [LocalEnumDescription("PostgreSQL")]
        PostgreSQL = 3,

        /// <summary>
        /// MSSQL über die OnlineVerbindung
        /// </summary>
        MSSQLfromGartetixXOnline = 4
    }
}
