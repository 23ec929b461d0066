/*
 * Substitutes parameter testing values into report expressions for design-time display.
 * ExpressionPatternConverter can first rewrite {Name} placeholders into Parameters!Name.Value
 * references. EvaluateExpression then replaces each reference whose parameter has a non-blank
 * TestingValue: as a quoted string literal inside an expression, and as is in plain text.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ExpressionParameterBinder
	{
		internal static string UIRepresentationParameterPattern
		{
			get
			{
				// string.Format turns this pattern into the name in single braces, so Region
				// becomes {Region}.
				return "{{{0}}}";
			}
		}

		internal static ExpressionInfo EvaluateExpression(ExpressionInfo expression, IEnumerable<ParameterViewModel2> parameters, bool prepare = false)
		{
			ExpressionInfo prepared = expression;
			if (prepare)
			{
				// The cast to object makes this a reference null check, whatever == operator
				// ExpressionInfo may define.
				prepared = ExpressionPatternConverter.PrepareExpression((object)expression != null ? expression.ToString() : null, parameters);
			}

			return EvaluateExpression(prepared, parameters);
		}

		internal static ExpressionInfo EvaluateExpression(ExpressionInfo expression, IEnumerable<ParameterViewModel2> parameters)
		{
			if (expression.IsNullOrEmpty())
			{
				return string.Empty;
			}

			// Plain text with no parameter reference is returned as its text without further work.
			if (!expression.IsExpression && !expression.Expression.Contains("Parameters!"))
			{
				return expression.Expression;
			}

			if (parameters == null || !parameters.Any())
			{
				return expression;
			}

			ExpressionInfo expressionInfo = ExpressionInfo.Parse((string)expression);
			bool flag = false;
			foreach (ParameterViewModel2 item in parameters)
			{
				// Parameters without a testing value leave their references in place.
				if (item != null && !string.IsNullOrWhiteSpace(item.TestingValue))
				{
					string text = "Parameters!" + item.Name + ".Value";
					// Every occurrence of each reference is replaced on each pass.
					int num = expressionInfo.Expression.IndexOf(text);
					if (num != -1)
					{
						flag = true;
						string testingValue = item.TestingValue;
						if (expression.IsExpression)
						{
							// Inside an expression the value becomes a string literal with
							// embedded quotes doubled, so a"b is inserted as "a""b".
							testingValue = item.TestingValue.Replace("\"", "\"\"");
							testingValue = "\"" + testingValue + "\"";
						}

						expressionInfo = expressionInfo.Expression.Replace(text, testingValue);
					}
				}
			}

			// When nothing was substituted, the reparsed expression is returned.
			if (!flag)
			{
				return expressionInfo;
			}

			// Plain text keeps the substituted values unquoted, while a changed expression is
			// formatted behind an = sign.
			if (!expression.IsExpression)
			{
				return expressionInfo;
			}

			return string.Format("={0}", expressionInfo);
		}
	}

	internal static class ExpressionPatternConverter
	{
		private static ExpressionInfo ConvertExpressionToPattern(string text, IEnumerable<ParameterViewModel2> parameters, string findPattern, string replacePattern)
		{
			if (ExpressionInfo.FromString(text ?? string.Empty).IsNullOrEmpty())
			{
				return string.Empty;
			}

			if (parameters == null || !parameters.Any())
			{
				return text;
			}

			foreach (ParameterViewModel2 parameter in parameters)
			{
				// Each parameter's name is formatted into findPattern, and only names that
				// actually occur are replaced, so the rest of the text is untouched.
				string oldValue = string.Format(findPattern, parameter.Name);
				if (!text.Contains(oldValue))
				{
					continue;
				}

				string newValue = string.Format(replacePattern, parameter.Name);
				text = text.Replace(oldValue, newValue);
			}

			return ExpressionInfo.Parse(text);
		}

		internal static ExpressionInfo PrepareExpression(string format, IEnumerable<ParameterViewModel2> parameters)
		{
			// Null text, or a null or empty parameter list, is returned unchanged.
			if (format == null || parameters == null || !parameters.Any())
			{
				return format;
			}

			return ConvertExpressionToPattern(format, parameters, ExpressionParameterBinder.UIRepresentationParameterPattern, "Parameters!{0}.Value");
		}
	}
}
