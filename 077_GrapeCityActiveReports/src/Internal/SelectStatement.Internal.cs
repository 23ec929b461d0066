/*
 * Returns a copy of a function expression with one more argument appended at the end, leaving the
 * original info and its argument array unchanged.
 */
using System.Linq;
using GrapeCity.ActiveReports.Data;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class FunctionExpressionExtensions
    {
        public static FunctionExpressionInfo AddArgument(this FunctionExpressionInfo info, ExpressionInfo argExpr)
        {
            return new FunctionExpressionInfo("",
                info.ResultType,
                info.Qualifier,
                info.MethodName,
                info.Arguments.Concat(new[] {argExpr}).ToArray());
        }
    }
}
