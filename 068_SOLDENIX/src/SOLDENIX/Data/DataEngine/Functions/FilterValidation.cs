/*
 * Checks whether a filter can be evaluated at region level or group level by walking every node of
 * its expression and of each of its values. A filter is rejected when any node calls an
 * unqualified function named in the relevant deny set, or when it is an unqualified `ReportItems`
 * identifier. Both extension methods share that walk and differ only in which name set they pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Def;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.Data.DataEngine.Functions
{
    static class FilterValidation
    {
        /// <summary>
        /// Region filters reject every aggregate function plus `CumulativeTotal`, so a filter such
        /// as `Sum(Fields!X.Value) &gt; 0` fails here but can pass `IsInvalidForGroup`.
        /// </summary>
        public static bool IsInvalidForRegion(this Filter filter) =>
            new [] { filter.Expression }.Concat(filter.Values)
                .Any(a => IsInvalidForFunc(a, UnsupportedRegionFuncs));

        public static bool IsInvalidForGroup(this Filter filter) =>
            new [] { filter.Expression }.Concat(filter.Values)
                .Any(a => IsInvalidForFunc(a, UnsupportedGroupFuncs));

        /// <summary>
        /// Names rejected at both levels; both sets below are built from this array.
        /// </summary>
        static readonly string[] UnsupportedFuncs =
        {
            "CumulativeTotal"
        };

        /// <summary>
        /// Comparison ignores case, so `sum` and `SUM` match the same entry.
        /// </summary>
        static readonly HashSet<string> UnsupportedRegionFuncs =
            new HashSet<string>(
                AggregateFunctions.All.Select(AggregateFunctions.Name).Concat(UnsupportedFuncs),
                StringComparer.OrdinalIgnoreCase);

        static readonly HashSet<string> UnsupportedGroupFuncs =
            new HashSet<string>(UnsupportedFuncs, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Function nodes are judged only by name and qualifier. Every other node, its children
        /// included, is tested for `ReportItems`, and one hit anywhere makes the whole expression
        /// invalid.
        /// </summary>
        static bool IsInvalidForFunc(ExpressionInfo a, HashSet<string> unsupportedFuncs) =>
            a.Flatten(b => b.Children()).Any(
                c =>
                    c is FunctionExpressionInfo fe
                        ? fe.Qualifier == null && unsupportedFuncs.Contains(fe.MethodName)
                        : IsInvalidReportItems(c)
            );

        /// <summary>
        /// Only a bare `ReportItems` counts, in any letter case; a qualified identifier of that
        /// name passes.
        /// </summary>
        static bool IsInvalidReportItems(ExpressionInfo info)
        {
            var idf = info as IdentifierExpressionInfo;
            return idf != null 
                   && idf.Qualifier == null 
                   && string.Equals(idf.Identifier, "ReportItems", StringComparison.OrdinalIgnoreCase);
        }
    }
}
