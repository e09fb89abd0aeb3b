/*
 * Holds process-wide data access state: a lazily built Entities context, the store type read from
 * AdminSettings, and a single-permit semaphore. GetDefaultDataStore builds a new DataStore from
 * the admin settings on each call, and GetDefaultEntities takes that store's Data for the shared
 * GlobalContext. BackupSdfAndLogState treats DatabaseName as a SQL CE .sdf file. It fingerprints
 * the file through CheckSdfFileAndGenerateChecksum, logs the result and copies the file to a .bak
 * beside it, optionally only when the fingerprint differs from the existing backup's.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.Data
{
    public static class CurrentState
    {
        /// <summary>
        /// Stays null while no store can be built, so each GlobalContext access retries until
        /// creation succeeds.
        /// </summary>
        private static volatile Entities _globalContext;

        public static Entities GlobalContext
        {
            get
            {
                if (_globalContext == null)
                    _globalContext = GetDefaultEntities();

                return _globalContext;
            }
        }

        public static ApplicationMode ApplicationMode { get; set; }

        /// <summary>
        /// Starts with one free slot, so only one holder at a time; each acquire needs a matching
        /// release.
        /// </summary>
        public static SemaphoreSlim GlobalContextThrottler = new SemaphoreSlim(1);

        private static bool _debug_AlwaysHyphenateXlsx = false;
        public static bool Debug_AlwaysHyphenateXlsx
        {
            get { return _debug_AlwaysHyphenateXlsx; }
            set { _debug_AlwaysHyphenateXlsx = value; }
        }

        /// <summary>
        /// Returns null when no data store could be built. Otherwise it turns off Entity Framework
        /// proxy creation, so loaded entities are plain objects without lazy-loading proxies.
        /// </summary>
        public static Entities GetDefaultEntities(bool aIgnoreException = false)
        {
            Entities e = null;
            DataStore ds = GetDefaultDataStore(aIgnoreException);
            if (ds != null)
            {
                e = ds.Data;
                e.Configuration.ProxyCreationEnabled = false;
            }
            return e;
        }

        public static DataStore GetDefaultDataStore(bool aIgnoreException = false)
        {
            DataStore ds = null;

            try
            {
                // Enum.Parse throws for a name not in DataStoreType, which lands in the catch. A
                // parsed Unknown just leaves ds null without logging.
                DataStoreType storeType = (DataStoreType)Enum.Parse(typeof(DataStoreType), AdminSettings.DatabaseType);

                // The fields are assigned one by one without new, which compiles only because
                // every field gets a value before use; a new settings field must also be set here.
                DataStoreSettings dsset;
                dsset.Host = AdminSettings.DatabaseHost;
                dsset.DatabaseName = AdminSettings.DatabaseName;
                dsset.DatabaseAuthentication = AdminSettings.DatabaseAuthentication;
                dsset.User = AdminSettings.DatabaseUser;
                dsset.Password = AdminSettings.DatabasePassword;

                if (storeType != DataStoreType.Unknown)
                    ds = new DataStore(storeType, dsset);
            }
            catch (Exception ex)
            {
                // Unless told to ignore failures, a bad configuration is logged as fatal and the
                // application is asked to exit, yet null is still returned to this caller.
                if (!aIgnoreException)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "CurrentState", "CurrentState.GetDefaultDataStore()", ex);
                    Application.Exit();
                }
            }
            return ds;
        }

        public static DataStoreType DataStoreType
        {
            get
            {
                // Parsed again on every read and not caught here, so an invalid setting throws to
                // the caller.
                return (DataStoreType)Enum.Parse(typeof(DataStoreType), AdminSettings.DatabaseType);
            }
        }

        public static String DatabaseTypeName
        {
            get
            {
                switch (DataStoreType)
                {
                    case DataStoreType.MsSql:
                        return "Microsoft SQL Server";
                    case DataStoreType.SqlCE:
                        return "Microsoft SQL CE";
                    default:
                        return "Unknown";
                }
            }
        }

        public static void BackupSdfAndLogState(bool aCheckChanges = false)
        {
            // Zustand der SQL-CE-Datenbank über die Checksumme protokollieren und die .sdf daneben sichern
            try
            {
                // DatabaseName is used directly as the path of the .sdf, and the backup goes
                // beside it with .bak appended.
                string lSdfFile = AdminSettings.DatabaseName;
                string lBackupFile = lSdfFile + ".bak";
                // Checksum of the live file, with per-table details logged; the backup's checksum
                // below is computed without logging.
                string lChecksum = CheckSdfFileAndGenerateChecksum(new SqlCeConnectionStringBuilder { DataSource = lSdfFile, Password = AdminSettings.DatabasePassword }.ConnectionString, true);
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "CurrentState", "Checksum of '" + lSdfFile + "': " + lChecksum, null);

                // mit aCheckChanges nur sichern, wenn sich die Checksumme von der der letzten Sicherung unterscheidet
                if (aCheckChanges && File.Exists(lBackupFile)
                    && lChecksum == CheckSdfFileAndGenerateChecksum(new SqlCeConnectionStringBuilder { DataSource = lBackupFile, Password = AdminSettings.DatabasePassword }.ConnectionString, false))
                    return;

                // Reached when aCheckChanges is off, when no backup exists yet, or when the
                // checksums differ. A failed read returns an empty checksum, so two failed reads
                // look unchanged and skip this copy. The copy overwrites any older backup.
                File.Copy(lSdfFile, lBackupFile, true);
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "CurrentState", "Backup written to '" + lBackupFile + "'", null);
            }
            catch (Exception ex)
            {
                // Any failure, including a failed copy, is only logged and never rethrown.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "CurrentState", "CurrentState.BackupSdfAndLogState()", ex);
            }
        }

        /// <summary>
        /// Builds fingerprint text from each user table in name order: its name, then its row
        /// count, then its highest primary key value. It returns GetSHA512Hash of that text, or an
        /// empty string on any error. Example: table Orders with 3 rows and highest key 17 adds
        /// Orders317.
        /// </summary>
        private static string CheckSdfFileAndGenerateChecksum(string aConnectionString, bool aWriteLogInfo)
        {
            // Checksumme für Datenbankinhalt
            string hash = "";

            try
            {
                SqlCeConnection conn = new SqlCeConnection(aConnectionString);
                conn.Open();

                SqlCeCommand cmdAllTables = conn.CreateCommand();
                SqlCeCommand cmd = conn.CreateCommand();
                // Views and the migration history table are left out, and sorting by name keeps
                // the fingerprint independent of catalog order.
                cmdAllTables.CommandText = "select table_name" +
                                        " from information_schema.tables where TABLE_TYPE <> 'VIEW'" +
                                        "AND table_name <> '__MigrationHistory' ORDER BY table_name";
                SqlCeDataReader dr = cmdAllTables.ExecuteReader();
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Load(dr);

                if (dt.Rows.Count > 0)
                {
                    foreach (var item in dt.Rows)
                    {
                        // Tabellennamen in Hash packen
                        var tableName = ((System.Data.DataRow)item)[0].ToString();
                        hash += tableName;

                        // Zeilenanzahl Tabelle in Hash packen
                        cmd.CommandText = "SELECT COUNT(*) FROM [" + tableName.Replace("]", "]]") + "]";
                        object tableRows = cmd.ExecuteScalar();
                        var tableRowsString = tableRows.ToString();
                        hash += tableRowsString;

                        if (aWriteLogInfo)
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "CurrentState", "Table '" + tableName + "' - Rows: " + tableRowsString, null);

                        // Maximum des Primary-Key-Index in Hash packen
                        if (tableName != "SearchValues")
                        {
                            // SearchValues skips this step but still adds its name and row count.
                            // Here the primary key column is looked up with single quotes doubled
                            // inside the literal.
                            cmd.CommandText = "SELECT INDEX_NAME, COLUMN_NAME" +
                                              "\r\n                                      FROM INFORMATION_SCHEMA.INDEXES" +
                                              "\r\n                                      WHERE PRIMARY_KEY = 1" +
                                              "\r\n                                      AND TABLE_NAME = '" + tableName.Replace("'", "''") + "'";
                            SqlCeDataReader drPrimaryName = cmd.ExecuteReader();
                            // Only the first key column returned is used, and a table without a
                            // primary key adds nothing here.
                            if (drPrimaryName.Read())
                            {
                                var pri_column_name = drPrimaryName[1].ToString();
                                cmd.CommandText = "SELECT MAX([" + pri_column_name.Replace("]", "]]") + "]) FROM [" + tableName.Replace("]", "]]") + "]";
                                object maxIndex = cmd.ExecuteScalar();
                                // MAX over an empty table gives DBNull, whose ToString adds no
                                // characters.
                                string pri_max = maxIndex == null ? "" : maxIndex.ToString();
                                hash += pri_max;
                                if (aWriteLogInfo)
                                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "CurrentState", "Table '" + tableName + "' - Maximum Index: " + pri_max, null);
                            }
                        }
                    }
                }
                else
                {
                    if (aWriteLogInfo)
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "CurrentState", "Currently no tables are created. First run!", null);
                }

                dr.Close();
                dr.Dispose();
                cmd.Dispose();
                cmdAllTables.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "CurrentState", "Error reading database infos", ex);
                return "";
            }
            return hash.GetSHA512Hash();
        }
    }
}
