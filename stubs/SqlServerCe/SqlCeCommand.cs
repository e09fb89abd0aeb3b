// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>Holds T-SQL text; every Execute* rewrites it for SQLite (TSqlRewriter) and binds normalised parameter values.</summary>
    public sealed class SqlCeCommand : DbCommand, ICloneable
    {
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();
        private string _text = "";

        public SqlCeCommand() { }
        public SqlCeCommand(string commandText) { CommandText = commandText; }
        public SqlCeCommand(string commandText, SqlCeConnection connection) : this(commandText) { Connection = connection; }
        public SqlCeCommand(string commandText, SqlCeConnection connection, SqlCeTransaction transaction) : this(commandText, connection) { Transaction = transaction; }

        public override string CommandText { get => _text; set => _text = value ?? ""; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlCeConnection Connection { get; set; }
        public new SqlCeTransaction Transaction { get; set; }
        public new SqlCeParameterCollection Parameters => _parameters;

        protected override DbConnection DbConnection { get => Connection; set => Connection = (SqlCeConnection)value; }
        protected override DbTransaction DbTransaction { get => Transaction; set => Transaction = (SqlCeTransaction)value; }
        protected override DbParameterCollection DbParameterCollection => _parameters;

        public override void Cancel() { }
        public override void Prepare() { }
        public new SqlCeParameter CreateParameter() => new SqlCeParameter();
        protected override DbParameter CreateDbParameter() => CreateParameter();

        public object Clone()
        {
            var c = new SqlCeCommand(_text, Connection, Transaction) { CommandTimeout = CommandTimeout, CommandType = CommandType, UpdatedRowSource = UpdatedRowSource };
            foreach (SqlCeParameter p in _parameters) c.Parameters.Add((SqlCeParameter)p.Clone());
            return c;
        }

        internal string SqliteText()
        {
            if (CommandType == CommandType.TableDirect) return "SELECT * FROM [" + _text.Trim('[', ']') + "]";
            if (CommandType == CommandType.StoredProcedure) throw new NotSupportedException("SQL Server Compact does not support stored procedures.");
            return TSqlRewriter.Rewrite(_text);
        }

        private SqliteCommand Build(string sql)
        {
            var conn = Connection ?? throw new InvalidOperationException("The command has no connection.");
            if (conn.State != ConnectionState.Open) throw new InvalidOperationException("The command requires an open connection.");
            var cmd = conn.Inner.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandTimeout = CommandTimeout;
            var tx = Transaction ?? conn.CurrentTransaction;
            if (tx?.Inner != null) cmd.Transaction = tx.Inner;
            foreach (SqlCeParameter p in _parameters)
            {
                string name = p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName;
                // Only the name and the converted value reach SQLite, so the parameter's
                // SqlDbType, DbType, Size, Precision, Scale and Direction have no effect here,
                // whereas SQL Server Compact binds the value as the declared type.
                cmd.Parameters.Add(new SqliteParameter(name, SqlCeValues.ToSqlite(p.Value)));
            }
            return cmd;
        }

        private T Run<T>(Func<SqliteCommand, T> action)
        {
            string sql = SqliteText();
            if (SqliteSchemaEditor.IsDirective(sql)) // emitted by SqlCeMigrationSqlGenerator, run with ExecuteNonQuery
            {
                int n = SqliteSchemaEditor.Run(Connection, Transaction ?? Connection.CurrentTransaction, sql);
                return typeof(T) == typeof(int) ? (T)(object)n : default(T);
            }
            var cmd = Build(sql);
            try { return action(cmd); }
            catch (SqliteException e) { cmd.Dispose(); throw SqlCeException.From(e, sql); }
        }

        public override int ExecuteNonQuery() => Run(c => { using (c) return c.ExecuteNonQuery(); });

        public override object ExecuteScalar() => Run(c =>
        {
            using (c) using (var r = new SqlCeDataReader(c.ExecuteReader(), null))
                return r.Read() && r.FieldCount > 0 ? r.GetValue(0) : null;
        });

        public new SqlCeDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior) =>
            Run(c => new SqlCeDataReader(c.ExecuteReader(behavior & ~CommandBehavior.CloseConnection), c,
                (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null));
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

        /// <summary>Only TableDirect result sets used for inserting rows are supported.</summary>
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            // The options argument is never read, so the set can neither be scrolled nor read nor
            // updated in place, whereas SQL Server Compact builds such result sets from these
            // options.
            if (CommandType != CommandType.TableDirect) throw new NotSupportedException("ExecuteResultSet is only supported with CommandType.TableDirect in the SQLite stand-in.");
            return new SqlCeResultSet(this, _text.Trim('[', ']'));
        }
    }

    [Flags]
    public enum ResultSetOptions { None = 0, Updatable = 1, Scrollable = 2, Sensitive = 4, Insensitive = 8 }

    public sealed class SqlCeResultSet : IDisposable
    {
        private readonly SqlCeCommand _owner;
        private readonly string _table;
        private readonly string[] _columns;

        internal SqlCeResultSet(SqlCeCommand owner, string table)
        {
            _owner = owner; _table = table;
            var names = new List<string>();
            using (var c = new SqlCeCommand("SELECT name FROM pragma_table_info(@t) ORDER BY cid", owner.Connection, owner.Transaction))
            {
                c.Parameters.AddWithValue("@t", table);
                using (var r = c.ExecuteReader()) while (r.Read()) names.Add(r.GetString(0));
            }
            if (names.Count == 0) throw new SqlCeException("The specified table does not exist. [ " + table + " ]", 25046);
            _columns = names.ToArray();
        }

        public int FieldCount => _columns.Length;
        public SqlCeUpdatableRecord CreateRecord() => new SqlCeUpdatableRecord(_columns);

        public void Insert(SqlCeUpdatableRecord record)
        {
            var used = Enumerable.Range(0, _columns.Length).Where(i => record.IsSet(i)).ToList();
            var cmd = new SqlCeCommand(used.Count == 0 ? "INSERT INTO [" + _table + "] DEFAULT VALUES" :
                "INSERT INTO [" + _table + "] (" + string.Join(", ", used.Select(i => "[" + _columns[i] + "]")) + ") VALUES (" +
                string.Join(", ", used.Select(i => "@v" + i)) + ")", _owner.Connection, _owner.Transaction);
            foreach (int i in used) cmd.Parameters.AddWithValue("@v" + i, record.GetValue(i) ?? DBNull.Value);
            using (cmd) cmd.ExecuteNonQuery();
        }

        public void Close() { }
        public void Dispose() { }
    }

    public sealed class SqlCeUpdatableRecord
    {
        private readonly string[] _columns;
        private readonly object[] _values;
        private readonly bool[] _set;

        internal SqlCeUpdatableRecord(string[] columns) { _columns = columns; _values = new object[columns.Length]; _set = new bool[columns.Length]; }

        public int FieldCount => _columns.Length;
        public string GetName(int ordinal) => _columns[ordinal];
        public int GetOrdinal(string name) => Array.FindIndex(_columns, c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
        public object GetValue(int ordinal) => _values[ordinal];
        public object this[int ordinal] { get => _values[ordinal]; set => SetValue(ordinal, value); }
        public object this[string name] { get => _values[GetOrdinal(name)]; set => SetValue(GetOrdinal(name), value); }
        public void SetValue(int ordinal, object value) { _values[ordinal] = value; _set[ordinal] = true; }
        public void SetDefault(int ordinal) { _values[ordinal] = null; _set[ordinal] = false; }
        internal bool IsSet(int ordinal) => _set[ordinal];
    }

    public sealed class SqlCeParameter : DbParameter, ICloneable
    {
        private SqlDbType _sqlDbType = SqlDbType.NVarChar;
        private DbType _dbType = DbType.String;
        private string _name = "";

        public SqlCeParameter() { }
        public SqlCeParameter(string name, object value) { ParameterName = name; Value = value; }
        public SqlCeParameter(string name, SqlDbType type) { ParameterName = name; SqlDbType = type; }
        public SqlCeParameter(string name, SqlDbType type, int size) : this(name, type) { Size = size; }
        public SqlCeParameter(string name, SqlDbType type, int size, string sourceColumn) : this(name, type, size) { SourceColumn = sourceColumn; }

        public SqlDbType SqlDbType { get => _sqlDbType; set { _sqlDbType = value; _dbType = SqlCeValues.ToDbType(value); } }
        /// <summary>
        /// Setting DbType leaves SqlDbType as it was, whereas the SQL Server Compact parameter
        /// keeps the two in step.
        /// </summary>
        public override DbType DbType { get => _dbType; set => _dbType = value; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get => _name; set => _name = value ?? ""; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }
        public new byte Precision { get; set; }
        public new byte Scale { get; set; }
        public override void ResetDbType() { _sqlDbType = SqlDbType.NVarChar; _dbType = DbType.String; }
        public object Clone() => MemberwiseClone();
        public override string ToString() => _name;
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

        public SqlCeParameter Add(SqlCeParameter p) { _items.Add(p); return p; }
        public SqlCeParameter Add(string name, object value) => Add(new SqlCeParameter(name, value));
        public SqlCeParameter Add(string name, SqlDbType type) => Add(new SqlCeParameter(name, type));
        public SqlCeParameter Add(string name, SqlDbType type, int size) => Add(new SqlCeParameter(name, type, size));
        public SqlCeParameter AddWithValue(string name, object value) => Add(new SqlCeParameter(name, value));
        public override int Add(object value) { _items.Add((SqlCeParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => _items.Clear();
        public override bool Contains(object value) => _items.Contains(value as SqlCeParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public override int Count => _items.Count;
        public override IEnumerator GetEnumerator() => _items.GetEnumerator();
        public override int IndexOf(object value) => _items.IndexOf(value as SqlCeParameter);
        public override int IndexOf(string name) => _items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), (name ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => _items.Insert(index, (SqlCeParameter)value);
        public override void Remove(object value) => _items.Remove(value as SqlCeParameter);
        public override void RemoveAt(int index) => _items.RemoveAt(index);
        public override void RemoveAt(string name) => _items.RemoveAt(IndexOf(name));
        public override object SyncRoot => ((ICollection)_items).SyncRoot;
        public override bool IsFixedSize => false;
        public override bool IsReadOnly => false;
        public override bool IsSynchronized => false;
        public new SqlCeParameter this[int index] { get => _items[index]; set => _items[index] = value; }
        public new SqlCeParameter this[string name] { get => _items[IndexOf(name)]; set => _items[IndexOf(name)] = value; }
        protected override DbParameter GetParameter(int index) => _items[index];
        protected override DbParameter GetParameter(string name) => _items[IndexOf(name)];
        protected override void SetParameter(int index, DbParameter value) => _items[index] = (SqlCeParameter)value;
        protected override void SetParameter(string name, DbParameter value) => _items[IndexOf(name)] = (SqlCeParameter)value;
    }

    /// <summary>How CLR values are stored in SQLite and read back.</summary>
    internal static class SqlCeValues
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        internal const string OffsetFormat = "yyyy-MM-dd HH:mm:ss.fffffff zzz";
        private static readonly string[] ParseFormats =
        {
            DateFormat, "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
            "yyyy-MM-dd HH:mm:ss.FFFFFFF zzz", "yyyyMMdd", "yyyyMMdd HH:mm:ss.FFFFFFF", "yyyy.MM.dd", "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss", "HH:mm:ss.FFFFFFF"
        };

        internal static object ToSqlite(object v)
        {
            switch (v)
            {
                case null: case DBNull _: return DBNull.Value;
                // A DateTime is stored as text with seven fractional digits, so all its ticks
                // survive, whereas the SQL Server Compact datetime type rounds to about a
                // three-hundredth of a second.
                case DateTime d: return d.ToString(DateFormat, CultureInfo.InvariantCulture);
                case DateTimeOffset o: return o.ToString(OffsetFormat, CultureInfo.InvariantCulture);
                case TimeSpan t: return t.ToString("hh\\:mm\\:ss\\.fffffff", CultureInfo.InvariantCulture);
                case bool b: return b ? 1L : 0L;
                // A decimal becomes a double, so digits beyond a double's precision are lost,
                // whereas SQL Server Compact numeric columns store the decimal exactly.
                case decimal m: return (double)m;
                case Guid g: return g.ToString("D");
                case char c: return c.ToString();
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case ulong u: return (long)u;
                default: return v;
            }
        }

        internal static bool TryParseDate(object v, out DateTime result)
        {
            result = default(DateTime);
            switch (v)
            {
                case DateTime d: result = d; return true;
                case DateTimeOffset o: result = o.DateTime; return true;
                case string s:
                    s = s.Trim();
                    return DateTime.TryParseExact(s, ParseFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result)
                        || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
                default: return false;
            }
        }

        internal static DateTime ToDateTime(object v) =>
            TryParseDate(v, out var d) ? d : throw new InvalidCastException("Cannot read '" + v + "' as a DateTime.");

        internal static Guid ToGuid(object v) => v is Guid g ? g : v is byte[] b && b.Length == 16 ? new Guid(b) : new Guid(Convert.ToString(v, CultureInfo.InvariantCulture));

        internal static bool ToBoolean(object v) => v is string s ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToBoolean(v, CultureInfo.InvariantCulture);

        internal static object ConvertTo(object v, Type type)
        {
            if (v == null || v is DBNull) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? throw new InvalidCastException("Data is Null.") : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(v)) return v;
            if (type == typeof(DateTime)) return ToDateTime(v);
            if (type == typeof(DateTimeOffset)) return v is string s ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture) : new DateTimeOffset(ToDateTime(v));
            if (type == typeof(TimeSpan)) return v is string t ? TimeSpan.Parse(t, CultureInfo.InvariantCulture) : ToDateTime(v).TimeOfDay;
            if (type == typeof(Guid)) return ToGuid(v);
            if (type == typeof(bool)) return ToBoolean(v);
            if (type == typeof(string)) return v is byte[] b ? Text.Encoding.UTF8.GetString(b) : v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
            if (type == typeof(byte[])) return v is string str ? Text.Encoding.UTF8.GetBytes(str) : throw new InvalidCastException();
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(v, CultureInfo.InvariantCulture));
            return Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        internal static DbType ToDbType(SqlDbType t) => t switch
        {
            SqlDbType.BigInt => DbType.Int64, SqlDbType.Int => DbType.Int32, SqlDbType.SmallInt => DbType.Int16, SqlDbType.TinyInt => DbType.Byte,
            SqlDbType.Bit => DbType.Boolean, SqlDbType.Float => DbType.Double, SqlDbType.Real => DbType.Single, SqlDbType.UniqueIdentifier => DbType.Guid,
            SqlDbType.Decimal or SqlDbType.Money or SqlDbType.SmallMoney => DbType.Decimal,
            SqlDbType.DateTime or SqlDbType.SmallDateTime or SqlDbType.DateTime2 or SqlDbType.Date => DbType.DateTime,
            SqlDbType.Binary or SqlDbType.VarBinary or SqlDbType.Image or SqlDbType.Timestamp => DbType.Binary,
            _ => DbType.String
        };
    }
}
