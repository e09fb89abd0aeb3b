// Eigener Support-Code des Projekts: ergänzt, weil der erste Commit diesen Typ nicht enthielt.
using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Coop
{
    /// <summary>
    /// Zustand der Kooperation mit einem Partnerprogramm (Aufruf als <c>Coop.Coop.Instance</c>):
    /// Datenbank-Verbindungsdaten, die bei aktiver Kooperation die Registry-Einstellungen ersetzen (AdminSettings),
    /// Angaben zur migrierten Alt-Datenbank und ein Puffer für gesammelte Protokollmeldungen.
    /// </summary>
    public class Coop
    {
        private static readonly Coop _instance = new Coop();

        private Coop()
        {
        }

        /// <summary>
        /// Die eine Instanz.
        /// </summary>
        public static Coop Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gesammelte Meldungen (Titel, Text, Ausnahme), die später gesammelt protokolliert werden.
        /// </summary>
        public static List<Tuple<string, string, Exception>> BulkLoggingMessages { get; } = new List<Tuple<string, string, Exception>>();

        /// <summary>
        /// true: Datenbankdaten kommen aus dieser Instanz statt aus der Registry.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Datenbanktyp des Partners; Kennzahlen wie in AdminSettings.DatabaseType: 3 = MS SQL, 6 = SQL CE
        /// (<see cref="CoopDatabaseType"/>). Ohne Kooperation der Typ der verwendeten Datenbank laut AdminSettings.DatabaseType.
        /// </summary>
        public int DatabaseType
        {
            get
            {
                // While Enabled is true, the stored value is returned even if it was never set, so
                // it reads 0 until assigned.
                if (Enabled)
                    return _databaseType;
                // This is read again on every call while the cooperation is off; nothing is
                // cached.
                string lDatabaseType = Data.AdminSettings.DatabaseType;     // einmal aus der Registry lesen
                // The comparison is exact and case-sensitive. "SqlCE" maps to the SQLCE value,
                // "MsSql" to 3, and anything else, including null, gives 0.
                return lDatabaseType == "SqlCE" ? (int)CoopDatabaseType.SQLCE : lDatabaseType == "MsSql" ? 3 : 0;
            }
            // The value is stored even while Enabled is false. It only shows through the getter
            // once Enabled becomes true.
            set { _databaseType = value; }
        }

        private int _databaseType;

        /// <summary>
        /// The connection values start empty rather than null, so readers need no null check unless
        /// a caller assigns null.
        /// </summary>
        public string DatabaseHost { get; set; } = string.Empty;

        public string DatabaseName { get; set; } = string.Empty;

        public string DatabaseUser { get; set; } = string.Empty;

        public string DatabasePassword { get; set; } = string.Empty;

        /// <summary>
        /// Verbindungszeichenfolge der Alt-Vorlagendatenbank (für das LPTool in TemplateManager.ReloadTemplates).
        /// </summary>
        public string OldTemplateDatabaseConnectionString { get; set; } = string.Empty;

        /// <summary>
        /// Datenbanktyp der Alt-Vorlagendatenbank (wird dem LPTool als Kennzahl übergeben).
        /// </summary>
        public int OldTemplateDatabaseType { get; set; }

        /// <summary>
        /// Datenbanktyp der Alt-Projektdatenbank (2 = ohne Schema "dbo.", siehe migration_8).
        /// </summary>
        public int OldProjectDatabaseType { get; set; }

        /// <summary>
        /// Projektnummer des Alt-Projekts.
        /// </summary>
        public int OldProjectId { get; set; }

        /// <summary>
        /// Wird von DataStore aufgerufen, wenn laut INI MS SQL verwendet wird, aber keine pmxdb.ini vorhanden ist:
        /// die Standard-Verbindung (bzw. die der Kooperation) bleibt in Kraft. Hält das für die gesammelte
        /// Protokollierung fest. Welche Verbindungsdaten das Original hier zusätzlich einrichtete, ist im Quelltext
        /// nicht überliefert; es wird nichts erfunden.
        /// </summary>
        /// <param name="aServerType">Wert von ServerType (0 = MSSQL, 1 = SQLCE, …).</param>
        /// <param name="aIsOfflineMode">true im Offline-(Laptop-)Modus.</param>
        /// <param name="aServerVersion">Versionstext und Name des Servers, wie DataStore.ServerVersion; darf null sein.</param>
        public static void SetUpDefaultDatabaseConnection(int aServerType, bool aIsOfflineMode, Tuple<string, string> aServerVersion)
        {
            // Enabled is read at call time, so the message reflects the state of the single
            // instance at that moment.
            string lMessage = aIsOfflineMode
                ? string.Format("No pmxdb.ini found (server type {0}); offline mode, no default database connection set up.", aServerType)
                : string.Format("No pmxdb.ini found (server type {0}); default database connection{1} is used.", aServerType, _instance.Enabled ? " of the cooperation" : string.Empty);

            // Each call appends; nothing here removes entries, so repeated calls leave duplicate
            // messages.
            BulkLoggingMessages.Add(new Tuple<string, string, Exception>("Database Connection", lMessage, null));

            if (aServerVersion != null)
            {
                // A blank Item1 leaves a trailing space after the server name. A null Item2
                // formats as empty text.
                BulkLoggingMessages.Add(new Tuple<string, string, Exception>("Database Version",
                    string.Format("{0} {1}", aServerVersion.Item2, string.IsNullOrWhiteSpace(aServerVersion.Item1) ? "" : aServerVersion.Item1), null));
            }
        }
    }
}
