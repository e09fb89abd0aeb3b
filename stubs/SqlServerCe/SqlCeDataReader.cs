// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Wraps a SQLite reader. SQLite hands back whatever storage class a value has (Int64, Double, text dates, ...),
    /// so every typed getter converts from the stored value to what EF and the app expect.
    /// </summary>
    public class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;
        private readonly SqliteCommand _command;
        private readonly SqlCeConnection _closeOnDispose;

        internal SqlCeDataReader(SqliteDataReader inner, SqliteCommand command, SqlCeConnection closeOnDispose = null)
        {
            _inner = inner; _command = command; _closeOnDispose = closeOnDispose;
        }

        private T Guard<T>(Func<T> f)
        {
            try { return f(); }
            catch (SqliteException e) { throw SqlCeException.From(e, _command?.CommandText); }
        }

        public override bool Read() => Guard(() => _inner.Read());
        public override bool NextResult() => Guard(() => _inner.NextResult());
        public override int Depth => 0;
        public override int FieldCount => _inner.FieldCount;
        public override bool HasRows => _inner.HasRows;
        public override bool IsClosed => _inner.IsClosed;
        public override int RecordsAffected => _inner.RecordsAffected;
        public override string GetName(int i) => _inner.GetName(i);
        // like SqlCeDataReader/SqlDataReader: an unknown column name throws (SQLite gives -1), so EF maps only the columns a SqlQuery<T> returns
        public override int GetOrdinal(string name)
        {
            int i = _inner.GetOrdinal(name);
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }
        public override string GetDataTypeName(int i) => _inner.GetDataTypeName(i);
        public override Type GetFieldType(int i) => _inner.GetFieldType(i);
        public override DataTable GetSchemaTable() => _inner.GetSchemaTable();
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override object GetValue(int i)
        {
            object v = Guard(() => _inner.GetValue(i));
            return v ?? DBNull.Value;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override bool IsDBNull(int i) => GetValue(i) is DBNull;
        public override object this[int i] => GetValue(i);
        public override object this[string name] => GetValue(GetOrdinal(name));

        private object NotNull(int i)
        {
            object v = GetValue(i);
            if (v is DBNull) throw new SqlTypes.SqlNullValueException();
            return v;
        }

        public override bool GetBoolean(int i) => SqlCeValues.ToBoolean(NotNull(i));
        public override byte GetByte(int i) => Convert.ToByte(NotNull(i), CultureInfo.InvariantCulture);
        public override char GetChar(int i) { var v = NotNull(i); return v is string s ? s[0] : Convert.ToChar(v, CultureInfo.InvariantCulture); }
        public override DateTime GetDateTime(int i) => SqlCeValues.ToDateTime(NotNull(i));
        public override decimal GetDecimal(int i) => Convert.ToDecimal(NotNull(i), CultureInfo.InvariantCulture);
        public override double GetDouble(int i) => Convert.ToDouble(NotNull(i), CultureInfo.InvariantCulture);
        public override float GetFloat(int i) => Convert.ToSingle(NotNull(i), CultureInfo.InvariantCulture);
        public override Guid GetGuid(int i) => SqlCeValues.ToGuid(NotNull(i));
        public override short GetInt16(int i) => Convert.ToInt16(NotNull(i), CultureInfo.InvariantCulture);
        public override int GetInt32(int i) => Convert.ToInt32(NotNull(i), CultureInfo.InvariantCulture);
        public override long GetInt64(int i) => Convert.ToInt64(NotNull(i), CultureInfo.InvariantCulture);
        public override string GetString(int i) => (string)SqlCeValues.ConvertTo(NotNull(i), typeof(string));
        public override T GetFieldValue<T>(int i) => (T)SqlCeValues.ConvertTo(GetValue(i), typeof(T));

        public override long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])SqlCeValues.ConvertTo(NotNull(i), typeof(byte[]));
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int i, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string s = GetString(i);
            if (buffer == null) return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataOffset));
            s.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override void Close()
        {
            if (!_inner.IsClosed) _inner.Close();
            _command?.Dispose();
            _closeOnDispose?.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
