/*
 * Turns text that contains parameter references into a concatenation expression: each
 * Parameters!Name.Value reference is split out of the surrounding literal with quote and ampersand
 * pieces, the whole gets a leading = and outer quotes where needed, and by default quotes inside
 * each literal piece are then doubled. The public BuildExpressionValue runs
 * ExpressionPatternConverter.PrepareExpression, then the private builder, then Encode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ParameterExpressionBuilder : GrapeCity.ActiveReports.Design.Win.Internal.ExpressionBuilder2
	{
		private const char QuoteConst = '"';

		private const char AmpersandConst = '&';

		private IEnumerable<ParameterViewModel2> _parameters;

		public ParameterExpressionBuilder(IEnumerable<ParameterViewModel2> parameters)
		{
			_parameters = parameters ?? throw new ArgumentNullException("parameters");
		}

		public ExpressionInfo BuildExpressionValue(string expr, EncodingParameters encoding = EncodingParameters.Quotes)
		{
			ExpressionInfo expressionInfo = ExpressionPatternConverter.PrepareExpression(expr, _parameters);
			ExpressionInfo expressionInfo2 = BuildExpressionValue(expressionInfo);
			if (encoding != 0)
			{
				expressionInfo2 = Encode(expressionInfo2, encoding);
			}
			
			return expressionInfo2;
		}

		/// <summary>
		/// Returns the input unchanged when there are no parameters, the text is blank or empty, or
		/// no reference is present; flag marks a reference at the start and flag2 one at the end,
		/// where no outer quote is added.
		/// </summary>
		private ExpressionInfo BuildExpressionValue(ExpressionInfo expr)
		{
			if (_parameters == null || !_parameters.Any() || string.IsNullOrWhiteSpace((string)expr) || expr.IsEmptyString || !expr.Expression.Contains("Parameters!"))
			{
				return expr;
			}
			
			bool flag = expr.Expression.IndexOf("Parameters!") == 0;
			bool flag2 = false;
			bool flag3 = false;
			foreach (ParameterViewModel2 parameter in _parameters)
			{
				string text = "Parameters!" + parameter.Name + ".Value";
				int num = expr.Expression.IndexOf(text);
				while (num != -1)
				{
					int num2 = 0;
					string newValue = string.Empty;
					flag3 = true;
					// A reference not at the start closes the literal before it with a quote and
					// ampersand, and one not at the end reopens a literal after it.
					if (num != 0)
					{
						newValue += $"{'"'} {'&'} ";
						num2 += 4;
					}
					
					newValue += text;
					if (num != expr.Expression.Length - text.Length)
					{
						newValue += $" {'&'} {'"'}";
						num2 += 4;
					}
					else
					{
						flag2 = true;
					}
					
					expr = (ExpressionInfo)ReplaceParameterToValue(expr.Expression, text, newValue, num);
					// num2 counts the 4 or 8 characters added, so the search resumes right after
					// the rewritten reference; with both sides added, a 20-character reference at
					// 6 resumes at 6 + 8 + 20 = 34.
					num = expr.Expression.IndexOf(text, num + num2 + text.Length);
				}
			}
			
			if (!flag3)
			{
				return expr;
			}
			
			// Non-expression text gets a leading =, and each end gets its missing quote unless a
			// reference sits there.
			string result = (expr.IsExpression ? string.Empty : "=");
			if (!flag && !expr.Expression.StartsWith($"{'"'}"))
			{
				result += "\"";
			}
			
			result += (string)expr;
			if (!flag2 && !expr.Expression.EndsWith($"{'"'}"))
			{
				result += "\"";
			}
			
			return (ExpressionInfo)result;
		}

		/// <summary>
		/// Only the Quotes option changes the expression; any other value returns it as is.
		/// </summary>
		private ExpressionInfo Encode(ExpressionInfo expr, EncodingParameters encoding)
		{
			if (encoding == EncodingParameters.Quotes)
			{
				expr = EncodeQuotes(expr);
			}
			
			return expr;
		}

		/// <summary>
		/// Splits on " &amp; ", keeps each piece's outer quotes and doubles the quotes inside it,
		/// e.g. "say "hi"" becomes "say ""hi""".
		/// </summary>
		private ExpressionInfo EncodeQuotes(ExpressionInfo expr)
		{
			// Plain text, and expressions with no quote to double, are returned as they are.
			if (ExpressionExtensions.IsNullOrEmpty(expr) || !expr.IsExpression)
			{
				return expr;
			}
			if (!expr.Expression.Contains('"'))
			{
				return expr;
			}
			string text = "=";
			string[] array = expr.Expression.Split(new[] { $" {'&'} " }, StringSplitOptions.None);
			for (int i = 0; i < array.Length; i++)
			{
				string text2 = array[i].Trim();
				if (!string.IsNullOrEmpty(text2))
				{
					string text3 = string.Empty;
					if (text2.StartsWith($"{'"'}"))
					{
						text3 += "\"";
						text2 = text2.Remove(0, 1);
					}
					if (text2.EndsWith($"{'"'}"))
					{
						text2 = text2.Remove(text2.Length - 1, 1);
					}
					string[] array2 = text2.Split('"');
					text3 += string.Join($"{'"'}{'"'}", array2);
					// Checked on the piece before its quotes were stripped, so a closing quote
					// removed above is put back.
					if (array[i].Trim().EndsWith($"{'"'}"))
					{
						text3 += "\"";
					}
					
					array[i] = text3;
				}
			}
			text += string.Join($" {'&'} ", array);
			return (ExpressionInfo)text;
		}

		/// <summary>
		/// Replaces the text at index with newValue; index -1 returns the string unchanged.
		/// </summary>
		private string ReplaceParameterToValue(string expr, string parameter, string newValue, int index)
		{
			if (index == -1)
			{
				return expr;
			}
			return expr.Remove(index, parameter.Length).Insert(index, newValue);
		}
	}
}
