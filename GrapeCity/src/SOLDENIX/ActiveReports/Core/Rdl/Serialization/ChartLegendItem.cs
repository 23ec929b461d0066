/*
 * Legend text and hidden-state expressions for a series or data point; both start null.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.Enterprise.Data.Expressions;

    sealed class ChartLegendItem
    {
        public ExpressionInfo LegendText;
        public ExpressionInfo Hidden;
    }
}
