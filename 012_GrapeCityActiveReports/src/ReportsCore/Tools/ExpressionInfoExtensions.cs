/*
 * Builds a copy of a function expression with one argument appended, leaving the original
 * unchanged.
 */
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.ReportsCore.Tools
{
  internal static class ExpressionInfoExtensions
  {
    public static FunctionExpressionInfo AddArgument(this FunctionExpressionInfo func, ExpressionInfo arg) => 
      new FunctionExpressionInfo("", func.ResultType, func.Qualifier, func.MethodName, func.Arguments.Concat(new[] { arg }).ToArray());
  }
}
