// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.SqlServer;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// Migration SQL for the SQLite-backed SQL CE stand-in. History rows, Sql() and DropTable come from the SQL Server
    /// generator as T-SQL (rewritten when they run); DDL SQLite cannot express with ALTER TABLE becomes a schema directive
    /// executed by SqliteSchemaEditor.
    /// </summary>
    public class SqlCeMigrationSqlGenerator : SqlServerMigrationSqlGenerator
    {
        private List<MigrationOperation> _operations = new List<MigrationOperation>();
        private readonly HashSet<AddForeignKeyOperation> _folded = new HashSet<AddForeignKeyOperation>();

        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            _operations = migrationOperations.ToList();
            _folded.Clear();
            return base.Generate(_operations, providerManifestToken);
        }

        /// <summary>The base class loads its provider manifest through this connection; SQL Server's manifest is the one used for SQL generation.</summary>
        protected override DbConnection CreateConnection() => new SqlConnection();

        protected override void GenerateCreateSchema(string schema) { }

        protected override void Generate(CreateTableOperation op)
        {
            var pk = op.PrimaryKey?.Columns ?? new List<string>();
            // Only a single-column integer identity key becomes SQLite's AUTOINCREMENT rowid,
            // while a composite key or a non-integer identity gets an ordinary PRIMARY KEY
            // constraint.
            var identity = pk.Count == 1 ? op.Columns.FirstOrDefault(c => c.Name == pk[0] && c.IsIdentity && IsInteger(c)) : null;
            var items = op.Columns.Select(c => c == identity ? Q(c.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT" : ColumnDef(c, false)).ToList();
            if (identity == null && pk.Count > 0)
                items.Add("CONSTRAINT " + Q(op.PrimaryKey.Name) + " PRIMARY KEY (" + string.Join(", ", pk.Select(Q)) + ")");
            foreach (var fk in _operations.OfType<AddForeignKeyOperation>().Where(f => Table(f.DependentTable) == Table(op.Name)))
            {
                _folded.Add(fk);
                items.Add(ForeignKey(fk));
            }
            Statement(Guard(op.Name, "notable", "CREATE TABLE " + Q(Table(op.Name)) + " (\n  " + string.Join(",\n  ", items) + "\n)"));
            // Unlike a plain CREATE TABLE, every column except the AUTOINCREMENT one is also added
            // again under a nocol guard, so when the table already exists its missing columns are
            // added and the step does not fail.
            foreach (var c in op.Columns.Where(c => c != identity))
                Statement(Guard(op.Name, "nocol:" + c.Name, "ALTER TABLE " + Q(Table(op.Name)) + " ADD COLUMN " + ColumnDef(c, true)));
        }

        protected override void Generate(AddColumnOperation op)
        {
            var c = op.Column;
            var sql = "ALTER TABLE " + Q(Table(op.Table)) + " ADD COLUMN " + ColumnDef(c, true);
            // An expression default is left out of ADD COLUMN because SQLite rejects non-constant
            // defaults there, so existing rows get it through this UPDATE instead.
            if (!string.IsNullOrWhiteSpace(c.DefaultValueSql))
                sql += ";\nUPDATE " + Q(Table(op.Table)) + " SET " + Q(c.Name) + " = (" + TSqlRewriter.Rewrite(c.DefaultValueSql) + ")";
            Statement(Guard(op.Table, "table,nocol:" + c.Name, sql));
        }

        protected override void Generate(DropColumnOperation op) =>
            Statement(Guard(op.Table, "col:" + op.Name, SqliteSchemaEditor.Directive("dropcol", Table(op.Table), op.Name)));

        protected override void Generate(AlterColumnOperation op)
        {
            var c = op.Column;
            string table = Table(op.Table), fill = "";
            if (c.IsNullable == false && (c.DefaultValue != null || !string.IsNullOrWhiteSpace(c.DefaultValueSql)))
                fill = "UPDATE " + Q(table) + " SET " + Q(c.Name) + " = " + DefaultOf(c) + " WHERE " + Q(c.Name) + " IS NULL";
            Statement(Guard(op.Table, "col:" + c.Name, SqliteSchemaEditor.Directive("altercol", table, c.Name, ColumnDef(c, false), fill)));
        }

        protected override void Generate(AddForeignKeyOperation op)
        {
            if (!_folded.Contains(op))
                Statement(Guard(op.DependentTable, string.Join(",", op.DependentColumns.Select(c => "col:" + c)), SqliteSchemaEditor.Directive("addfk", Table(op.DependentTable), ForeignKey(op))));
        }

        protected override void Generate(DropForeignKeyOperation op) =>
            Statement(Guard(op.DependentTable, "table", SqliteSchemaEditor.Directive("dropfk", Table(op.DependentTable), op.Name, string.Join(",", op.DependentColumns), Table(op.PrincipalTable))));

        protected override void Generate(CreateIndexOperation op) =>
            Statement(Guard(op.Table, string.Join(",", op.Columns.Select(c => "col:" + c)), "CREATE " + (op.IsUnique ? "UNIQUE " : "") + "INDEX IF NOT EXISTS " +
                      Q(IndexName(op.Table, op.Name)) + " ON " + Q(Table(op.Table)) + " (" + string.Join(", ", op.Columns.Select(Q)) + ")"));

        protected override void Generate(DropIndexOperation op) => Statement("DROP INDEX IF EXISTS " + Q(IndexName(op.Table, op.Name)));

        protected override void Generate(RenameIndexOperation op) =>
            Statement(Guard(op.Table, "table", SqliteSchemaEditor.Directive("renameindex", Table(op.Table), IndexName(op.Table, op.Name), IndexName(op.Table, op.NewName))));

        protected override void Generate(RenameColumnOperation op) =>
            Statement(Guard(op.Table, "col:" + op.Name + ",nocol:" + op.NewName, "ALTER TABLE " + Q(Table(op.Table)) + " RENAME COLUMN " + Q(op.Name) + " TO " + Q(op.NewName)));

        protected override void Generate(RenameTableOperation op) =>
            Statement(Guard(op.Name, "table", Guard(op.NewName, "notable", "ALTER TABLE " + Q(Table(op.Name)) + " RENAME TO " + Q(Table(op.NewName)))));

        /// <summary>
        /// DROP TABLE IF EXISTS, like DROP INDEX IF EXISTS above, passes silently when the object
        /// is missing, whereas SQL Server Compact's plain DROP raises an error.
        /// </summary>
        protected override void Generate(DropTableOperation op) => Statement("DROP TABLE IF EXISTS " + Q(Table(op.Name)));

        /// <summary>SQLite cannot change a rowid table's primary key in place; these are left out.</summary>
        protected override void Generate(AddPrimaryKeyOperation op) { }
        protected override void Generate(DropPrimaryKeyOperation op) { }
        protected override void Generate(MoveTableOperation op) { }

        protected override string Generate(DateTime defaultValue) => "'" + defaultValue.ToString(SqlCeValues.DateFormat, CultureInfo.InvariantCulture) + "'";
        protected override string Generate(DateTimeOffset defaultValue) => "'" + defaultValue.ToString(SqlCeValues.OffsetFormat, CultureInfo.InvariantCulture) + "'";
        protected override string Generate(Guid defaultValue) => "'" + defaultValue.ToString("D") + "'";

        /// <summary>
        /// Schema steps run only where the schema allows them ("table"/"notable", "col:X"/"nocol:X"): the first commit's migrations
        /// do not build on one another (their initial schema is missing), so a step whose table or column is missing, or already there, is left out.
        /// </summary>
        private static string Guard(string table, string conditions, string sql) => SqliteSchemaEditor.Directive("guard", Table(table), conditions, sql);

        private string ColumnDef(ColumnModel c, bool forAddColumn)
        {
            string type = Regex.Replace(BuildColumnType(c), @"\(\s*max\s*\)|[\[\]]", "", RegexOptions.IgnoreCase);
            string def = Q(c.Name) + " " + type;
            if (c.IsNullable == false) def += " NOT NULL";
            if (c.DefaultValue != null || (!forAddColumn && !string.IsNullOrWhiteSpace(c.DefaultValueSql))) def += " DEFAULT " + DefaultOf(c);
            else if (forAddColumn && c.IsNullable == false) def += " DEFAULT " + Literal(c.ClrDefaultValue);
            else if (c.IsIdentity && c.Type == PrimitiveTypeKind.Guid) def += " DEFAULT (lower(NEWID()))";
            // SQL Server Compact compares strings case-insensitively by default, but NOCASE gives
            // SQLite that only for ASCII letters, so 'É' and 'é' still differ.
            if (c.Type == PrimitiveTypeKind.String || c.Type == PrimitiveTypeKind.Guid) def += " COLLATE NOCASE";
            return def;
        }

        private string DefaultOf(ColumnModel c) =>
            c.DefaultValue != null ? Literal(c.DefaultValue) : "(" + TSqlRewriter.Rewrite(c.DefaultValueSql) + ")";

        /// <summary>A SQLite literal for a CLR default value.</summary>
        private string Literal(object v)
        {
            switch (v)
            {
                case null: return "NULL";
                case DateTime d: return Generate(d);
                case DateTimeOffset o: return Generate(o);
                case Guid g: return Generate(g);
                case bool b: return b ? "1" : "0";
                case string s: return "'" + s.Replace("'", "''") + "'";
                case byte[] bytes: return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
                case TimeSpan t: return "'" + t.ToString("hh\\:mm\\:ss\\.fffffff", CultureInfo.InvariantCulture) + "'";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return TSqlRewriter.Rewrite(Generate(v));
            }
        }

        private string ForeignKey(AddForeignKeyOperation fk) =>
            "CONSTRAINT " + Q(fk.Name) + " FOREIGN KEY (" + string.Join(", ", fk.DependentColumns.Select(Q)) + ") REFERENCES " + Q(Table(fk.PrincipalTable)) +
            (fk.PrincipalColumns.Count > 0 ? " (" + string.Join(", ", fk.PrincipalColumns.Select(Q)) + ")" : "") + (fk.CascadeDelete ? " ON DELETE CASCADE" : "");

        private static bool IsInteger(ColumnModel c) =>
            c.Type == PrimitiveTypeKind.Int32 || c.Type == PrimitiveTypeKind.Int64 || c.Type == PrimitiveTypeKind.Int16 || c.Type == PrimitiveTypeKind.Byte;

        /// <summary>Schemas do not exist in SQLite: "dbo.Users" → "Users".</summary>
        private static string Table(string name)
        {
            int dot = name.IndexOf('.');
            return dot < 0 ? name : name.Substring(dot + 1);
        }

        /// <summary>SQLite index names are database-wide, EF's (IX_Column) only per table.</summary>
        private static string IndexName(string table, string name) => Table(table) + "_" + name;

        private static string Q(string name) => "[" + name.Replace("]", "]]") + "]";
    }
}
