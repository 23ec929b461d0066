/*
 * One sort key for a chart member: a direction plus a value expression that starts empty.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class ChartSortExpression
    {
        public SortByDirection Direction;
        public ExpressionInfo Value = ExpressionInfo.EmptyString;
    }
}
