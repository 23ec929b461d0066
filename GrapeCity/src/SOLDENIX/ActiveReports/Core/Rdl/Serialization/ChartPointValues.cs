/*
 * Expressions for every value a chart point can carry, such as X/Y, high/low, size, start/end,
 * mean and median. All of them start null and are filled in only as needed.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using GrapeCity.Enterprise.Data.Expressions;

    internal sealed class ChartPointValues
    {
        public ExpressionInfo X;
        public ExpressionInfo Y;
        public ExpressionInfo High;
        public ExpressionInfo Low;
        public ExpressionInfo Size;
        public ExpressionInfo Start;
        public ExpressionInfo End;
        public ExpressionInfo Mean;
        public ExpressionInfo Median;
    }
}
