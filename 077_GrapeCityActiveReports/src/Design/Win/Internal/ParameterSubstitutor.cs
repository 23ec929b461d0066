/*
 * Replaces parameter references in an expression with each parameter's testing value. In an
 * expression each value becomes a quoted string literal with inner quotes doubled, while in plain
 * text it is inserted as is. Parameters without a non-blank testing value keep their references.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ParameterSubstitutor
	{
		/// <summary>
		/// Format string that puts a value in braces, since {{ and }} are escaped braces.
		/// </summary>
		internal static string UIRepresentationParameterPattern => "{{{0}}}";

		/// <summary>
		/// With isNewExprRepresentation set, the expression is first converted by PrepareExpression
		/// and then substituted.
		/// </summary>
		internal static ExpressionInfo SubstituteParameters(ExpressionInfo expr, IEnumerable<ParameterViewModel2> paramViewModels, bool isNewExprRepresentation = false)
		{
			ExpressionInfo expr2 = expr;
			if (isNewExprRepresentation)
			{
				expr2 = ExpressionPatternConverter.PrepareExpression(expr?.ToString(), paramViewModels);
			}
			
			return SubstituteParameters(expr2, paramViewModels);
		}

		/// <summary>
		/// Empty input gives an empty expression, plain text without references is returned as its
		/// text, and a missing parameter list returns the input unchanged; e.g. a testing value a"b
		/// goes into an expression as "a""b".
		/// </summary>
		internal static ExpressionInfo SubstituteParameters(ExpressionInfo expr, IEnumerable<ParameterViewModel2> parameterViewModels)
		{
			if (ExpressionExtensions.IsNullOrEmpty(expr))
			{
				return (ExpressionInfo)string.Empty;
			}
			
			if (!expr.IsExpression && !expr.Expression.Contains("Parameters!"))
			{
				return (ExpressionInfo)expr.Expression;
			}
			
			if (parameterViewModels == null || !parameterViewModels.Any())
			{
				return expr;
			}
			
			ExpressionInfo expressionInfo = ExpressionInfo.FromString((string)expr);
			bool flag = false;
			foreach (ParameterViewModel2 item in parameterViewModels.Where((ParameterViewModel2 j) =>
			{
				return j != null && !string.IsNullOrWhiteSpace(j.TestingValue);
			}))
			{
				string text = "Parameters!" + item.Name + ".Value";
				int num = GetStartParameterIndex(expressionInfo, text);
				while (num != -1)
				{
					flag = true;
					string newValue = (expr.IsExpression ? ("\"" + item.TestingValue.Replace("\"", "\"\"") + "\"") : item.TestingValue);
					expressionInfo = (ExpressionInfo)expressionInfo.Expression.Remove(num, text.Length).Insert(num, newValue);
					// The search continues after the inserted value, so a testing value that
					// contains the reference text is not matched again.
					num = expressionInfo.Expression.IndexOf(text, System.Math.Min(num + newValue.Length, expressionInfo.Expression.Length));
				}
			}
			
			if (!flag)
			{
				return expressionInfo;
			}
			
			if (!expr.IsExpression)
			{
				return expressionInfo;
			}
			
			// An expression in which references were replaced is returned with a leading =.
			return (ExpressionInfo)$"={expressionInfo}";
		}

		private static int GetStartParameterIndex(ExpressionInfo text, string parameterName)
		{
			return text.Expression.IndexOf(parameterName);
		}
	}
}
