// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Rewrites the T-SQL that EF's SQL Server generator, migrations and the application produce into SQLite SQL.
    /// Works on a token list; results are cached per input text.
    /// </summary>
    internal static class TSqlRewriter
    {
        private enum K { Word, QIdent, Str, Num, Blob, Var, Op }

        private sealed class Tok
        {
            public K Kind; public string Text;
            public Tok(K kind, string text) { Kind = kind; Text = text; }
            public bool Is(string word) => Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
            public bool IsAny(params string[] words) => Kind == K.Word && words.Any(w => string.Equals(Text, w, StringComparison.OrdinalIgnoreCase));
            public bool Op(string op) => Kind == K.Op && Text == op;
            public string Name => Kind == K.QIdent ? Text.Substring(1, Text.Length - 2) : Text;
        }

        private static readonly ConcurrentDictionary<string, string> Cache = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Only TABLES, COLUMNS and INDEXES are mapped, each with a subset of SQL Server Compact's
        /// columns and with NULL catalog and schema. Other INFORMATION_SCHEMA views, such as
        /// TABLE_CONSTRAINTS or KEY_COLUMN_USAGE, pass through unchanged, and SQLite does not know
        /// them. In INDEXES, primary-key rows get the made-up name 'PK_' plus the table name, and
        /// only indexes with origin 'c' are listed, so the indexes SQLite builds for UNIQUE
        /// constraints are left out.
        /// </summary>
        private static readonly Dictionary<string, string> InfoSchema = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["TABLES"] = "(SELECT NULL AS TABLE_CATALOG, NULL AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%')",
            ["COLUMNS"] = "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.type AS DATA_TYPE, " +
                          "CASE WHEN p.\"notnull\" = 1 THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, p.dflt_value AS COLUMN_DEFAULT " +
                          "FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type = 'table')",
            ["INDEXES"] = "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, 'PK_' || m.name AS INDEX_NAME, p.name COLLATE NOCASE AS COLUMN_NAME, 1 AS PRIMARY_KEY, 1 AS \"UNIQUE\", p.pk AS ORDINAL_POSITION " +
                          "FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type = 'table' AND p.pk > 0 UNION ALL " +
                          "SELECT m.name, il.name, ii.name, 0, il.\"unique\", ii.seqno + 1 FROM sqlite_master AS m JOIN pragma_index_list(m.name) AS il " +
                          "JOIN pragma_index_info(il.name) AS ii WHERE m.type = 'table' AND il.origin = 'c')",
        };

        private static readonly HashSet<string> DateTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "date", "datetime", "datetime2", "smalldatetime", "time", "datetimeoffset" };
        private static readonly HashSet<string> TextTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "nvarchar", "varchar", "nchar", "char", "ntext", "text", "sysname" };
        private static readonly HashSet<string> BinaryTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "varbinary", "binary", "image", "rowversion", "timestamp" };
        private static readonly string[] SegmentBreakers = { "SELECT", "FROM", "WHERE", "AS", "AND", "OR", "NOT", "THEN", "ELSE", "WHEN", "END", "CASE", "ON", "JOIN", "SET", "VALUES", "ORDER", "BY", "GROUP", "HAVING", "LIKE", "IN", "IS", "BETWEEN", "UNION" };

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql) || SqliteSchemaEditor.IsDirective(sql)) return sql;
            if (Cache.TryGetValue(sql, out var cached)) return cached;
            var t = Tokenize(sql);
            t = Basic(t);
            StringConcat(t);
            Apply(t);
            Casts(t);
            Top(t);
            OffsetFetch(t);
            Split(t);
            string result = Join(t);
            if (Cache.Count > 4096) Cache.Clear();
            if (sql.Length < 65536) Cache[sql] = result; // migration-history inserts carry large model blobs
            return result;
        }

        private static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            bool IsIdChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
            while (i < n)
            {
                char c = s[i];
                int st = i;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; st = i; c = '\''; }
                if ((c == 'X' || c == 'x') && i + 1 < n && s[i + 1] == '\'')
                {
                    int e = s.IndexOf('\'', i + 2);
                    i = e < 0 ? n : e + 1;
                    list.Add(new Tok(K.Blob, s.Substring(st, i - st)));
                    continue;
                }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    while (i < n && (s[i] != close || (i + 1 < n && s[i + 1] == close && ++i > 0))) i++;
                    i = Math.Min(n, i + 1);
                    list.Add(new Tok(c == '\'' ? K.Str : K.QIdent, s.Substring(st, i - st)));
                }
                else if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(s[i])) i++;
                    list.Add(new Tok(K.Blob, "X'" + s.Substring(st + 2, i - st - 2) + "'"));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E')) { i++; if (i < n && (s[i] == '+' || s[i] == '-')) i++; while (i < n && char.IsDigit(s[i])) i++; }
                    list.Add(new Tok(K.Num, s.Substring(st, i - st)));
                }
                else if (c == '@')
                {
                    i++;
                    while (i < n && (IsIdChar(s[i]) || s[i] == '@')) i++;
                    list.Add(new Tok(K.Var, s.Substring(st, i - st)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && IsIdChar(s[i])) i++;
                    list.Add(new Tok(K.Word, s.Substring(st, i - st)));
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    bool isTwo = two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "!<" || two == "!>";
                    i += isTwo ? 2 : 1;
                    list.Add(new Tok(K.Op, isTwo ? two : c.ToString()));
                }
            }
            return list;
        }

        private static Tok W(string text) => new Tok(K.Word, text);
        private static Tok O(string text) => new Tok(K.Op, text);
        private static Tok At(List<Tok> t, int i) => i >= 0 && i < t.Count ? t[i] : new Tok(K.Op, "");

        /// <summary>Token-local rewrites: schema prefixes, INSERT/DELETE forms, @@ variables, function renames, (max), date parts, INFORMATION_SCHEMA.</summary>
        private static List<Tok> Basic(List<Tok> t)
        {
            var r = new List<Tok>(t.Count + 8);
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i], next = At(t, i + 1);
                if ((x.Is("dbo") || (x.Kind == K.QIdent && x.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase))) && next.Op(".")) { i++; continue; }
                // changes() counts the rows changed by the last INSERT, UPDATE or DELETE. After a
                // SELECT it does not give the number of rows returned, as @@ROWCOUNT does in SQL
                // Server.
                if (x.Kind == K.Var && x.Text.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase)) { r.AddRange(new[] { W("changes"), O("("), O(")") }); continue; }
                // last_insert_rowid() returns the rowid of the most recent insert on the
                // connection into any rowid table. SQL Server's @@IDENTITY and SCOPE_IDENTITY give
                // NULL when no identity value was generated. SCOPE_IDENTITY's scope rule is not
                // kept either, since it maps to the same function.
                if (x.Kind == K.Var && x.Text.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase)) { r.AddRange(new[] { W("last_insert_rowid"), O("("), O(")") }); continue; }
                if (x.Kind == K.Word)
                {
                    string u = x.Text.ToUpperInvariant();
                    bool call = next.Op("(");
                    if (u == "SCOPE_IDENTITY") x = W("last_insert_rowid");
                    else if (u == "COUNT_BIG") x = W("COUNT");
                    else if (u == "ISNULL" && call) x = W("ifnull");
                    else if (u == "SUBSTRING") x = W("substr");
                    else if ((u == "LEFT" || u == "RIGHT") && call) x = W("tsql_" + u.ToLowerInvariant());
                    else if (u == "CURRENT_TIMESTAMP") { r.AddRange(new[] { W("GETDATE"), O("("), O(")") }); continue; }
                    else if (u == "INSERT" && !next.Is("INTO")) { r.Add(x); r.Add(W("INTO")); continue; }
                    else if (u == "DELETE" && !next.Is("FROM") && !(r.Count > 0 && r[r.Count - 1].Is("ON"))) { r.Add(x); r.Add(W("FROM")); continue; }
                    else if ((u == "NVARCHAR" || u == "VARCHAR" || u == "VARBINARY") && call && At(t, i + 2).Is("max") && At(t, i + 3).Op(")")) { r.Add(x); i += 3; continue; }
                    else if ((u == "DATEADD" || u == "DATEDIFF" || u == "DATEPART" || u == "DATENAME") && call && At(t, i + 2).Kind == K.Word)
                    {
                        r.AddRange(new[] { x, O("("), new Tok(K.Str, "'" + t[i + 2].Text.ToLowerInvariant() + "'") });
                        i += 2; continue;
                    }
                    else if (u == "INFORMATION_SCHEMA" && next.Op(".") && InfoSchema.TryGetValue(At(t, i + 2).Name, out var view))
                    {
                        r.AddRange(Tokenize(view)); i += 2; continue;
                    }
                }
                r.Add(x);
            }
            return r;
        }

        private static int Match(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Op("(")) d++;
                else if (t[i].Op(")") && --d == 0) return i;
            }
            throw new NotSupportedException("Unbalanced parentheses in SQL.");
        }

        /// <summary>First index at or after 'from' that ends the current query level (a closing parenthesis, ';', or a set operator).</summary>
        private static int ScopeEnd(List<Tok> t, int from)
        {
            int d = 0;
            for (int k = from; k < t.Count; k++)
            {
                if (t[k].Op("(")) d++;
                else if (t[k].Op(")")) { if (d == 0) return k; d--; }
                else if (d == 0 && (t[k].Op(";") || t[k].IsAny("UNION", "EXCEPT", "INTERSECT"))) return k;
            }
            return t.Count;
        }

        private static int[] Depths(List<Tok> t)
        {
            var d = new int[t.Count];
            int cur = 0;
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Op(")")) cur--;
                d[i] = cur;
                if (t[i].Op("(")) cur++;
            }
            return d;
        }

        /// <summary>String '+' in hand-written SQL: every '+' of an expression that has a string literal (or a CAST to text) becomes '||'.</summary>
        private static void StringConcat(List<Tok> t)
        {
            // A '+' becomes '||' only when its expression also holds a string literal or a CAST to
            // a text type. A '+' between two text columns or parameters stays as written, and
            // SQLite then adds the values as numbers where SQL Server concatenates them. For
            // example, 'a' + Name becomes 'a' || Name, but First + Last remains First + Last.
            var stack = new List<(List<int> plus, bool str)> { (new List<int>(), false) };
            void Flush()
            {
                var top = stack[stack.Count - 1];
                if (top.str) foreach (int p in top.plus) t[p] = O("||");
                stack[stack.Count - 1] = (new List<int>(), false);
            }
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i];
                if (x.Op("(")) { stack.Add((new List<int>(), false)); continue; }
                if (x.Op(")")) { Flush(); if (stack.Count > 1) stack.RemoveAt(stack.Count - 1); continue; }
                var cur = stack[stack.Count - 1];
                if (x.Op("+")) cur.plus.Add(i);
                else if (x.Kind == K.Str) cur.str = true;
                else if (x.Is("CAST") && At(t, i + 1).Op("("))
                {
                    int close = Match(t, i + 1);
                    if (close > 1 && (TextTypes.Contains(t[close - 1].Name) || (t[close - 1].Op(")") && TextTypes.Contains(At(t, Match2(t, close - 1) - 1).Name)))) cur.str = true;
                }
                else if (x.Kind == K.Op && (x.Text == "," || x.Text == ";" || x.Text == "=" || x.Text == "<" || x.Text == ">" || x.Text.Length == 2 && x.Text != "||") || x.IsAny(SegmentBreakers))
                {
                    stack[stack.Count - 1] = cur; Flush(); continue;
                }
                stack[stack.Count - 1] = cur;
            }
            while (stack.Count > 0) { Flush(); stack.RemoveAt(stack.Count - 1); }
        }

        /// <summary>Index of the '(' that matches the ')' at 'close'.</summary>
        private static int Match2(List<Tok> t, int close)
        {
            int d = 0;
            for (int i = close; i >= 0; i--)
            {
                if (t[i].Op(")")) d++;
                else if (t[i].Op("(") && --d == 0) return i;
            }
            return 0;
        }

        /// <summary>
        /// OUTER/CROSS APPLY over a subquery that yields at most one row (TOP (1), or aggregates without GROUP BY):
        /// the APPLY is removed and each [alias].[col] of the enclosing SELECT becomes a correlated scalar subquery.
        /// </summary>
        private static void Apply(List<Tok> t)
        {
            for (int guard = 0; guard < 200; guard++)
            {
                int a = -1;
                for (int i = 0; i + 2 < t.Count; i++)
                    if (t[i].IsAny("OUTER", "CROSS") && t[i + 1].Is("APPLY") && t[i + 2].Op("(")) { a = i; break; }
                if (a < 0) return;
                bool cross = t[a].Is("CROSS");
                int close = Match(t, a + 2), aliasIdx = At(t, close + 1).Is("AS") ? close + 2 : close + 1;
                string alias = At(t, aliasIdx).Name;
                var sub = t.GetRange(a + 3, close - a - 3);
                if (!SingleRow(sub)) { ApplyAsJoin(t, a, aliasIdx, sub); continue; }
                var depth = Depths(t);
                int s = a;
                while (s > 0 && !(depth[s] == depth[a] && t[s].Is("SELECT"))) s--;
                int e = ScopeEnd(t, aliasIdx + 1);
                var r = t.GetRange(0, s);
                int applyPos = -1;
                for (int k = s; k < e; k++)
                {
                    if (k >= a && k <= aliasIdx) { if (k == a) applyPos = r.Count; continue; }
                    if (t[k].Name.Equals(alias, StringComparison.OrdinalIgnoreCase) && t[k].Kind != K.Str && At(t, k + 1).Op(".") && k + 2 < e)
                    {
                        r.AddRange(new[] { O("("), W("SELECT"), t[k], O("."), t[k + 2], W("FROM"), O("(") });
                        r.AddRange(sub);
                        r.AddRange(new[] { O(")"), W("AS"), t[k], O(")") });
                        k += 2;
                    }
                    else r.Add(t[k]);
                }
                int newEnd = r.Count;
                r.AddRange(t.GetRange(e, t.Count - e));
                if (cross) AddExists(r, applyPos, newEnd, sub);
                t.Clear();
                t.AddRange(r);
            }
        }

        /// <summary>
        /// OUTER/CROSS APPLY over a subquery that may return several rows (SELECT … FROM … [WHERE …], no TOP, DISTINCT,
        /// GROUP BY, ORDER BY or set operator). OUTER APPLY becomes LEFT JOIN on the subquery, its WHERE the ON predicate
        /// (the subquery's own columns used there are added to its select list); CROSS APPLY moves the subquery's FROM
        /// into the enclosing FROM (so that correlations of nested APPLYs stay in scope), its WHERE into the enclosing
        /// WHERE, and each [alias].[col] of the enclosing SELECT becomes the subquery's expression for that column.
        /// </summary>
        private static void ApplyAsJoin(List<Tok> t, int a, int aliasIdx, List<Tok> sub)
        {
            bool cross = t[a].Is("CROSS");
            var sd = Depths(sub);
            int from = PlainFrom(sub, sd), where = -1;
            for (int i = from + 1; i < sub.Count && from > 0; i++)
            {
                if (sd[i] == 0 && sub[i].Is("WHERE") && where < 0) where = i;
                if (sd[i] == 0 && sub[i].Is("APPLY") && !cross) from = -1;
            }
            // SQL Server Compact runs APPLY over such subqueries. Here the APPLY is rejected when
            // its subquery is neither single-row nor a plain SELECT … FROM … [WHERE], and when an
            // OUTER APPLY has another APPLY at its top level.
            if (from < 0)
                throw new NotSupportedException("The SQLite stand-in for SQL CE cannot run " + t[a].Text.ToUpperInvariant() + " APPLY over this subquery (TOP/DISTINCT/GROUP BY/ORDER BY/set operator, no FROM or nested APPLY).");
            int fromEnd = where < 0 ? sub.Count : where;
            var cond = where < 0 ? new List<Tok>() : sub.GetRange(where + 1, sub.Count - where - 1);
            Tok alias = t[aliasIdx];
            var rep = new List<Tok>();
            if (!cross)
            {
                var inner = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                for (int i = from + 1; i + 1 < fromEnd; i++)
                    if (sd[i] == 0 && sub[i].Is("AS")) inner.Add(sub[i + 1].Name);
                var extra = new List<Tok>();
                for (int i = 0; i + 2 < cond.Count; i++)
                {
                    if (cond[i].Kind == K.Str || !inner.Contains(cond[i].Name) || !cond[i + 1].Op(".")) continue;
                    var name = new Tok(K.QIdent, "[__apply" + extra.Count / 6 + "]");
                    extra.AddRange(new[] { O(","), cond[i], O("."), cond[i + 2], W("AS") });
                    extra.Add(name);
                    cond.RemoveRange(i, 3);
                    cond.InsertRange(i, new[] { alias, O("."), name });
                }
                rep.AddRange(new[] { W("LEFT"), W("OUTER"), W("JOIN"), O("(") });
                rep.AddRange(sub.GetRange(0, from));
                rep.AddRange(extra);
                rep.AddRange(sub.GetRange(from, fromEnd - from));
                rep.AddRange(new[] { O(")"), W("AS"), alias, W("ON") });
                if (cond.Count == 0) cond.AddRange(new[] { new Tok(K.Num, "1"), O("="), new Tok(K.Num, "1") });
                rep.AddRange(cond);
                t.RemoveRange(a, aliasIdx - a + 1);
                t.InsertRange(a, rep);
                return;
            }
            var columns = new Dictionary<string, List<Tok>>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1, st = 1; i <= from; i++)
            {
                if (i < from && !(sd[i] == 0 && sub[i].Op(","))) continue;
                // Every column of a CROSS APPLY subquery needs an AS alias here, because its
                // expression is copied into the enclosing SELECT by that name. Even a bare
                // [t].[c], which SQL Server names after the column, makes this throw.
                if (i - st < 3 || !sub[i - 2].Is("AS")) throw new NotSupportedException("CROSS APPLY over a subquery with an unnamed column is not supported by the SQLite stand-in for SQL CE.");
                columns[sub[i - 1].Name] = sub.GetRange(st, i - 2 - st);
                st = i + 1;
            }
            var depth = Depths(t);
            int s = a;
            while (s > 0 && !(depth[s] == depth[a] && t[s].Is("SELECT"))) s--;
            int e = ScopeEnd(t, aliasIdx + 1);
            var r = t.GetRange(0, s);
            int joinPos = -1;
            for (int k = s; k < e; k++)
            {
                if (k == a)
                {
                    // a derived table first in the subquery's FROM may hide further correlations: flattened the same way
                    var items = sub.GetRange(from + 1, fromEnd - from - 1);
                    bool nested = items[0].Op("(") && At(items, 1).Is("SELECT") && PlainFrom(items.GetRange(1, Match(items, 0) - 1), null) > 0;
                    joinPos = r.Count;
                    r.AddRange(nested ? new[] { W("CROSS"), W("APPLY") } : new[] { W("JOIN") });
                    r.AddRange(items);
                    k = aliasIdx;
                }
                else if (t[k].Kind != K.Str && t[k].Name.Equals(alias.Name, StringComparison.OrdinalIgnoreCase) && At(t, k + 1).Op(".") && k + 2 < e && columns.TryGetValue(t[k + 2].Name, out var expr))
                {
                    r.Add(O("("));
                    r.AddRange(expr);
                    r.Add(O(")"));
                    k += 2;
                }
                else r.Add(t[k]);
            }
            int newEnd = r.Count;
            r.AddRange(t.GetRange(e, t.Count - e));
            if (cond.Count > 0) AddWhere(r, joinPos, newEnd, cond);
            t.Clear();
            t.AddRange(r);
        }

        /// <summary>Index of the FROM of a plain SELECT … FROM … (no TOP, DISTINCT, GROUP BY, ORDER BY, HAVING or set operator), else -1.</summary>
        private static int PlainFrom(List<Tok> sub, int[] sd)
        {
            sd = sd ?? Depths(sub);
            int from = -1;
            for (int i = 1; i < sub.Count; i++)
            {
                if (sd[i] != 0) continue;
                if (sub[i].IsAny("TOP", "DISTINCT", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT") || (sub[i].Is("FROM") && from >= 0)) return -1;
                if (sub[i].Is("FROM")) from = i;
            }
            return sub.Count > 0 && sub[0].Is("SELECT") ? from : -1;
        }

        private static void AddExists(List<Tok> t, int from, int end, List<Tok> sub)
        {
            var exists = new List<Tok> { W("EXISTS"), O("(") };
            exists.AddRange(sub);
            exists.Add(O(")"));
            AddWhere(t, from, end, exists);
        }

        /// <summary>Adds a condition to the WHERE clause of the query level at 'from' (ends at 'end').</summary>
        private static void AddWhere(List<Tok> t, int from, int end, List<Tok> cond)
        {
            var depth = Depths(t);
            int d = from < t.Count ? depth[from] : 0, where = -1, clauseEnd = end;
            for (int k = from; k < end; k++)
            {
                if (depth[k] != d) continue;
                if (t[k].Is("WHERE") && where < 0) where = k;
                else if (t[k].IsAny("GROUP", "ORDER", "HAVING")) { clauseEnd = k; break; }
            }
            var exists = new List<Tok> { O("(") };
            exists.AddRange(cond);
            exists.Add(O(")"));
            if (where >= 0)
            {
                t.Insert(clauseEnd, O(")"));
                exists.AddRange(new[] { W("AND"), O("(") });
                t.InsertRange(where + 1, exists);
            }
            else { exists.Insert(0, W("WHERE")); t.InsertRange(clauseEnd, exists); }
        }

        private static bool SingleRow(List<Tok> sub)
        {
            if (sub.Count < 3 || !sub[0].Is("SELECT")) return false;
            if (sub[1].Is("TOP") && ((sub[2].Op("(") && At(sub, 3).Text == "1" && At(sub, 4).Op(")")) || sub[2].Text == "1")) return true;
            var depth = Depths(sub);
            bool aggregate = false;
            for (int i = 1; i < sub.Count; i++)
            {
                if (depth[i] != 0) continue;
                if (sub[i].IsAny("GROUP", "UNION", "EXCEPT", "INTERSECT")) return false;
                if (sub[i].IsAny("COUNT", "COUNT_BIG", "SUM", "MAX", "MIN", "AVG") && At(sub, i + 1).Op("(")) aggregate = true;
                if (sub[i].Is("FROM")) break;
            }
            return aggregate;
        }

        /// <summary>CAST/CONVERT: date/time targets and CONVERT go through the tsql_convert UDF; others map to a SQLite affinity.</summary>
        private static void Casts(List<Tok> t)
        {
            for (int i = t.Count - 2; i >= 0; i--)
            {
                bool isCast = t[i].Is("CAST"), isConvert = t[i].Is("CONVERT") || t[i].Is("TRY_CONVERT");
                if (!(isCast || isConvert) || !t[i + 1].Op("(")) continue;
                int close = Match(t, i + 1);
                var depth = Depths(t);
                int inner = depth[i + 1] + 1, sep = -1;
                for (int k = i + 2; k < close; k++)
                    if (depth[k] == inner && (isCast ? t[k].Is("AS") : t[k].Op(","))) { sep = k; if (!isCast) break; }
                if (sep < 0) continue;
                List<Tok> expr, type;
                if (isCast) { expr = t.GetRange(i + 2, sep - i - 2); type = t.GetRange(sep + 1, close - sep - 1); }
                else { type = t.GetRange(i + 2, sep - i - 2); expr = t.GetRange(sep + 1, close - sep - 1); }
                string name = type.Count > 0 ? type[0].Name.ToLowerInvariant() : "";
                // A CAST to uniqueidentifier below only wraps the value in parentheses, with no
                // check that it is a valid GUID. SQL Server raises a conversion error for
                // malformed text.
                var rep = new List<Tok>();
                // TRY_CONVERT gets no separate handling and goes through tsql_convert like
                // CONVERT. There, the integer and floating-point cases throw on text that does not
                // parse, where SQL Server's TRY_CONVERT gives NULL.
                if (isConvert || DateTypes.Contains(name) || (name == "bit" && !(expr.Count == 1 && expr[0].Kind == K.Num)))
                {
                    rep.AddRange(new[] { W("tsql_convert"), O("("), new Tok(K.Str, "'" + name + "'"), O(",") });
                    rep.AddRange(expr);
                    rep.Add(O(")"));
                }
                else if (name == "bit") rep.AddRange(expr);
                else if (name == "uniqueidentifier") { rep.Add(O("(")); rep.AddRange(expr); rep.Add(O(")")); }
                else
                {
                    rep.AddRange(new[] { W("CAST"), O("(") });
                    rep.AddRange(expr);
                    rep.Add(W("AS"));
                    // The length in nvarchar(n) or varbinary(n) is dropped together with the type,
                    // so values are not cut to n characters or bytes as SQL Server does. Other
                    // targets such as decimal(p, s) keep their arguments, which SQLite ignores, so
                    // no rounding to s places happens.
                    if (TextTypes.Contains(name)) rep.Add(W("TEXT"));
                    else if (BinaryTypes.Contains(name)) rep.Add(W("BLOB"));
                    else rep.AddRange(type);
                    rep.Add(O(")"));
                }
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, rep);
            }
        }

        /// <summary>SELECT [DISTINCT] TOP (n) … → SELECT … LIMIT n; a TOP operand of a set operation is wrapped in SELECT * FROM (…).</summary>
        private static void Top(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT")) continue;
                int j = At(t, i + 1).IsAny("DISTINCT", "ALL") ? i + 2 : i + 1;
                if (!At(t, j).Is("TOP")) continue;
                List<Tok> limit;
                int after;
                if (At(t, j + 1).Op("(")) { int c = Match(t, j + 1); limit = t.GetRange(j + 1, c - j); after = c + 1; }
                else { limit = new List<Tok> { t[j + 1] }; after = j + 2; }
                if (At(t, after).IsAny("PERCENT", "WITH")) throw new NotSupportedException("TOP … PERCENT / WITH TIES is not supported by the SQLite stand-in for SQL CE.");
                t.RemoveRange(j, after - j);
                int e = ScopeEnd(t, i + 1);
                bool compound = At(t, e).IsAny("UNION", "EXCEPT", "INTERSECT") || At(t, i - 1).IsAny("UNION", "EXCEPT", "INTERSECT") || (At(t, i - 1).Is("ALL") && At(t, i - 2).Is("UNION"));
                var ins = new List<Tok> { W("LIMIT") };
                ins.AddRange(limit);
                if (compound) ins.Add(O(")"));
                t.InsertRange(e, ins);
                if (compound) t.InsertRange(i, new[] { W("SELECT"), O("*"), W("FROM"), O("(") });
            }
        }

        /// <summary>OFFSET a ROWS [FETCH NEXT b ROWS ONLY] → LIMIT b|-1 OFFSET a.</summary>
        private static void OffsetFetch(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("OFFSET")) continue;
                int rows = -1, d = 0;
                for (int k = i + 1; k < t.Count && d >= 0; k++)
                {
                    if (t[k].Op("(")) d++; else if (t[k].Op(")")) d--;
                    else if (d == 0 && t[k].IsAny("ROWS", "ROW")) { rows = k; break; }
                    else if (d == 0 && (t[k].Kind == K.Word || t[k].Op(";"))) break;
                }
                if (rows < 0) continue;
                var offset = t.GetRange(i + 1, rows - i - 1);
                var rep = new List<Tok> { W("LIMIT") };
                int end = rows;
                if (At(t, rows + 1).Is("FETCH") && At(t, rows + 2).IsAny("NEXT", "FIRST"))
                {
                    int r2 = rows + 3;
                    while (r2 < t.Count && !t[r2].IsAny("ROWS", "ROW")) r2++;
                    rep.AddRange(t.GetRange(rows + 3, r2 - rows - 3));
                    end = At(t, r2 + 1).Is("ONLY") ? r2 + 1 : r2;
                }
                else rep.Add(new Tok(K.Num, "-1"));
                rep.Add(W("OFFSET"));
                rep.AddRange(offset);
                t.RemoveRange(i, end - i + 1);
                t.InsertRange(i, rep);
                i += rep.Count - 1;
            }
        }

        /// <summary>EF's batches have no ';' between statements (INSERT … SELECT … WHERE @@ROWCOUNT > 0 …); SQLite needs them.</summary>
        private static void Split(List<Tok> t)
        {
            int d = 0;
            bool start = true, values = false;
            string kind = null;
            for (int i = 0; i < t.Count; i++)
            {
                Tok x = t[i];
                if (x.Op("(")) { d++; continue; }
                if (x.Op(")")) { d--; continue; }
                if (d != 0) continue;
                if (x.Op(";")) { start = true; continue; }
                if (x.Kind != K.Word) continue;
                string u = x.Text.ToUpperInvariant();
                if (start) { kind = u; start = false; values = false; continue; }
                if (kind == "CREATE" || kind == "ALTER" || kind == "DROP") continue;
                if (u == "VALUES") values = true;
                bool split = ((u == "INSERT" || u == "UPDATE" || u == "DELETE" || u == "DECLARE") && !At(t, i - 1).Is("ON"))
                             || (u == "SELECT" && (kind == "UPDATE" || kind == "DELETE" || (kind == "INSERT" && values)));
                if (!split) continue;
                t.Insert(i, O(";"));
                i++;
                kind = u; values = false;
            }
        }

        private static string Join(List<Tok> t)
        {
            var sb = new StringBuilder();
            Tok prev = null;
            foreach (var x in t)
            {
                if (prev != null && !(x.Op(")") || x.Op(",") || x.Op(".") || x.Op(";") || prev.Op("(") || prev.Op("."))) sb.Append(' ');
                sb.Append(x.Text);
                prev = x;
            }
            return sb.ToString();
        }
    }
}
