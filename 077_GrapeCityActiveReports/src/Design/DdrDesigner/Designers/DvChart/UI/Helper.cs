/*
 * Provides an extension method that evaluates a length expression to its string form. It returns
 * the supplied default whenever the evaluator, the expression or the result is missing.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using System;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.Enterprise.Data.Expressions;

    internal static class Helper
    {
        public static string EvaluateLength(this IExpressionEvaluatorService service, ExpressionInfo info, string defaultValue = "")
        {
            if (service == null)
            {
                return defaultValue;
            }
            if (info.IsNullOrEmpty())
            {
                return defaultValue;
            }

            var res = service.Evaluate(info);

            if (res == null)
            {
                return defaultValue;
            }
            // A Length result goes through its explicit string conversion; any other value uses
            // Convert.ToString, so an integer result of 5 gives "5".
            if (res is Length)
            {
                return (string)(Length)res;
            }
            return Convert.ToString(res);
        }
    }
}
