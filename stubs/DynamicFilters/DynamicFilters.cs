// Stand-in for EntityFramework.DynamicFilters (not available here): the soft-delete filter as Gartetix.GartetixX.Data calls it.
// Filter() marks each entity table with an annotation; a command-tree interceptor adds "column = @param OR @param IS NULL"
// to every scan of a marked table, and a command interceptor sets @param per context (NULL while the filters are disabled).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace EntityFramework.DynamicFilters
{
    public static class DynamicFilterExtensions
    {
        internal const string AnnotationPrefix = "DynamicFilter_";
        internal const string ParameterPrefix = "DynamicFilterParam_";
        internal static readonly Dictionary<string, Tuple<string, object>> Filters = new Dictionary<string, Tuple<string, object>>();
        private static readonly ConditionalWeakTable<DbContext, object> DisabledContexts = new ConditionalWeakTable<DbContext, object>();
        private static bool _registered;

        public static void Filter<TEntity>(this DbModelBuilder aModelBuilder, string aFilterName, Expression<Func<TEntity, bool>> aPredicate, bool aValue) where TEntity : class
        {
            // Only a bare property such as e => e.IsDeleted is accepted, and the filter then
            // compares that column with aValue; anything else throws here, whereas the real
            // library also accepts general predicate expressions as filters.
            var vMember = (aPredicate.Body as MemberExpression)?.Member.Name ?? throw new NotSupportedException("Filter: only a property expression is supported");
            lock (Filters)
            {
                Filters[aFilterName] = Tuple.Create(vMember, (object)aValue);
                if (!_registered)
                {
                    DbInterception.Add(new FilterTreeInterceptor());
                    DbInterception.Add(new FilterCommandInterceptor());
                    _registered = true;
                }
            }
            aModelBuilder.Types<TEntity>().Configure(c => c.HasTableAnnotation(AnnotationPrefix + c.ClrType.Name + "_" + aFilterName, aFilterName));
        }

        /// <summary>
        /// This switches every filter off for the context with a single flag, whereas the real
        /// library can also disable and enable single filters by name.
        /// </summary>
        public static void DisableAllFilters(this DbContext aContext)
        {
            DisabledContexts.Remove(aContext);
            DisabledContexts.Add(aContext, null);
        }

        public static void EnableAllFilters(this DbContext aContext)
        {
            DisabledContexts.Remove(aContext);
        }

        internal static bool AreFiltersEnabled(IEnumerable<DbContext> aContexts)
        {
            return !aContexts.Any(c => DisabledContexts.TryGetValue(c, out _));
        }
    }

    internal class FilterTreeInterceptor : IDbCommandTreeInterceptor
    {
        public void TreeCreated(DbCommandTreeInterceptionContext aContext)
        {
            if (aContext.OriginalResult.DataSpace != DataSpace.SSpace || !(aContext.Result is DbQueryCommandTree vTree))
                return;
            var vQuery = vTree.Query.Accept(new FilterVisitor());
            aContext.Result = new DbQueryCommandTree(vTree.MetadataWorkspace, vTree.DataSpace, vQuery, true, vTree.UseDatabaseNullSemantics);
        }
    }

    internal class FilterVisitor : DefaultExpressionVisitor
    {
        public override DbExpression Visit(DbScanExpression aExpression)
        {
            var vFilterNames = aExpression.Target.ElementType.MetadataProperties
                .Select(p => p.Name.Substring(p.Name.LastIndexOf(':') + 1))
                .Where(n => n.StartsWith(DynamicFilterExtensions.AnnotationPrefix))
                .Select(n => n.Substring(n.LastIndexOf('_') + 1)).Distinct().ToList();
            DbExpression vResult = aExpression;
            foreach (var vName in vFilterNames)
            {
                if (!DynamicFilterExtensions.Filters.TryGetValue(vName, out var vFilter)) continue;
                var vColumn = aExpression.Target.ElementType.Members.OfType<EdmProperty>().FirstOrDefault(p => p.Name == vFilter.Item1);
                if (vColumn == null) continue;
                var vBinding = vResult.BindAs("DynamicFilter_" + vName);
                var vParameter = vColumn.TypeUsage.Parameter(DynamicFilterExtensions.ParameterPrefix + vName);
                vResult = vBinding.Filter(vParameter.IsNull().Or(vBinding.Variable.Property(vColumn).Equal(vParameter)));
            }
            return vResult;
        }
    }

    internal class FilterCommandInterceptor : IDbCommandInterceptor
    {
        private static void SetParameters<T>(DbCommand aCommand, DbCommandInterceptionContext<T> aContext)
        {
            var vEnabled = DynamicFilterExtensions.AreFiltersEnabled(aContext.DbContexts);
            foreach (DbParameter vParameter in aCommand.Parameters)
            {
                var vName = vParameter.ParameterName.TrimStart('@');
                if (!vName.StartsWith(DynamicFilterExtensions.ParameterPrefix)) continue;
                var vFilterName = vName.Substring(DynamicFilterExtensions.ParameterPrefix.Length);
                vParameter.Value = vEnabled && DynamicFilterExtensions.Filters.TryGetValue(vFilterName, out var vFilter) ? vFilter.Item2 : DBNull.Value;
            }
        }
        public void ReaderExecuting(DbCommand aCommand, DbCommandInterceptionContext<DbDataReader> aContext) => SetParameters(aCommand, aContext);
        public void ScalarExecuting(DbCommand aCommand, DbCommandInterceptionContext<object> aContext) => SetParameters(aCommand, aContext);
        public void NonQueryExecuting(DbCommand aCommand, DbCommandInterceptionContext<int> aContext) => SetParameters(aCommand, aContext);
        public void ReaderExecuted(DbCommand aCommand, DbCommandInterceptionContext<DbDataReader> aContext) { }
        public void ScalarExecuted(DbCommand aCommand, DbCommandInterceptionContext<object> aContext) { }
        public void NonQueryExecuted(DbCommand aCommand, DbCommandInterceptionContext<int> aContext) { }
    }
}
