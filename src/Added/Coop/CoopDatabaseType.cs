// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
namespace Gartetix.GartetixX.Coop
{
    /// <summary>
    /// Datenbanktyp eines Kooperationspartners; Zahlenwerte wie Coop.DatabaseType (siehe AdminSettings.DatabaseType).
    /// </summary>
    public enum CoopDatabaseType
    {
        /// <summary>SQL Server Compact</summary>
        SQLCE = 6
    }
}
