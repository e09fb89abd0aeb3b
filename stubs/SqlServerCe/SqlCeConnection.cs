// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Data.Common;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>A SQL CE connection whose ".sdf" file is really a SQLite database.</summary>
    public sealed class SqlCeConnection : DbConnection, ICloneable
    {
        static SqlCeConnection() { SqliteUdfs.RegisterAll(); }

        private string _connectionString = "";
        private SqliteConnection _inner;
        private ConnectionState _state = ConnectionState.Closed;
        internal SqlCeTransaction CurrentTransaction;

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                if (_state != ConnectionState.Closed) throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
                _connectionString = value ?? "";
            }
        }

        /// <summary>Full path of the database file the connection string points to.</summary>
        internal string FilePath => ResolvePath(new SqlCeConnectionStringBuilder(_connectionString).DataSource);
        internal SqliteConnection Inner => _inner;

        public override string Database => new SqlCeConnectionStringBuilder(_connectionString).DataSource;
        public override string DataSource => new SqlCeConnectionStringBuilder(_connectionString).DataSource;
        public override string ServerVersion => "4.0.8876.1";
        public override ConnectionState State => _state;
        public override int ConnectionTimeout => 0;
        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        internal static string ResolvePath(string dataSource)
        {
            if (string.IsNullOrWhiteSpace(dataSource)) throw new ArgumentException("The connection string has no Data Source.");
            string path = dataSource.Trim().Trim('"');
            const string dd = "|DataDirectory|";
            if (path.StartsWith(dd, StringComparison.OrdinalIgnoreCase))
            {
                string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                path = Path.Combine(dir, path.Substring(dd.Length).TrimStart('\\', '/'));
            }
            if (Path.DirectorySeparatorChar == '/') path = path.Replace('\\', '/');
            return Path.GetFullPath(path);
        }

        public override void Open()
        {
            if (_state == ConnectionState.Open) return;
            // Only Data Source and Default Lock Timeout are read when opening, so Password,
            // Encrypt, the size limits and the other builder keys have no effect here, whereas SQL
            // Server Compact checks the password of an encrypted database.
            var csb = new SqlCeConnectionStringBuilder(_connectionString);
            string path = ResolvePath(csb.DataSource);
            if (!File.Exists(path))
                throw new SqlCeException("The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]", 25046);
            // Default Lock Timeout is in milliseconds, but SQLite is given whole seconds and at
            // least one: the default 2000 gives 2 and 500 gives 1.
            int timeout = Math.Max(1, csb.DefaultLockTimeout / 1000);
            _inner = new SqliteConnection("Data Source=" + path + ";Version=3;Enlist=False;Default Timeout=" + timeout + ";");
            try
            {
                _inner.Open();
                using (var cmd = _inner.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA foreign_keys = ON;";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                _inner.Dispose();
                _inner = null;
                throw SqlCeException.From(e, null);
            }
            _state = ConnectionState.Open;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (_state == ConnectionState.Closed) return;
            if (CurrentTransaction != null) { try { CurrentTransaction.Rollback(); } catch (Exception) { } CurrentTransaction = null; }
            _inner?.Dispose();
            _inner = null;
            _state = ConnectionState.Closed;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public new SqlCeTransaction BeginTransaction() => (SqlCeTransaction)BeginDbTransaction(IsolationLevel.Unspecified);
        public new SqlCeTransaction BeginTransaction(IsolationLevel level) => (SqlCeTransaction)BeginDbTransaction(level);

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (_state != ConnectionState.Open) throw new InvalidOperationException("BeginTransaction requires an open connection.");
            // SQL Server Compact allows nested transactions on one connection, but here a second
            // BeginTransaction before the first one ends always throws.
            if (CurrentTransaction != null) throw new InvalidOperationException("SQLite (standing in for SQL CE) does not support parallel transactions on one connection.");
            var level = isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel;
            // Every level other than Serializable, such as RepeatableRead or Snapshot, is still
            // reported by IsolationLevel but runs on SQLite as ReadCommitted.
            var inner = _inner.BeginTransaction(level == IsolationLevel.Serializable ? IsolationLevel.Serializable : IsolationLevel.ReadCommitted);
            return CurrentTransaction = new SqlCeTransaction(this, inner, level);
        }

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException("SQL Server Compact does not support ChangeDatabase.");

        public new SqlCeCommand CreateCommand() => new SqlCeCommand { Connection = this };
        protected override DbCommand CreateDbCommand() => CreateCommand();

        public object Clone() => new SqlCeConnection(_connectionString);

        public override DataTable GetSchema() => GetSchema("MetaDataCollections");
        public override DataTable GetSchema(string collectionName) => GetSchema(collectionName, new string[0]);
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (_state != ConnectionState.Open) throw new InvalidOperationException("GetSchema requires an open connection.");
            return _inner.GetSchema(collectionName, restrictionValues);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    public enum CommitMode { Deferred = 0, Immediate = 1 }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;
        private SqliteTransaction _inner;
        private readonly IsolationLevel _level;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner, IsolationLevel level)
        {
            _connection = connection; _inner = inner; _level = level;
        }

        internal SqliteTransaction Inner => _inner;
        public new SqlCeConnection Connection => _inner == null ? null : _connection;
        protected override DbConnection DbConnection => Connection;
        public override IsolationLevel IsolationLevel => _level;

        public override void Commit() => Commit(CommitMode.Deferred);

        /// <summary>SQLite always writes through on commit, so both modes behave like Immediate.</summary>
        public void Commit(CommitMode mode)
        {
            if (_inner == null) throw new InvalidOperationException("This transaction has already been committed or rolled back.");
            try { _inner.Commit(); }
            catch (SqliteException e) { throw SqlCeException.From(e, "COMMIT"); }
            finally { Done(); }
        }

        public override void Rollback()
        {
            if (_inner == null) throw new InvalidOperationException("This transaction has already been committed or rolled back.");
            try { _inner.Rollback(); } finally { Done(); }
        }

        private void Done()
        {
            _inner?.Dispose();
            _inner = null;
            if (_connection.CurrentTransaction == this) _connection.CurrentTransaction = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _inner != null) { try { Rollback(); } catch (Exception) { } }
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlCeConnectionStringBuilder() { }
        public SqlCeConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }

        private string Str(string key, string alias = null)
        {
            if (TryGetValue(key, out var v) || (alias != null && TryGetValue(alias, out v))) return Convert.ToString(v);
            return "";
        }
        private int Int(string key, int fallback) => int.TryParse(Str(key), out var i) ? i : fallback;

        public string DataSource { get => Str("Data Source", "DataSource"); set => this["Data Source"] = value; }
        public string Password { get => Str("Password", "Pwd"); set => this["Password"] = value; }
        public int MaxDatabaseSize { get => Int("Max Database Size", 256); set => this["Max Database Size"] = value; }
        public int MaxBufferSize { get => Int("Max Buffer Size", 1024); set => this["Max Buffer Size"] = value; }
        public int FlushInterval { get => Int("Flush Interval", 10); set => this["Flush Interval"] = value; }
        public int DefaultLockTimeout { get => Int("Default Lock Timeout", 2000); set => this["Default Lock Timeout"] = value; }
        public int DefaultLockEscalation { get => Int("Default Lock Escalation", 100); set => this["Default Lock Escalation"] = value; }
        public int FileAccessRetryTimeout { get => Int("File Access Retry Timeout", 0); set => this["File Access Retry Timeout"] = value; }
        public int AutoshrinkThreshold { get => Int("Autoshrink Threshold", 60); set => this["Autoshrink Threshold"] = value; }
        public string FileMode { get => Str("File Mode", "Mode"); set => this["File Mode"] = value; }
        public string TempFilePath { get => Str("Temp File Directory"); set => this["Temp File Directory"] = value; }
        /// <summary>
        /// Only the exact text "True" counts, so "Encrypt=true" in a connection string reads as
        /// false in this stub, while the public builder accepts such values in any case.
        /// </summary>
        public bool Encrypt { get => Str("Encrypt") == "True"; set => this["Encrypt"] = value; }
        public bool CaseSensitive { get => Str("Case Sensitive") == "True"; set => this["Case Sensitive"] = value; }
        public bool PersistSecurityInfo { get => Str("Persist Security Info") == "True"; set => this["Persist Security Info"] = value; }
    }

    /// <summary>Errors carry SQL CE native error numbers; the SQLite error is copied into the message, never nested.</summary>
    [Serializable]
    public sealed class SqlCeException : DbException
    {
        /// <summary>
        /// HResult is always 0x80004005, and there is no Errors collection as SQL Server Compact's
        /// exception has, so callers get only Message and NativeError.
        /// </summary>
        public SqlCeException(string message, int nativeError) : base(message) { NativeError = nativeError; HResult = unchecked((int)0x80004005); }
        public SqlCeException(string message) : this(message, 0) { }

        public int NativeError { get; }

        internal static SqlCeException From(SqliteException e, string sql)
        {
            string detail = (e.Message.StartsWith("SQLite error", StringComparison.Ordinal) ? e.Message.Substring(12) : e.Message).Trim().Replace("\r", "").Replace("\n", ": ");
            string lower = detail.ToLowerInvariant();
            // The native number comes from keywords in the SQLite text and the first match wins,
            // else 25000; a unique-constraint message, for example, gives 25016.
            int native =
                lower.Contains("unique constraint") || lower.Contains("primary key must be unique") ? 25016 :
                lower.Contains("foreign key constraint") ? 25025 :
                lower.Contains("not null constraint") ? 25005 :
                lower.Contains("no such table") ? 25046 :
                lower.Contains("locked") || lower.Contains("busy") ? 25090 :
                lower.Contains("syntax error") || lower.Contains("no such column") || lower.Contains("no such function") ? 25501 : 25000;
            string msg = detail + (sql == null ? "" : " [ SQL (rewritten for SQLite) = " + sql + " ]");
            return new SqlCeException(msg, native);
        }
    }

    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();
        public const string InvariantName = "System.Data.SqlServerCe.4.0";

        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand();
        public override DbParameter CreateParameter() => new SqlCeParameter();
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new SqlCeConnectionStringBuilder();
        public override bool CanCreateDataSourceEnumerator => false;
    }
}
