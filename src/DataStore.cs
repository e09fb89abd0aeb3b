/*
 * Builds an Entity Framework context over either SQL Server or a password-protected SQL Server
 * Compact file, and runs code-first migrations against it. The constructor creates the Entities
 * context for the chosen store type first, then the migrations Configuration, which reads that
 * context's connection string, so this order is fixed. CheckMigrations and InitializeDatabase both
 * use that Configuration. InitializeDatabase installs a process-wide migrate-to-latest initializer
 * and, on a Compact error, retries after recompacting the file with DatabasePasswordForSdf. Static
 * helpers detect the SQL Server version and record it in ServerVersion and the Coop bulk log, pick
 * the store type from the INI file, and parse or clean connection strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.SqlServer;
using System.Data.Entity.SqlServerCompact;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Data.Entity.Core.Mapping;
using GartetixX = Gartetix.GartetixX;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Validation;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;
using Microsoft.Win32;
using Gartetix.GartetixX.Coop;

namespace Gartetix.GartetixX.Data
{
    public class DataStore
    {
        /// <summary>
        /// Password given to SqlCeEngine.Compact in the Compact recovery path of
        /// InitializeDatabase; it is derived from a literal on every read rather than stored.
        /// </summary>
        public static string DatabasePasswordForSdf
        {
            get { return "PLACEHOLDER_SDF_PASSWORD".Reverse().ChangeCase(); }
        }
        /// <summary>
        /// Last (raw version string, product name) pair recorded by CheckSqlServerVersion when its
        /// remember flag is set. It is null until then, and GetDatabaseTypeFromIniFile passes it on
        /// when it sets up a default connection.
        /// </summary>
        public static Tuple<string, string> ServerVersion = null;

        #region Fields

        /// <summary>
        /// Decides which provider name and SQL generator CreateConfiguration registers.
        /// </summary>
        private DataStoreType _dataStoreType;
        /// <summary>
        /// Created once in the constructor and exposed through Data; it stays null for a store type
        /// the constructor's switch does not handle.
        /// </summary>
        private Entities _dataEntities;
        /// <summary>
        /// Migration configuration bound to the context's connection and shared by CheckMigrations
        /// and InitializeDatabase.
        /// </summary>
        private Configuration _configuration;

        #endregion

        /// <summary>
        /// Initializes a new instance of data store.
        /// </summary>
        /// <param name="aDataStoreType">Type of data store.</param>
        /// <param name="aDatabaseSettings">Settings object.</param>
        public DataStore(DataStoreType aDataStoreType, DataStoreSettings aDatabaseSettings)
        {
            _dataStoreType = aDataStoreType;
            // Only MsSql and SqlCE build a context; any other value leaves _dataEntities null, and
            // CreateConfiguration then leaves TargetDatabase unset.
            switch (aDataStoreType)
            {
                case DataStoreType.MsSql:
                    // net48: "System.Data.SqlClient" ist in der machine.config registriert, die EF-Provider in SqlServerConfig
                    _dataEntities = CreateMsSqlEntities(aDatabaseSettings);
                    break;

                case DataStoreType.SqlCE:
                    // net48: "System.Data.SqlServerCe.4.0" (SqlCeProviderFactory) wird in SqlServerConfig registriert
                    _dataEntities = CreateSqlCEEntities(aDatabaseSettings);
                    break;
            }

            // Must run after the switch, because CreateConfiguration reads the connection string
            // of the context just created.
            CreateConfiguration();
        }

        public Entities Data
        {
            get { return _dataEntities; }
        }

        /// <summary>
        /// This method configures a default <see cref="Configuration" /> instance for database access.
        /// </summary>
        private void CreateConfiguration()
        {
            _configuration = new Configuration();

            switch (_dataStoreType)
            {
                case DataStoreType.MsSql:
                    // The invariant name matches the one the SqlClient provider services are
                    // registered under in SqlServerConfig, so DbMigrator resolves that provider
                    // for this connection.
                    _configuration.TargetDatabase = new DbConnectionInfo(_dataEntities.Database.Connection.ConnectionString, "System.Data.SqlClient");
                    _configuration.SetSqlGenerator("System.Data.SqlClient", new SqlServerMigrationSqlGenerator());
                    break;

                case DataStoreType.SqlCE:
                    _configuration.TargetDatabase = new DbConnectionInfo(_dataEntities.Database.Connection.ConnectionString, "System.Data.SqlServerCe.4.0");
                    // Registers the Compact generator under the same invariant name as
                    // TargetDatabase, so migration operations for this store are turned into
                    // Compact SQL.
                    _configuration.SetSqlGenerator("System.Data.SqlServerCe.4.0", new SqlCeMigrationSqlGenerator());
                    break;
            }
        }

        /// <summary>
        /// Sets the initializer of the database. This includes the automatic migration implementation.
        /// </summary>
        private void SetInitializer(Configuration aConfiguration)
        {
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Verbose, this, "SetInitializer()");
            // The initializer is static for the Entities type, so it applies to every Entities
            // instance in the AppDomain. Passing true makes EF run the migrations over the
            // connection of the context being initialized.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<Entities, Configuration>(true, aConfiguration));
        }

        /// <summary>
        /// Returns the count of the local migrations, the applied migrations and the pending migrations. Use <seealso cref="InitializeDatabase"/> to apply the migrations to the database.
        /// </summary>
        /// <param name="aLocalMigrations">The count of the migrations that are stored in the assembly.</param>
        /// <param name="aAppliedMigrations">The count of the migrations that are already applied to the database.</param>
        /// <param name="aPendingMigrations">The count of the migrations that are not applied to the database yet.</param>
        /// <returns></returns>
        public bool CheckMigrations(out int aLocalMigrations, out int aAppliedMigrations, out int aPendingMigrations)
        {
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Verbose, this, "CheckMigrations()");

            try
            {
                // A new migrator is built on each call and reads migration history from the
                // database named by TargetDatabase, so an unreachable server surfaces here and
                // falls into the catch.
                var vMigrator = new DbMigrator(_configuration);
                aAppliedMigrations = vMigrator.GetDatabaseMigrations().Count();
                // Pending means local migrations that are not yet in the history; for example, 5
                // in the assembly with 3 applied leaves 2 pending.
                aPendingMigrations = vMigrator.GetPendingMigrations().Count();
                aLocalMigrations = vMigrator.GetLocalMigrations().Count();
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, this, "Error while checking migrations for the database", ex);
                // On any failure all three counts are zero and false is returned, so callers must
                // check the result before relying on the zeros.
                aLocalMigrations = 0;
                aAppliedMigrations = 0;
                aPendingMigrations = 0;
                return false;
            }
        }

        /// <summary>
        /// Follows the same sequence as InitializeDatabase, but it is always forced and has no
        /// error handling, so SQL and Compact errors reach the caller unchanged.
        /// </summary>
        public void InitializeOnlineDatabase()
        {
            SetInitializer(_configuration);
            // Passing true runs the initializer even if it already ran for Entities in this
            // AppDomain, applying any pending migrations now.
            Data.Database.Initialize(true);
            // Runs a real query so that connection or mapping failures surface in this call
            // instead of at a later first use.
            var test = Data.Users.FirstOrDefault();
        }

        /// <summary>
        /// Initializes the database with the migrations stored in assembly.
        /// </summary>
        /// <param name="forceInitialize">Determines if the database should be initialized in any case. Otherwise the database is only initialized if it does not exist only.</param>
        public void InitializeDatabase(bool forceInitialize)
        {
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Verbose, this, "InitializeDatabase()");

            try
            {
                SetInitializer(_configuration);
                // With false, EF skips initialization when it has already run for Entities in this
                // AppDomain.
                Data.Database.Initialize(forceInitialize);
                // Forces a round trip inside the try, so a failure here is caught by the handlers
                // below.
                var test = Data.Users.FirstOrDefault();
            }
            catch (SqlException sqlException)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, this, "Error while initializing the MsSql database", sqlException);

                // Joins every SqlError message, one per line; two errors give the first message, a
                // newline, then the second. The new exception carries only this text, not the
                // SqlException itself.
                string messageDetails = "";
                foreach (SqlError err in sqlException.Errors)
                {
                    if (messageDetails.Length > 0)
                    {
                        messageDetails += Environment.NewLine;
                    }

                    messageDetails += err.Message;
                }

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, this, "Details: " + messageDetails);

                throw new Exception(messageDetails);
            }
            catch (SqlCeException sqlCeException)
            {
                // A Compact error is treated as a possible password mismatch: the file is
                // rewritten with DatabasePasswordForSdf and initialization is retried once.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Verbose, this, "SqlCE: Maybe password should be changed", sqlCeException);
                try
                {
                    // The engine is opened with the current connection string, but with its
                    // Password cleared.
                    var engine = new SqlCeEngine(new SqlCeConnectionStringBuilder(Data.Database.Connection.ConnectionString) { Password = "" }.ConnectionString);
                    engine.Compact($"Data Source=; Password={DataStore.DatabasePasswordForSdf};");

                    // Retries with the same force flag; a second failure is flattened like the
                    // generic case below, but is not logged here.
                    Data.Database.Initialize(forceInitialize);
                }
                catch (Exception ex)
                {
                    // Concatenates the message of ex and of each nested InnerException, outermost
                    // first, one per line; an exception wrapping a single inner exception gives
                    // two lines.
                    string messageDetails = ex.Message;
                    Exception innerEx = ex.InnerException;
                    while (innerEx != null)
                    {
                        messageDetails = messageDetails + Environment.NewLine + innerEx.Message;
                        innerEx = innerEx.InnerException;
                    }

                    throw new Exception(messageDetails);
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, this, "Unknown error while initializing the database", ex);
                // Uses the same flattening as the Compact retry path; the original exception is
                // logged above but not attached to the new one.
                string messageDetails = ex.Message;
                Exception innerEx = ex.InnerException;
                while (innerEx != null)
                {
                    messageDetails = messageDetails + Environment.NewLine + innerEx.Message;
                    innerEx = innerEx.InnerException;
                }

                throw new Exception(messageDetails);
            }
        }

        /// <summary>
        /// Records the server version for an existing context: SQL Server connections are probed by
        /// the string overload, and any other connection type is reported as Compact. Returns false
        /// when the context is null, the probe fails, or the server's major version is below 10.
        /// </summary>
        public static bool CheckSqlServerVersion(Entities aContext, out Tuple<string, string> aServerVersion, bool aRememberServerVersion = true)
        {
            bool returnValue = true;
            // This default pair is what comes back when aContext is null, since the throw happens
            // before either branch assigns.
            aServerVersion = new Tuple<string, string>("", "Unknown");

            try
            {
                if (aContext != null)
                {
                    if (aContext.Database.Connection.GetType() == typeof(SqlConnection))
                    {
                        // Passes false so the inner call does not record; recording happens once
                        // below, driven by this method's own flag.
                        returnValue = CheckSqlServerVersion(aContext.Database.Connection.ConnectionString, out aServerVersion, false);
                    }
                    else
                    {
                        // Item1 stays empty, so the bulk log entry below reads "Sql Compact
                        // Edition " with a trailing space left by the format.
                        aServerVersion = new Tuple<string, string>(string.Empty, "Sql Compact Edition");
                        returnValue = true;
                    }
                }
                else
                {
                    throw new Exception("Provided Entities was null");
                }
            }
            catch (Exception vException)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "DataStore.CheckMsSqlServerVersion", "Could not establish Context DbConnection", vException);
                returnValue = false;
            }

            // Unlike the string overload, this flag defaults to true here.
            if (aRememberServerVersion)
            {
                ServerVersion = aServerVersion;

                // When the list has entries, the version line goes just before the last one, so
                // the current last entry stays at the end: [A, B] becomes [A, version, B]. An
                // empty list simply receives the line.
                if (Coop.Coop.BulkLoggingMessages.Count >= 1)
                {
                    Coop.Coop.BulkLoggingMessages.Insert(Coop.Coop.BulkLoggingMessages.Count - 1, new Tuple<string, string, Exception>("Database Version", string.Format("{0} {1}", ServerVersion.Item2, string.IsNullOrWhiteSpace(ServerVersion.Item1) ? "" : ServerVersion.Item1), null));
                }
                else
                {
                    Coop.Coop.BulkLoggingMessages.Add(new Tuple<string, string, Exception>("Database Version", string.Format("{0} {1}", ServerVersion.Item2, string.IsNullOrWhiteSpace(ServerVersion.Item1) ? "" : ServerVersion.Item1), null));
                }
            }

            return returnValue;

        }

        /// <summary>
        /// Opens a SqlConnection, reads its ServerVersion and maps the major number to a product
        /// name. The out pair is (raw version string, name) and is assigned on every path,
        /// including failures.
        /// </summary>
        public static bool CheckSqlServerVersion(string aConnectionString, out Tuple<string, string> aServerVersion, bool aRememberServerVersion = false)
        {
            bool returnValue = true;
            string vSQLServerVersionString = string.Empty;
            string vSQLServerName = string.Empty;

            try
            {
                if (!string.IsNullOrWhiteSpace(aConnectionString))
                {
                    SqlConnection vConnection = null;
                    try
                    {
                        vConnection = new SqlConnection();
                        vConnection.ConnectionString = aConnectionString;
                        // Open throws for unreachable servers or bad credentials; the rethrow and
                        // the outer catch turn that into a logged false with an empty version and
                        // name.
                        vConnection.Open();

                        vSQLServerVersionString = vConnection.ServerVersion;

                        // The text before the first dot is the major version; a string starting
                        // with "13." yields 13.
                        string[] vSQLServerVersion = vSQLServerVersionString.Split('.');

                        var vSQLServerVersionInt = 0;
                        // TryParse leaves 0 on failure; the check below then keeps the result
                        // true, while the name chain maps 0 to the oldest bucket.
                        bool vParseSuccess = Int32.TryParse(vSQLServerVersion[0], out vSQLServerVersionInt);

                        // A major version below 10 makes the method return false, but the name is
                        // still filled in.
                        if (vParseSuccess && vSQLServerVersionInt < 10)
                        {
                            returnValue = false;
                        }

                        if (vSQLServerVersionInt < 9)
                        {
                            vSQLServerName = "Older than SQL Server 2005";
                        }

                        else if (vSQLServerVersionInt == 9)
                        {
                            vSQLServerName = "SQL Server 2005";
                        }

                        else if (vSQLServerVersionInt == 10)
                        {
                            // For major 10, the second dot-separated segment, compared as text,
                            // picks the name; any other value falls back to the plain 2008 label.
                            if (vSQLServerVersion[1] == "25")
                            {
                                vSQLServerName = "SQL Azure";
                            }

                            else if (vSQLServerVersion[1] == "5")
                            {
                                vSQLServerName = "SQL Server 2008 R2";
                            }

                            else
                            {
                                vSQLServerName = "SQL Server 2008";
                            }
                        }

                        else if (vSQLServerVersionInt == 11)
                        {
                            vSQLServerName = "SQL Server 2012";
                        }

                        else if (vSQLServerVersionInt == 12)
                        {
                            vSQLServerName = "SQL Server 2014";
                        }

                        else if (vSQLServerVersionInt == 13)
                        {
                            vSQLServerName = "SQL Server 2016";
                        }

                        else if (vSQLServerVersionInt == 14)
                        {
                            vSQLServerName = "SQL Server 2017";
                        }

                        else if (vSQLServerVersionInt == 15)
                        {
                            vSQLServerName = "SQL Server 2019";
                        }

                        else if (vSQLServerVersionInt == 16)
                        {
                            vSQLServerName = "SQL Server 2022";
                        }

                        else if (vSQLServerVersionInt > 16)
                        {
                            vSQLServerName = "Newer than SQL Server 2022";
                        }

                        else
                        {
                            vSQLServerName = "Unknown";
                        }

                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // The connection is closed and disposed whether Open and the parsing
                        // succeeded or not.
                        if (vConnection != null)
                        {
                            vConnection.Close();
                            vConnection.Dispose();
                        }
                    }
                }
                else
                {
                    // An empty or whitespace string also ends in the outer catch, giving false and
                    // an empty pair.
                    throw new Exception("ConnectionString was null or empty");
                }
            }

            catch (Exception vException)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "DataStore.CheckMsSqlServerVersion", "Could not establish MSSQL DBConnection", vException);
                returnValue = false;
            }

            // Built after the try so that it is also set on failure, holding whatever had been
            // read before the error.
            aServerVersion = new Tuple<string, string>(vSQLServerVersionString, vSQLServerName);

            // Off by default here; the Entities overload calls this with false and does its own
            // recording.
            if (aRememberServerVersion)
            {
                ServerVersion = aServerVersion;

                if (Coop.Coop.BulkLoggingMessages.Count >= 1)
                {
                    Coop.Coop.BulkLoggingMessages.Insert(Coop.Coop.BulkLoggingMessages.Count - 1, new Tuple<string, string, Exception>("Database Version", string.Format("{0} {1}", ServerVersion.Item2, string.IsNullOrWhiteSpace(ServerVersion.Item1) ? "" : ServerVersion.Item1), null));
                }
                else
                {
                    Coop.Coop.BulkLoggingMessages.Add(new Tuple<string, string, Exception>("Database Version", string.Format("{0} {1}", ServerVersion.Item2, string.IsNullOrWhiteSpace(ServerVersion.Item1) ? "" : ServerVersion.Item1), null));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Maps the "Datenbank" value of the INI section "ODBC" to a ServerType and, for SQL
        /// Server, moves pmxdb.ini from the INI folder into the database INI folder. In offline
        /// mode nothing is read and None is returned; other errors are logged and rethrown.
        /// </summary>
        public static ServerType GetDatabaseTypeFromIniFile()
        {
            ServerType vReturnValue = ServerType.None;

            try
            {
                if (!(RightsManager.IsInOfflineMode))
                {
                    string vConnectionText = IniTools.INIRead("ODBC", "Datenbank", "", IniTools.IniFilePath);

                    int vConnectionNumber = 0;
                    // Only the numbers 2 and 3 lead anywhere: 2 maps to MSSQL and 3 to SQLCE.
                    // Empty text, non-numeric text and other numbers are logged and leave None.
                    bool vParseSuccess = int.TryParse(vConnectionText, out vConnectionNumber);

                    if (!string.IsNullOrWhiteSpace(vConnectionText) && vParseSuccess)
                    {
                        if ((vConnectionNumber == 2 || vConnectionNumber == 3))
                        {
                            vReturnValue = (ServerType)(vConnectionNumber == 2 ? (int)ServerType.MSSQL : (int)ServerType.SQLCE);
                        }
                        else
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "MigrateDatabaseConnectionString", "Could not determine Database-Type-Setting by INI.");
                        }
                    }
                    else
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "MigrateDatabaseConnectionString", "Could not determine Database-Type-Setting by INI.");
                    }

                    switch (vReturnValue)
                    {
                        case ServerType.None:
                            break;
                        case ServerType.MSSQL:
                            //Following Migration-Routine should only happen when MSSQL is the only allowed Database
                            if (!File.Exists(Path.Combine(IniTools.DbIniPath, "pmxdb.ini")))
                            {
                                if (File.Exists(Path.Combine(IniTools.IniPath, "pmxdb.ini")))
                                {
                                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Duty, "MigrateDatabaseConnectionString", "pmxdb.ini found in Ini-Folder.");
                                    File.Copy(Path.Combine(IniTools.IniPath, "pmxdb.ini"), Path.Combine(IniTools.DbIniPath, "pmxdb.ini"));
                                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Duty, "MigrateDatabaseConnectionString", "pmxdb.ini moved to pool.");

                                    string vNewFileName = string.Empty;

                                    try
                                    {
                                        // The backup name joins year, month and day with no
                                        // padding or separators.
                                        string vRenameTarget = "pmxdb_{0}{1}{2}.bak";
                                        vNewFileName = string.Format(vRenameTarget, DateTime.Now.Date.Year, DateTime.Now.Date.Month, DateTime.Now.Date.Day);
                                        // The original is copied aside and deleted only when no
                                        // backup of that name exists; a second run on the same day
                                        // leaves the original in the INI folder.
                                        if (!File.Exists(Path.Combine(IniTools.IniPath, vNewFileName)))
                                        {
                                            File.Copy(Path.Combine(IniTools.IniPath, "pmxdb.ini"), Path.Combine(IniTools.IniPath, vNewFileName));
                                            File.Delete(Path.Combine(IniTools.IniPath, "pmxdb.ini"));
                                        }

                                        // This break leaves the switch from inside the try,
                                        // skipping the break further down.
                                        break;
                                    }
                                    catch
                                    {
                                        // A failed backup is only logged; the copy into the
                                        // database INI folder has already happened.
                                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "MigrateDatabaseConnectionString", "Could not rename old pmxdb.ini File. Error not critical, file will not be copied.");
                                        break;
                                    }
                                }
                                else
                                {
                                    // The int passed here is the value of ServerType.MSSQL.
                                    Coop.Coop.SetUpDefaultDatabaseConnection((int)vReturnValue, RightsManager.IsInOfflineMode, ServerVersion);
                                }
                            }
                            else
                            {
                                //No Actiones needed, all Files are in place and the Connectionstring-Migration was therefore successful
                            }

                            break;

                        case ServerType.SQLCE:
                            //No Actiones needed, all Files are in place and the Connectionstring-Migration was therefore successful
                            break;

                        case ServerType.SQLite:
                            break;

                        case ServerType.PostgreSQL:
                            break;

                        default:

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "DataStore.GetDatabaseTypeFromIniFile()", "Error while getting ServerType.", ex);
                // Rethrows the original exception after logging, unlike the offline and bad-value
                // cases, which simply return None.
                throw;
            }

            return vReturnValue;
        }

        /// <summary>
        /// The four getters each parse the whole string with SqlConnectionStringBuilder, which
        /// throws for keywords SqlClient does not know, such as Provider, so pass OLE DB style
        /// strings through CleanMsSqlConnectionString first. Missing keys come back as empty
        /// strings.
        /// </summary>
        public static string GetMsSqlHost(string aString)
        {
            SqlConnectionStringBuilder vStringBuilder = new SqlConnectionStringBuilder(aString);
            return vStringBuilder.DataSource;
        }

        public static string GetMsSqlDatabaseName(string aString)
        {
            SqlConnectionStringBuilder vStringBuilder = new SqlConnectionStringBuilder(aString);
            return vStringBuilder.InitialCatalog;
        }

        public static string GetMsSqlUser(string aString)
        {
            SqlConnectionStringBuilder vStringBuilder = new SqlConnectionStringBuilder(aString);
            return vStringBuilder.UserID;
        }

        public static string GetMsSqlPassword(string aString)
        {
            SqlConnectionStringBuilder vStringBuilder = new SqlConnectionStringBuilder(aString);
            return vStringBuilder.Password;
        }

        /// <summary>
        /// Removes the SQLOLEDB provider entry in whichever of two spellings is found first, then
        /// trims whitespace and any leading spaces or semicolons; "Provider=SQLOLEDB;Data Source=x"
        /// becomes "Data Source=x". A null argument throws at Contains.
        /// </summary>
        public static string CleanMsSqlConnectionString(string aDatabaseConnectionString)
        {
            if (aDatabaseConnectionString.Contains("Provider=SQLOLEDB"))
            {
                aDatabaseConnectionString = aDatabaseConnectionString.Replace("Provider=SQLOLEDB", "");
            }
            else if (aDatabaseConnectionString.Contains("Provider = SQLOLEDB"))
            {
                aDatabaseConnectionString = aDatabaseConnectionString.Replace("Provider = SQLOLEDB", "");
            }

            aDatabaseConnectionString = aDatabaseConnectionString.Trim();
            aDatabaseConnectionString = aDatabaseConnectionString.TrimStart(new char[] { ' ', ';' });

            return aDatabaseConnectionString;
        }

        private Entities CreateMsSqlEntities(DataStoreSettings aDatabaseSettings)
        {
            // The factory is the provider registered as System.Data.SqlClient, so its builder can
            // be cast to SqlConnectionStringBuilder.
            DbProviderFactory vFactory = DbProviderFactories.GetFactory("System.Data.SqlClient");

            SqlConnectionStringBuilder vConnectionString = (SqlConnectionStringBuilder)vFactory.CreateConnectionStringBuilder();
            vConnectionString.DataSource = aDatabaseSettings.Host;
            vConnectionString.InitialCatalog = aDatabaseSettings.DatabaseName;
            // DatabaseAuthentication set to false means Windows integrated security, and the user
            // and password are then ignored.
            if (!aDatabaseSettings.DatabaseAuthentication)
            {
                vConnectionString.IntegratedSecurity = true;
            }
            else
            {
                vConnectionString.UserID = aDatabaseSettings.User;
                vConnectionString.Password = aDatabaseSettings.Password;
            }

            // The pool cap and MultipleActiveResultSets are fixed here rather than taken from the
            // settings.
            vConnectionString.MaxPoolSize = 150;

            vConnectionString.MultipleActiveResultSets = true;

            DbConnection vConnection = vFactory.CreateConnection();
            vConnection.ConnectionString = vConnectionString.ConnectionString;

            // Sets a static, process-wide default, so whichever store was created last decides the
            // connection factory EF uses for contexts built without an explicit connection.
            Database.DefaultConnectionFactory = new SqlConnectionFactory(vConnectionString.ConnectionString);

            return new Entities(vConnection, true);
        }

        private Entities CreateSqlCEEntities(DataStoreSettings aDatabaseSettings)
        {
            var vConnString = new SqlCeConnectionStringBuilder();
            // FlushInterval and FileAccessRetryTimeout are in seconds and DefaultLockTimeout in
            // milliseconds; together they control how soon writes reach the file and how long a
            // locked file or row is waited for.
            vConnString.FlushInterval = 1;
            vConnString.MaxDatabaseSize = 4091;
            vConnString.DefaultLockTimeout = 10000; //WRKDS-1183        
            vConnString.FileAccessRetryTimeout = 30; //WRKDS-1183        

            vConnString.Password = aDatabaseSettings.Password;
            // DatabaseName is used as the .sdf file path, and the same value is checked with
            // File.Exists below.
            vConnString.DataSource = aDatabaseSettings.DatabaseName;

            // A missing file is created empty, with the configured password, before the context
            // opens it; an existing file is opened as it is.
            if (!File.Exists(aDatabaseSettings.DatabaseName))
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Verbose, this, "CreateSqlCEEntities(DataStoreSettings aDatabaseSettings) file does not exist, creating new file");
                var vSqlEngine = new SqlCeEngine(vConnString.ConnectionString);
                vSqlEngine.CreateDatabase();
            }
            // Replaces the process-wide default connection factory, as the SQL Server path does.
            Database.DefaultConnectionFactory = new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0", vConnString.DataSource, vConnString.ConnectionString);
            return new Entities(new SqlCeConnection(vConnString.ConnectionString), true);

        }
    }
}
