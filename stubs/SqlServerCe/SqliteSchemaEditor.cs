// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Schema changes SQLite's ALTER TABLE cannot do (drop/add a foreign key, alter a column, drop an FK column, rename an index).
    /// The migration generator emits them as directives ("--sqlce:schema" + one argument per line); they run here, against
    /// the live schema, by editing the table's CREATE text in sqlite_master (PRAGMA writable_schema, inside the migration's
    /// transaction) – the documented SQLite procedure for changes that do not touch the stored rows.
    /// </summary>
    internal static class SqliteSchemaEditor
    {
        internal const string Marker = "--sqlce:schema";
        private const string Ident = @"(\[[^\]]+\]|""[^""]+""|`[^`]+`|[^\s,()]+)";
        private static readonly Regex FkRx = new Regex(@"FOREIGN\s+KEY\s*\(([^)]*)\)\s*REFERENCES\s+" + Ident, RegexOptions.IgnoreCase);
        private static readonly Regex NameRx = new Regex(@"^\s*CONSTRAINT\s+" + Ident, RegexOptions.IgnoreCase);
        private static readonly Regex FirstRx = new Regex(@"^\s*" + Ident);
        private static readonly Regex InlineRefRx = new Regex(@"\s+REFERENCES\s+.*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        internal static bool IsDirective(string sql) => sql != null && sql.StartsWith(Marker, StringComparison.Ordinal);
        internal static string Directive(string op, params string[] args) =>
            Marker + "\n" + op + "\n" + string.Join("\n", args.Select((a, i) => op == "guard" && i == args.Length - 1 ? a : (a ?? "").Replace("\n", " ")));

        private static string Unquote(string s) => s.Length > 1 && (s[0] == '[' || s[0] == '"' || s[0] == '`') ? s.Substring(1, s.Length - 2) : s;
        private static bool Same(string a, string b) => string.Equals(Unquote(a ?? ""), Unquote(b ?? ""), StringComparison.OrdinalIgnoreCase);
        private static bool IsConstraint(string item) => Regex.IsMatch(item, @"^\s*(CONSTRAINT|PRIMARY|FOREIGN|UNIQUE|CHECK)\b", RegexOptions.IgnoreCase);
        private static string ColumnOf(string item) => IsConstraint(item) ? null : Unquote(FirstRx.Match(item).Groups[1].Value);
        private static string[] FkColumns(Match m) => m.Groups[1].Value.Split(',').Select(c => Unquote(c.Trim())).ToArray();

        internal static int Run(SqlCeConnection conn, SqlCeTransaction tx, string directive)
        {
            var p = directive.Split('\n');
            string op = p[1], table = p[2];
            var inner = conn.Inner;
            switch (op)
            {
                case "dropfk": // table, name, columns, principal
                    var cols = p[4].Split(',');
                    EditTable(inner, tx, table, items =>
                    {
                        items.RemoveAll(it =>
                        {
                            var m = FkRx.Match(it);
                            return m.Success && IsConstraint(it) && ((NameRx.IsMatch(it) && Same(NameRx.Match(it).Groups[1].Value, p[3])) ||
                                   (FkColumns(m).SequenceEqual(cols, StringComparer.OrdinalIgnoreCase) && Same(m.Groups[2].Value, p[5])));
                        });
                        if (cols.Length == 1)
                            for (int i = 0; i < items.Count; i++)
                                if (Same(ColumnOf(items[i]), cols[0])) items[i] = InlineRefRx.Replace(items[i], "");
                    });
                    return 0;
                case "addfk": // table, constraint text
                    EditTable(inner, tx, table, items => items.Add(p[3]));
                    return 0;
                case "altercol": // table, column, new definition, optional UPDATE for NULLs
                    if (p.Length > 5 && p[5].Length > 0) Exec(inner, tx, p[5]);
                    EditTable(inner, tx, table, items =>
                    {
                        int i = items.FindIndex(it => Same(ColumnOf(it), p[3]));
                        if (i < 0 || Regex.IsMatch(items[i], @"\bPRIMARY\s+KEY\b", RegexOptions.IgnoreCase)) return;
                        var inline = InlineRefRx.Match(items[i]);
                        items[i] = p[4] + (inline.Success ? inline.Value : "");
                    });
                    return 0;
                case "dropcol": // table, column
                    EditTable(inner, tx, table, items =>
                    {
                        items.RemoveAll(it => { var m = FkRx.Match(it); return m.Success && IsConstraint(it) && FkColumns(m).Any(c => Same(c, p[3])); });
                        for (int i = 0; i < items.Count; i++)
                            if (Same(ColumnOf(items[i]), p[3])) items[i] = InlineRefRx.Replace(items[i], "");
                    });
                    foreach (var index in Query(inner, tx, "SELECT DISTINCT il.name FROM pragma_index_list(@t) AS il JOIN pragma_index_info(il.name) AS ii " +
                                                           "WHERE ii.name = @c COLLATE NOCASE AND il.origin = 'c'", table, p[3]))
                        Exec(inner, tx, "DROP INDEX [" + index + "]");
                    Exec(inner, tx, "ALTER TABLE [" + table + "] DROP COLUMN [" + p[3] + "]");
                    return 0;
                case "renameindex": // table, old name, new name
                    string sql = Query(inner, tx, "SELECT sql FROM sqlite_master WHERE type = 'index' AND name = @t COLLATE NOCASE", p[3]).FirstOrDefault();
                    if (sql == null) return 0;
                    Exec(inner, tx, "DROP INDEX [" + p[3] + "]");
                    Exec(inner, tx, Regex.Replace(sql, @"^(\s*CREATE\s+(UNIQUE\s+)?INDEX\s+)" + Ident, m => m.Groups[1].Value + "[" + p[4] + "]", RegexOptions.IgnoreCase));
                    return 0;
                case "guard": // table, conditions, statement (SQL or a directive, may span lines)
                    var columns = Query(inner, tx, "SELECT name FROM pragma_table_info(@t)", table);
                    bool exists = Query(inner, tx, "SELECT name FROM sqlite_master WHERE type = 'table' AND name = @t COLLATE NOCASE", table).Any();
                    foreach (var cond in p[3].Split(','))
                    {
                        var kv = cond.Split(':');
                        bool holds = kv[0] == "table" ? exists : kv[0] == "notable" ? !exists :
                                     kv[0] == "col" ? columns.Any(c => Same(c, kv[1])) : exists && !columns.Any(c => Same(c, kv[1]));
                        if (!holds) return 0;
                    }
                    string statement = string.Join("\n", p.Skip(4));
                    if (IsDirective(statement)) return Run(conn, tx, statement);
                    Exec(inner, tx, TSqlRewriter.Rewrite(statement));
                    return 0;
                default:
                    throw new NotSupportedException("Unknown schema directive '" + op + "'.");
            }
        }

        private static void EditTable(SqliteConnection c, SqlCeTransaction tx, string table, Action<List<string>> edit)
        {
            string sql = Query(c, tx, "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @t COLLATE NOCASE", table).FirstOrDefault()
                         ?? throw new SqlCeException("The specified table does not exist. [ " + table + " ]", 25046);
            int open = -1, close = -1, depth = 0;
            var items = new List<string>();
            var cur = new StringBuilder();
            for (int i = 0; i < sql.Length && close < 0; i++)
            {
                char ch = sql[i];
                if (ch == '\'' || ch == '"' || ch == '[' || ch == '`')
                {
                    char end = ch == '[' ? ']' : ch;
                    int j = sql.IndexOf(end, i + 1);
                    j = j < 0 ? sql.Length - 1 : j;
                    if (open >= 0) cur.Append(sql, i, j - i + 1);
                    i = j;
                    continue;
                }
                if (ch == '(' && depth++ == 0) { open = i; continue; }
                if (ch == ')' && --depth == 0) { close = i; items.Add(cur.ToString().Trim()); continue; }
                if (ch == ',' && depth == 1) { items.Add(cur.ToString().Trim()); cur.Clear(); continue; }
                if (open >= 0) cur.Append(ch);
            }
            if (open < 0 || close < 0) throw new NotSupportedException("Cannot parse the schema of table " + table + ".");
            var before = string.Join("\n", items);
            edit(items);
            if (string.Join("\n", items) == before) return;
            string newSql = sql.Substring(0, open) + "(\n  " + string.Join(",\n  ", items) + "\n)" + sql.Substring(close + 1);
            long version = Convert.ToInt64(Query(c, tx, "PRAGMA schema_version").First());
            Exec(c, tx, "PRAGMA writable_schema = ON");
            try
            {
                using (var cmd = c.CreateCommand())
                {
                    cmd.Transaction = tx?.Inner;
                    cmd.CommandText = "UPDATE sqlite_master SET sql = @s WHERE type = 'table' AND name = @t COLLATE NOCASE";
                    cmd.Parameters.Add(new SqliteParameter("@s", newSql));
                    cmd.Parameters.Add(new SqliteParameter("@t", table));
                    cmd.ExecuteNonQuery();
                }
                Exec(c, tx, "PRAGMA schema_version = " + (version + 1));
            }
            finally { Exec(c, tx, "PRAGMA writable_schema = OFF"); }
        }

        private static void Exec(SqliteConnection c, SqlCeTransaction tx, string sql)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.Transaction = tx?.Inner;
                cmd.CommandText = sql;
                try { cmd.ExecuteNonQuery(); }
                catch (SqliteException e) { throw SqlCeException.From(e, sql); }
            }
        }

        private static List<string> Query(SqliteConnection c, SqlCeTransaction tx, string sql, params string[] args)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.Transaction = tx?.Inner;
                cmd.CommandText = sql;
                if (args.Length > 0) cmd.Parameters.Add(new SqliteParameter("@t", args[0]));
                if (args.Length > 1) cmd.Parameters.Add(new SqliteParameter("@c", args[1]));
                var result = new List<string>();
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) result.Add(Convert.ToString(r.GetValue(0)));
                return result;
            }
        }
    }
}
