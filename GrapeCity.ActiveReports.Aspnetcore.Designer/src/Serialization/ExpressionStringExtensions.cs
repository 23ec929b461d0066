/*
 * Returns the text of a constant expression. A null expression, a non-constant expression, or a
 * constant that evaluates to null each yield an empty string.
 */
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class ExpressionStringExtensions
    {
        public static string EvaluateAsString(this ExpressionInfo expression)
        {
            return expression != null && expression.IsConstant
                ? (expression.EvalConst() ?? string.Empty).ToString()
                : string.Empty;
        }
    }
}
