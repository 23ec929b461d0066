/*
 * Evaluates an expression with an evaluator service that may be absent and returns the result as
 * text. The caller's default is returned when the service, the expression or the evaluated value
 * is missing.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
    internal static class Helper
    {
        public static string EvaluateLength(this IExpressionEvaluatorService evaluatorService, ExpressionInfo expression, string defaultValue = "")
        {
            if (evaluatorService == null)
                return defaultValue;
            if (expression.IsNullOrEmpty())
                return defaultValue;
            object value = evaluatorService.Evaluate(expression);
            if (value == null)
                return defaultValue;
            // A Length result is turned into text by its explicit string conversion, and any other
            // value goes through Convert.ToString.
            return value is Length length ? (string)length : Convert.ToString(value);
        }
    }
}
