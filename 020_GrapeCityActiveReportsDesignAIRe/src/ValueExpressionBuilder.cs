/*
 * Wraps a cell's expression in its aggregate function for the given tablix scope, through
 * AggregateExpressions.
 */
namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class ValueExpressionBuilder
    {
        public static string Build(TablixCellValue tablixValue, string tablixScopeName)
        {
            return AggregateExpressions.Create(tablixValue.AggregateType, tablixValue.ExpressionValue, tablixScopeName);
        }
    }
}
