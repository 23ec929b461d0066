/*
 * Evaluates an expression to a length string, returning the caller's default when the evaluator is
 * null, the expression is null or empty, or the result is null.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Component
{
	internal static class Helper
	{
		public static string EvaluateLength(this IExpressionEvaluatorService expressionEvaluator, ExpressionInfo expression, string defaultValue = "")
		{
			if (expressionEvaluator == null)
			{
				return defaultValue;
			}

			if (expression.IsNullOrEmpty())
			{
				return defaultValue;
			}

			object value = expressionEvaluator.Evaluate(expression);
			if (value == null)
			{
				return defaultValue;
			}

			// Length values use their explicit string conversion; anything else goes through
			// Convert.ToString.
			if (value is PageReportModel.Length dvLength)
			{
				return (string)dvLength;
			}

			return Convert.ToString(value);
		}
	}
}
