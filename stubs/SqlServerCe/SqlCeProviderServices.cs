// Stand-in for Microsoft SQL Server Compact 4.0 (not available here), running on SQLite through Mono.Data.Sqlite.
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;

namespace System.Data.Entity.SqlServerCompact
{
    /// <summary>
    /// EF6 provider for "System.Data.SqlServerCe.4.0". SQL generation is delegated to EF's SQL Server provider (manifest "2012");
    /// the T-SQL it produces is rewritten for SQLite when the SqlCeCommand runs.
    /// </summary>
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";
        public const string ManifestToken = "2012";
        public static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        private SqlCeProviderServices() { }

        /// <summary>
        /// The token is always "2012" and the manifest comes from SQL Server, so store types and
        /// functions are those of SQL Server 2012. The SQL Server Compact provider instead reports
        /// its own "4.0" token with Compact's manifest.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => ManifestToken;

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) =>
            SqlProviderServices.Instance.GetProviderManifest(ManifestToken);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            if (commandTree is DbQueryCommandTree query)
            {
                var rewritten = query.Query.Accept(new ConcatToFunction());
                if (!ReferenceEquals(rewritten, query.Query))
                    commandTree = new DbQueryCommandTree(query.MetadataWorkspace, query.DataSpace, rewritten, false, query.UseDatabaseNullSemantics,
                                                         query.DisableFilterOverProjectionSimplificationForCustomFunctions);
            }
            var sqlCommand = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var prototype = new SqlCeCommand(sqlCommand.CommandText) { CommandType = sqlCommand.CommandType };
            foreach (DbParameter p in sqlCommand.Parameters)
                prototype.Parameters.Add(new SqlCeParameter
                {
                    ParameterName = p.ParameterName, DbType = p.DbType, Direction = p.Direction,
                    IsNullable = p.IsNullable, Size = p.Size, Value = p.Value
                });
            return CreateCommandDefinition(prototype);
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) =>
            File.Exists(Ce(connection).FilePath);

        /// <summary>Creates the empty file. Tables come from migrations (also for CreateDatabaseIfNotExists, when the generator is registered).</summary>
        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) =>
            new SqlCeEngine(connection.ConnectionString).CreateDatabase();

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            string path = Ce(connection).FilePath;
            connection.Close();
            foreach (var f in new[] { path, path + "-journal", path + "-wal", path + "-shm" })
                if (File.Exists(f)) File.Delete(f);
        }

        /// <summary>
        /// The SQL Server Compact provider returns a DDL script built from the store model. This
        /// stub always throws, so tables can only come from migrations.
        /// </summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection) =>
            throw new NotSupportedException("Database scripts are not supported by the SQL CE stand-in; use migrations.");

        private static SqlCeConnection Ce(DbConnection c) =>
            c as SqlCeConnection ?? throw new ArgumentException("The connection is not a SqlCeConnection (" + c?.GetType() + ").");

        /// <summary>'+' is numeric in SQLite, so Edm.Concat becomes the tsql_concat UDF.</summary>
        private sealed class ConcatToFunction : DefaultExpressionVisitor
        {
            private static readonly ConcurrentDictionary<string, EdmFunction> Functions = new ConcurrentDictionary<string, EdmFunction>();

            public override DbExpression Visit(DbFunctionExpression expression)
            {
                var visited = base.Visit(expression);
                if (!(visited is DbFunctionExpression f) || f.Function.NamespaceName != "Edm" || f.Function.Name != "Concat") return visited;
                var args = f.Arguments;
                string key = string.Join("|", args.Select(a => a.ResultType.EdmType.FullName)) + "->" + f.ResultType.EdmType.FullName;
                var fn = Functions.GetOrAdd(key, _ => EdmFunction.Create("tsql_concat", "SqlServer", DataSpace.SSpace, new EdmFunctionPayload
                {
                    IsBuiltIn = true, IsComposable = true, IsNiladic = false, IsAggregate = false,
                    ParameterTypeSemantics = ParameterTypeSemantics.AllowImplicitConversion,
                    Parameters = args.Select((a, i) => FunctionParameter.Create("arg" + i, a.ResultType.EdmType, ParameterMode.In)).ToList(),
                    ReturnParameters = new[] { FunctionParameter.Create("ReturnValue", f.ResultType.EdmType, ParameterMode.ReturnValue) }
                }, null));
                return fn.Invoke(args);
            }
        }
    }
}
