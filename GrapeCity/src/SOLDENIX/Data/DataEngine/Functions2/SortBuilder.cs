/*
 * Turns sort definitions into sort functions over QueryContext and applies them to record sets. A
 * single sort with no group content compiles one expression and uses OrderBy or OrderByDescending.
 * Otherwise all sort expressions are evaluated into a Variant array per item and ordered with
 * Comparer, which honours each key's direction. Apply wraps every record in its own single-row
 * context, sorts those contexts, then unwraps and renumbers the records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;
using Record = GrapeCity.Enterprise.Data.DataEngine.Record;

namespace GrapeCity.Data.DataEngine.Functions2
{
    internal static class SortBuilder
    {
        public static QueryContext Apply(QueryContext data, SortFn<QueryContext> sort)
        {
            if (sort == null) return data;
            // Each record gets its own context so sort expressions are evaluated against exactly
            // that row.
            var result = sort(data.Data.Records.Select(r => data.MakeContext(RecordSet.SingleRow(r))))
                .Select(ctx => ctx.Data.Records.First())
                .Select((r, i) => new Record(i, r));
            return data.MakeContext(new RecordSet(result.Memoize()));
        }

        public static SortFn<QueryContext> MakeFn(Definitions.Sort[] sort, Definitions.Content groupContent = null, Definitions.DataSet dataSet = null)
        {
            // A null or empty sort list gives an identity function.
            if (sort == null || sort.Length == 0) return data => data;
            if (groupContent == null) groupContent = Definitions.Content.Empty;
            if (sort.Length == 1 && groupContent.IsEmpty)
            {
                return GetSortFn(sort[0], dataSet);
            }

            // Sorting by several keys, or within group content, goes through the field evaluator,
            // which yields one Variant per sort expression.
            var fields = Array.ConvertAll(sort, x => x.Expression);
            return MakeFn<QueryContext>(sort, FilterBuilder.MakeFieldsFn(fields, groupContent, dataSet));
        }

        public static SortFn<T> MakeFn<T>(IList<Definitions.Sort> sort, FilterBuilder.EvalFn<T> eval)
        {
            if (sort == null || sort.Count == 0) return data => data;
            return data =>
            {
                // A comparer is created on every call, and each key's direction is looked up by
                // its position in sort.
                var comparer = new Comparer(i => sort[i].Direction);
                // LINQ OrderBy is stable, so items whose keys all compare equal keep their input
                // order.
                return data.OrderBy(x => eval(x), comparer);
            };
        }

        public sealed class Comparer : IComparer<Variant[]>
        {
            private readonly Func<int, Definitions.SortDirection> _getDirection;

            public Comparer(Func<int, Definitions.SortDirection> getDirection)
            {
                _getDirection = getDirection;
            }

            public int Compare(Variant[] x, Variant[] y)
            {
                // The first key that differs decides. Example: x=[1,"b"] and y=[1,"a"] with the
                // second key Descending gives a positive compare that is negated, so x sorts
                // first.
                for (int i = 0; i < x.Length; i++)
                {
                    int c = x[i].CompareTo(y[i]);
                    if (c == 0) continue;
                    int c1 = _getDirection(i) == Definitions.SortDirection.Descending ? -1 * c : c;
                    return c1;
                }
                return 0;
            }
        }
        
        static SortFn<QueryContext> GetSortFn(Definitions.Sort sort, Definitions.DataSet ds = null)
        {
            // The expression is compiled once when the function is built, not once per row.
            var expr = Eval.Compile(sort.Expression, CompileContexts.MakeCompileContext(ds));
            return GetSortFn<QueryContext>(sort, ctx => expr(ctx));
        }

        static SortFn<T> GetSortFn<T>(Definitions.Sort sort, Func<T, Variant> eval)
        {
            switch (sort.Direction)
            {
                case Definitions.SortDirection.Ascending:
                    return data => data.OrderBy(eval, Variant.Comparer);
                case Definitions.SortDirection.Descending:
                    return data => data.OrderByDescending(eval, Variant.Comparer);
                default:
                    // A direction other than Ascending or Descending throws while the function is
                    // being built, not while sorting.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
