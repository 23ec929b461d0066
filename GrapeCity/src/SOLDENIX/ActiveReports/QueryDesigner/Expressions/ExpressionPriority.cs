/*
 * Ranks binary expression operators by precedence so two operator types can be compared:
 * multiplicative 10, additive 9, comparisons and Like/In tests 8, And 7, Or 6.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    static class ExpressionPriority
    {
        static readonly Dictionary<ExpressionType, int> priority = new Dictionary<ExpressionType, int>()
        {
            { ExpressionType.Multiple, 10},
            { ExpressionType.Divide, 10},
            { ExpressionType.Remainder, 10},
            { ExpressionType.Plus, 9},
            { ExpressionType.Minus, 9},
            { ExpressionType.Equal, 8},
            { ExpressionType.NotEqual, 8},
            { ExpressionType.GreaterThan, 8},
            { ExpressionType.LessThan, 8},
            { ExpressionType.GreaterThanOrEqual, 8},
            { ExpressionType.LessThanOrEqual, 8},
            { ExpressionType.Like, 8},
            { ExpressionType.NotLike, 8},
            { ExpressionType.In, 8},
            { ExpressionType.NotIn, 8},
            { ExpressionType.And, 7},
            { ExpressionType.Or, 6},
        };

        /// <summary>
        /// Positive when x binds tighter than y; for example Multiple against Plus gives
        /// 10.CompareTo(9), which is positive. If either type is missing from the table, the result
        /// is 0, so it is treated as equal.
        /// </summary>
        public static int ComparePriority(this ExpressionType x, ExpressionType y)
        {
            return priority.ContainsKey(x)
                ? priority.ContainsKey(y) ? priority[x].CompareTo(priority[y]) : 0 : 0;
        }
    }
}
