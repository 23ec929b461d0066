/*
 * Builds and applies sort functions over group contexts. MakeFn returns an identity function for
 * empty sort definitions. It compiles a single key directly against the data set. Otherwise it
 * evaluates an array of values per item through RegionFilters and orders by them with the nested
 * Comparer. Apply wraps each record in its own single-row context so sort expressions evaluate per
 * row. It then sorts those contexts and renumbers the records from zero into a new record set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Def;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Def = GrapeCity.Enterprise.Data.DataEngine.Def;
using Var = GrapeCity.Enterprise.Data.Expressions.Evaluation.Variant;

namespace GrapeCity.Data.DataEngine.Functions
{
    static class SortFunctions
    {
        #region Methods

        public static GroupContext Apply(GroupContext data, SortFn<GroupContext> sort)
        {
            if (sort == null) return data;

            // Each record becomes a one-row context; after sorting, its single record is unwrapped
            // and re-indexed by its sorted position.
            var records = sort(data.Data.Records
                    .Select(x => data.MakeContext(RecordSet.SingleRow(x))))
                .Select(x => x.Data.Records.First())
                .Select((x, i) => new Record(i, x))
                .Memoize();

            return data.MakeContext(new RecordSet(records, null));
        }

        public static SortFn<GroupContext> MakeFn(Def.Sort[] sort, Def.Content groupContent = null, DataSet dataSet = null)
        {
            if (sort == null || sort.Length == 0)
                return records => records;
            // Null group content counts as empty, so a single key with no content still takes the
            // simple path.
            if (groupContent == null) groupContent = Content.Empty;
            // One key with no group content skips the value-array path and compares a single
            // Variant with Var.Comparer.
            if (sort.Length == 1 && groupContent.IsEmpty) return MakeSimpleFn(sort[0], dataSet);

            var anFields = Array.ConvertAll(sort, x => x.Expression);
            return MakeFn(sort, RegionFilters.MakeFieldsFn(anFields, groupContent, dataSet));
        }

        public static SortFn<T> MakeFn<T>(IList<Def.Sort> sort, RegionFilters.EvalFn<T> eval)
        {
            if (sort == null || sort.Count == 0)
                return records => records;

            return records =>
            {
                // Index i of the evaluated array is read with sort[i].Direction, so eval must
                // return values in the order of the sort definitions.
                var comparer = new Comparer(i => sort[i].Direction);
                // OrderBy is a stable sort, so items that tie on every key keep their input order.
                return records.OrderBy(x => eval(x), comparer);
            };
        }

        private static SortFn<GroupContext> MakeSimpleFn(Def.Sort a, DataSet dataSet = null)
        {
            var compileContext = CompileContextFactory.MakeCompileContext(dataSet);
            var fn = Eval.Compile(a.Expression, compileContext);
            return MakeSimpleFn<GroupContext>(a, x => fn(x));
        }

        private static SortFn<T> MakeSimpleFn<T>(Def.Sort a, Func<T, Var> eval)
        {
            switch (a.Direction)
            {
                case SortDirection.Ascending:
                    return x => x.OrderBy(eval, Var.Comparer);
                case SortDirection.Descending:
                    return x => x.OrderByDescending(eval, Var.Comparer);
                default:
                    // An unhandled direction fails when the function is built, not when it sorts.
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion Methods

        #region Nested classes

        public sealed class Comparer : IComparer<Var[]>
        {
            #region Constructors

            public Comparer(Func<int, SortDirection> getDirection)
            {
                _getDirection = getDirection;
            }
            #endregion Constructors

            #region Methods

            public int Compare(Var[] x, Var[] y)
            {
                // Keys are compared in turn until the first difference, and only x's length bounds
                // the loop, so y must be at least as long. For example, with x = [1, "b"], y = [1,
                // "a"] and the second key descending, the first key ties and the positive second
                // result is negated, so x sorts first.
                for (var i = 0; i < x.Length; i++)
                {
                    var compare = x[i].CompareTo(y[i]);
                    if (compare != 0)
                    {
                        if (_getDirection(i) == SortDirection.Descending)
                        {
                            return -1 * compare;
                        }
                        return compare;
                    }
                }

                // Arrays equal on every key compare as equal, and the caller keeps their order.
                return 0;
            }
            #endregion Methods

            readonly Func<int, SortDirection> _getDirection;
        }
        #endregion Nested classes
    }
}
