// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>T-SQL built-ins that SQLite lacks, as C# functions. Registered once, process-wide, before the first connection opens.</summary>
    internal static class SqliteUdfs
    {
        private static bool _registered;
        private static readonly object Gate = new object();
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static void RegisterAll()
        {
            lock (Gate)
            {
                if (_registered) return;
                foreach (var t in typeof(SqliteUdfs).GetNestedTypes(Reflection.BindingFlags.NonPublic).Where(t => typeof(Udf).IsAssignableFrom(t) && !t.IsAbstract))
                    SqliteFunction.RegisterFunction(t);
                _registered = true;
            }
        }

        internal abstract class Udf : SqliteFunction
        {
            public sealed override object Invoke(object[] args)
            {
                for (int i = 0; i < args.Length; i++) if (args[i] is DBNull) args[i] = null;
                object r = Call(args);
                return r is bool b ? (b ? 1L : 0L) : r is int n ? (long)n : r ?? DBNull.Value;
            }
            protected abstract object Call(object[] a);
        }

        private static string Str(object v) => v == null ? null : v is IFormattable f ? f.ToString(null, Inv) : v is byte[] b ? Text.Encoding.UTF8.GetString(b) : v.ToString();
        private static long Long(object v) => v is string s ? (long)double.Parse(s.Trim(), Inv) : Convert.ToInt64(v is double d ? Math.Truncate(d) : v, Inv);
        private static double Dbl(object v) => v is string s ? double.Parse(s.Trim(), Inv) : Convert.ToDouble(v, Inv);
        private static string Date(DateTime d) => d.ToString(SqlCeValues.DateFormat, Inv);
        private static string Part(object p) => Str(p).Trim().Trim('\'', '"', '[', ']').ToLowerInvariant();

        [SqliteFunction(Name = "tsql_concat", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class Concat : Udf { protected override object Call(object[] a) => a.Any(x => x == null) ? null : string.Concat(a.Select(Str)); }

        /// <summary>
        /// Returns the local time as text in SqlCeValues.DateFormat, where SQL Server Compact
        /// returns a datetime value. SYSDATETIME and the UTC variants below return text the same
        /// way.
        /// </summary>
        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class GetDate : Udf { protected override object Call(object[] a) => Date(DateTime.Now); }
        [SqliteFunction(Name = "SYSDATETIME", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class SysDateTime : Udf { protected override object Call(object[] a) => Date(DateTime.Now); }
        [SqliteFunction(Name = "GETUTCDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class GetUtcDate : Udf { protected override object Call(object[] a) => Date(DateTime.UtcNow); }
        [SqliteFunction(Name = "SYSUTCDATETIME", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class SysUtcDateTime : Udf { protected override object Call(object[] a) => Date(DateTime.UtcNow); }
        [SqliteFunction(Name = "SYSDATETIMEOFFSET", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class SysDateTimeOffset : Udf { protected override object Call(object[] a) => DateTimeOffset.Now.ToString(SqlCeValues.OffsetFormat, Inv); }
        /// <summary>
        /// Gives the GUID as lowercase, hyphenated text rather than as a uniqueidentifier value.
        /// </summary>
        [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
        private sealed class NewId : Udf { protected override object Call(object[] a) => Guid.NewGuid().ToString("D"); }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateAdd : Udf
        {
            protected override object Call(object[] a)
            {
                if (a[1] == null || a[2] == null) return null;
                var d = SqlCeValues.ToDateTime(a[2]);
                long n = Long(a[1]);
                switch (Part(a[0]))
                {
                    case "year": case "yy": case "yyyy": return Date(d.AddYears((int)n));
                    case "quarter": case "qq": case "q": return Date(d.AddMonths(3 * (int)n));
                    case "month": case "mm": case "m": return Date(d.AddMonths((int)n));
                    case "week": case "wk": case "ww": return Date(d.AddDays(7 * n));
                    case "hour": case "hh": return Date(d.AddHours(n));
                    case "minute": case "mi": case "n": return Date(d.AddMinutes(n));
                    case "second": case "ss": case "s": return Date(d.AddSeconds(n));
                    case "millisecond": case "ms": return Date(d.AddMilliseconds(n));
                    case "microsecond": case "mcs": return Date(d.AddTicks(n * 10));
                    case "nanosecond": case "ns": return Date(d.AddTicks(n / 100));
                    // A datepart that matches no case adds days here, whereas SQL Server rejects
                    // an unknown datepart with an error. "day", "dd" and "d" also land on this
                    // branch.
                    default: return Date(d.AddDays(n));
                }
            }
        }

        [SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class DateDiff : Udf
        {
            protected override object Call(object[] a)
            {
                if (a[1] == null || a[2] == null) return null;
                DateTime x = SqlCeValues.ToDateTime(a[1]), y = SqlCeValues.ToDateTime(a[2]);
                long Ticks(long unit) => (long)Math.Floor((double)y.Ticks / unit) - (long)Math.Floor((double)x.Ticks / unit);
                switch (Part(a[0]))
                {
                    case "year": case "yy": case "yyyy": return (long)(y.Year - x.Year);
                    case "quarter": case "qq": case "q": return (long)((y.Year - x.Year) * 4 + (y.Month - 1) / 3 - (x.Month - 1) / 3);
                    case "month": case "mm": case "m": return (long)((y.Year - x.Year) * 12 + y.Month - x.Month);
                    case "week": case "wk": case "ww": return (long)Math.Floor((y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).TotalDays / 7);
                    case "hour": case "hh": return Ticks(TimeSpan.TicksPerHour);
                    case "minute": case "mi": case "n": return Ticks(TimeSpan.TicksPerMinute);
                    case "second": case "ss": case "s": return Ticks(TimeSpan.TicksPerSecond);
                    case "millisecond": case "ms": return Ticks(TimeSpan.TicksPerMillisecond);
                    case "microsecond": case "mcs": return Ticks(10);
                    case "nanosecond": case "ns": return (y.Ticks - x.Ticks) * 100;
                    // As in DATEADD, an unknown datepart counts days here instead of raising the
                    // error SQL Server gives.
                    default: return (long)(y.Date - x.Date).TotalDays;
                }
            }
        }

        [SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class DatePart : Udf
        {
            protected override object Call(object[] a)
            {
                if (a[1] == null) return null;
                var d = SqlCeValues.ToDateTime(a[1]);
                switch (Part(a[0]))
                {
                    case "year": case "yy": case "yyyy": return (long)d.Year;
                    case "quarter": case "qq": case "q": return (long)((d.Month - 1) / 3 + 1);
                    case "month": case "mm": case "m": return (long)d.Month;
                    case "dayofyear": case "dy": case "y": return (long)d.DayOfYear;
                    case "week": case "wk": case "ww": return (long)((d.DayOfYear - 1 + (int)new DateTime(d.Year, 1, 1).DayOfWeek) / 7 + 1);
                    case "weekday": case "dw": return (long)d.DayOfWeek + 1;
                    case "hour": case "hh": return (long)d.Hour;
                    case "minute": case "mi": case "n": return (long)d.Minute;
                    case "second": case "ss": case "s": return (long)d.Second;
                    case "millisecond": case "ms": return (long)d.Millisecond;
                    case "microsecond": case "mcs": return d.Ticks % TimeSpan.TicksPerSecond / 10;
                    case "nanosecond": case "ns": return d.Ticks % TimeSpan.TicksPerSecond * 100;
                    default: return (long)d.Day;
                }
            }
        }

        /// <summary>CAST/CONVERT to a named T-SQL type, with CONVERT's date styles.</summary>
        [SqliteFunction(Name = "tsql_convert", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class ConvertTo : Udf
        {
            protected override object Call(object[] a)
            {
                object v = a[1];
                if (v == null) return null;
                int style = a.Length > 2 && a[2] != null ? (int)Long(a[2]) : 0;
                switch (Part(a[0]))
                {
                    case "date": return Date(SqlCeValues.ToDateTime(v).Date);
                    case "datetime": case "datetime2": case "smalldatetime": return Date(SqlCeValues.ToDateTime(v));
                    case "time": return (v is string ts && TimeSpan.TryParse(ts, Inv, out var t) ? t : SqlCeValues.ToDateTime(v).TimeOfDay).ToString("hh\\:mm\\:ss\\.fffffff", Inv);
                    case "datetimeoffset": return (v is string s0 && DateTimeOffset.TryParse(s0, Inv, DateTimeStyles.None, out var o) ? o : new DateTimeOffset(SqlCeValues.ToDateTime(v))).ToString(SqlCeValues.OffsetFormat, Inv);
                    case "int": case "bigint": case "smallint": case "tinyint": return v is byte[] ? v : Long(v);
                    case "bit": return v is string b ? SqlCeValues.ToBoolean(b) : Dbl(v) != 0;
                    case "decimal": case "numeric": case "money": case "smallmoney": case "float": case "real": return Dbl(v);
                    case "uniqueidentifier": return Str(v).ToLowerInvariant();
                    case "varbinary": case "binary": case "image": case "rowversion": case "timestamp": return v is byte[] ? v : Text.Encoding.Unicode.GetBytes(Str(v));
                    case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "sysname":
                        return style != 0 && SqlCeValues.TryParseDate(v, out var d) ? d.ToString(StyleFormat(style), Inv) : Str(v);
                    // A target type name not listed above returns the value unchanged, where SQL
                    // Server rejects a type it does not define.
                    default: return v;
                }
            }

            private static string StyleFormat(int style)
            {
                // Only the styles listed here are mapped. Because of style % 100, style 1 and
                // style 101 give the same four-digit-year format, while SQL Server gives a
                // two-digit year for style 1. Any unlisted style falls back to
                // SqlCeValues.DateFormat instead of raising an error.
                switch (style % 100)
                {
                    case 1: return "MM/dd/yyyy";
                    case 2: return "yyyy.MM.dd";
                    case 3: return "dd/MM/yyyy";
                    case 4: return "dd.MM.yyyy";
                    case 5: return "dd-MM-yyyy";
                    case 8: case 24: return "HH:mm:ss";
                    case 10: return "MM-dd-yyyy";
                    case 11: return "yyyy/MM/dd";
                    case 12: return "yyyyMMdd";
                    case 14: return "HH:mm:ss:fff";
                    case 20: return "yyyy-MM-dd HH:mm:ss";
                    case 21: return "yyyy-MM-dd HH:mm:ss.fff";
                    case 23: return "yyyy-MM-dd";
                    case 26: case 27: return "yyyy-MM-ddTHH:mm:ss.fff";
                    default: return SqlCeValues.DateFormat;
                }
            }
        }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Len : Udf { protected override object Call(object[] a) => a[0] is byte[] b ? b.Length : a[0] == null ? (object)null : (long)Str(a[0]).TrimEnd(' ').Length; }
        /// <summary>
        /// Any value that is neither text nor binary counts as 8 bytes, while SQL Server reports
        /// the size of the value's type, such as 4 for an int.
        /// </summary>
        [SqliteFunction(Name = "DATALENGTH", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class DataLength : Udf { protected override object Call(object[] a) => a[0] is byte[] b ? b.Length : a[0] is string s ? 2L * s.Length : a[0] == null ? (object)null : 8L; }
        [SqliteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
        private sealed class CharIndex : Udf
        {
            protected override object Call(object[] a)
            {
                if (a[0] == null || a[1] == null) return null;
                string find = Str(a[0]), s = Str(a[1]);
                int start = a.Length > 2 && a[2] != null ? Math.Max(0, (int)Long(a[2]) - 1) : 0;
                if (find.Length == 0 || start > s.Length) return 0L;
                // The search is ordinal and always ignores case, whatever collation SQL Server
                // would apply.
                return (long)(s.IndexOf(find, start, StringComparison.OrdinalIgnoreCase) + 1);
            }
        }
        [SqliteFunction(Name = "tsql_left", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class Left : Udf { protected override object Call(object[] a) { var s = Str(a[0]); return s == null || a[1] == null ? null : s.Substring(0, (int)Math.Max(0, Math.Min(Long(a[1]), s.Length))); } }
        [SqliteFunction(Name = "tsql_right", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class Right : Udf { protected override object Call(object[] a) { var s = Str(a[0]); return s == null || a[1] == null ? null : s.Substring(s.Length - (int)Math.Max(0, Math.Min(Long(a[1]), s.Length))); } }
        [SqliteFunction(Name = "REVERSE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Reverse : Udf { protected override object Call(object[] a) => a[0] == null ? null : new string(Str(a[0]).Reverse().ToArray()); }
        [SqliteFunction(Name = "REPLICATE", Arguments = 2, FuncType = FunctionType.Scalar)]
        private sealed class Replicate : Udf { protected override object Call(object[] a) => a[0] == null || a[1] == null ? null : string.Concat(Enumerable.Repeat(Str(a[0]), (int)Math.Max(0, Long(a[1])))); }
        [SqliteFunction(Name = "SPACE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Space : Udf { protected override object Call(object[] a) => a[0] == null ? null : new string(' ', (int)Math.Max(0, Long(a[0]))); }
        [SqliteFunction(Name = "UPPER", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Upper : Udf { protected override object Call(object[] a) => a[0] is string s ? s.ToUpperInvariant() : a[0]; }
        [SqliteFunction(Name = "LOWER", Arguments = 1, FuncType = FunctionType.Scalar)]
        private sealed class Lower : Udf { protected override object Call(object[] a) => a[0] is string s ? s.ToLowerInvariant() : a[0]; }
        [SqliteFunction(Name = "ROUND", Arguments = 3, FuncType = FunctionType.Scalar)]
        private sealed class Round3 : Udf
        {
            protected override object Call(object[] a)
            {
                if (a[0] == null || a[1] == null) return null;
                double x = Dbl(a[0]), f = Math.Pow(10, Long(a[1]));
                return a[2] != null && Long(a[2]) != 0 ? Math.Truncate(x * f) / f : Math.Round(x * f, MidpointRounding.AwayFromZero) / f;
            }
        }
    }
}
