/*
 * Replaces report parameter references in an expression with each parameter's testing value, so
 * the expression can be previewed with sample data. The overload with needPrepare can first pass
 * the text through ExpressionPatternPreparer. It then hands off to the two-argument overload,
 * which performs the replacement and restores the expression form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ParameterSubstitutor
	{
		/// <summary>
		/// As a string.Format pattern the doubled braces are literal, so formatting it with a name
		/// gives that name inside single braces, for example {Region}.
		/// </summary>
		internal static string UIRepresentationParameterPattern => "{{{0}}}";

		internal static ExpressionInfo SubstituteParameters(ExpressionInfo expression, IEnumerable<ParameterItem> parameters, bool needPrepare = false)
		{
			ExpressionInfo toSubstitute = expression;
			if (needPrepare)
			{
				toSubstitute = ExpressionPatternPreparer.PrepareExpression(expression?.ToString(), parameters);
			}

			return SubstituteParameters(toSubstitute, parameters);
		}

		internal static ExpressionInfo SubstituteParameters(ExpressionInfo expression, IEnumerable<ParameterItem> parameters)
		{
			if (expression.IsNullOrEmpty())
			{
				return (ExpressionInfo)string.Empty;
			}

			// Plain text with no parameter reference is returned as text. Plain text that has a
			// reference continues, and receives the raw testing value.
			if (!expression.IsExpression && !expression.Expression.Contains("Parameters!"))
			{
				return (ExpressionInfo)expression.Expression;
			}

			if (parameters == null || !parameters.Any())
			{
				return expression;
			}

			ExpressionInfo newExpression = ExpressionInfo.FromString((string)expression);
			var isSubsParams = false;

			// Parameters without a testing value are skipped, so their references stay in the
			// result.
			foreach (var parameter in parameters.Where(p => p != null && !string.IsNullOrWhiteSpace(p.TestingValue)))
			{
				string parameterValue = "Parameters!" + parameter.Name + ".Value";
				var startParameterIndex = GetStartParameterIndex(newExpression, parameterValue);

				while (startParameterIndex != -1)
				{
					isSubsParams = true;
					// In an expression the value becomes a string literal with its inner quotes
					// doubled, so a"b becomes "a""b". In plain text it is inserted as it is.
					var substituteValue = expression.IsExpression ? "\"" + parameter.TestingValue.Replace("\"", "\"\"") + "\"" : parameter.TestingValue;
					newExpression = (ExpressionInfo)newExpression.Expression.Remove(startParameterIndex, parameterValue.Length).Insert(startParameterIndex, substituteValue);
					// The search continues after the inserted value, so a test value containing its
					// own reference is not matched again.
					startParameterIndex = newExpression.Expression.IndexOf(parameterValue, Math.Min(startParameterIndex + substituteValue.Length, newExpression.Expression.Length));
				}
			}

			// The result is prefixed with = only when at least one reference was replaced and the
			// input was an expression; otherwise it is returned as built.
			if (!isSubsParams)
			{
				return newExpression;
			}

			if (!expression.IsExpression)
			{
				return newExpression;
			}

			return (ExpressionInfo)($"={newExpression}");
		}

		private static int GetStartParameterIndex(ExpressionInfo expressionValue, string parameterValue)
			=> expressionValue.Expression.IndexOf(parameterValue);
	}
}
