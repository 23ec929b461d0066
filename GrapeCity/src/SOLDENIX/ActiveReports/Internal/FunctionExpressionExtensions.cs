/*
 * Appends one argument to a function expression by building a new FunctionExpressionInfo with the
 * same result type, qualifier and method name, and an empty first argument.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.Linq;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class FunctionExpressionExtensions
    {
        public static FunctionExpressionInfo AddArgument(this FunctionExpressionInfo function, ExpressionInfo argument)
        {
            return new FunctionExpressionInfo("", function.ResultType, function.Qualifier, function.MethodName, function.Arguments.Concat(new[] { argument }).ToArray());
        }
    }
}
