// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Art der Datenbankverbindung als Zahlenwert, wie ihn die Kooperation liefert (Coop.DatabaseType ist int;
    /// AdminSettings.DatabaseType: 3 = MsSql, 6 = SqlCE). Daher Konstanten statt Enum, damit der Vergleich mit int möglich ist.
    /// </summary>
    public static class TypeDatabaseConnection
    {
        /// <summary>
        /// SQL Server Compact (lokale .sdf-Datenbank).
        /// </summary>
        public const int SqlCE = 6;
    }
}
