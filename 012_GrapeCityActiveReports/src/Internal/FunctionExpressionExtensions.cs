/*
 * Returns a new function expression with the given argument appended after the existing ones. The
 * result type, qualifier and method name are kept.
 */
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class FunctionExpressionExtensions
    {
        public static FunctionExpressionInfo AddArgument(this FunctionExpressionInfo func, ExpressionInfo arg)
        {
            return new FunctionExpressionInfo("", func.ResultType, func.Qualifier, func.MethodName,
                func.Arguments.Concat(new[] {arg}).ToArray());
        }
    }
}
