/*
 * Turns text that mentions report parameters into a report expression, then can escape quotes in
 * it. The public BuildExpressionValue first runs the input through ExpressionPatternPreparer with
 * the stored parameters. It then rewrites each Parameters!Name.Value reference into concatenation
 * form with quoted literal pieces. Unless Default encoding is requested, it finally doubles the
 * quotes inside each literal piece. The parameter list is fixed at construction and shared by
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ParameterExpressionBuilder : IExpressionBuilder
	{
		private IEnumerable<ParameterItem> _parameters;
		private const char QuoteConst = '"';
		private const char AmpersandConst = '&';

		public ParameterExpressionBuilder(IEnumerable<ParameterItem> parameters)
		{
			_parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
		}

		public ExpressionInfo BuildExpressionValue(string expression, EncodingParameters encodingParameters = EncodingParameters.Quotes)
		{
			var prepared = ExpressionPatternPreparer.PrepareExpression(expression, _parameters);
			var expressionValue = BuildExpressionValue(prepared);
			if (encodingParameters != EncodingParameters.Default)
			{
				expressionValue = Encode(expressionValue, encodingParameters);
			}

			return expressionValue;
		}

		private ExpressionInfo BuildExpressionValue(ExpressionInfo expressionInfo)
		{
			//processing the csv string like [Parameters!{{Parameter.Name}}.Value]+ "Report_" + [Parameters!{{Parameter.Name}}.Value] + ".xls"
			if (_parameters == null ||
				!_parameters.Any() ||
				string.IsNullOrWhiteSpace((string)expressionInfo) ||
				expressionInfo.IsEmptyString ||
				!expressionInfo.Expression.Contains("Parameters!"))
			{
				return expressionInfo;
			}

			//indicates that the expression starts with a parameter
			bool trimStart = expressionInfo.Expression.IndexOf("Parameters!") == 0;
			//to indicate that there is no need to add '"' to the end
			bool doNotAddEndingQuote = false;
			//need to add brackets '=', '"'
			bool hasSubstitution = false;
			foreach (var parameter in _parameters)
			{
				string parameterValue = "Parameters!" + parameter.Name + ".Value";
				int startParameterIndex = expressionInfo.Expression.IndexOf(parameterValue);
				// Each occurrence is rewritten in place. A reference that is not at the start gets
				// a 4-character prefix (quote, space, ampersand, space), and one that is not at
				// the end gets a 4-character suffix. For example, Report_Parameters!P.Value.xls
				// becomes Report_" & Parameters!P.Value & ".xls.
				while (startParameterIndex != -1)
				{
					int expectedLength = 0;
					string newValue = string.Empty;
					hasSubstitution = true;
					if (startParameterIndex != 0)
					{
						newValue += $"{QuoteConst} {AmpersandConst} ";
						expectedLength += 4;
					}

					newValue += parameterValue;
					if (startParameterIndex != (expressionInfo.Expression.Length - parameterValue.Length))
					{
						newValue += $" {AmpersandConst} {QuoteConst}";
						expectedLength += 4;
					}
					else
					{
						//there is no need to add '"' to the end
						doNotAddEndingQuote = true;
					}

					expressionInfo = (ExpressionInfo)ReplaceParameterToValue(expressionInfo.Expression, parameterValue, newValue, startParameterIndex);
					// Resumes searching just past the inserted prefix, reference and suffix, which
					// expectedLength plus the reference length measures, so the rewritten
					// reference is not found again.
					startParameterIndex = expressionInfo.Expression.IndexOf(parameterValue, startParameterIndex + expectedLength + parameterValue.Length);
				}
			}

			if (!hasSubstitution)
			{
				return expressionInfo;
			}

			// Wraps the result: an = is added unless the input is already an expression, and an
			// opening or closing quote is added only where the text does not already begin or end
			// with a parameter reference or a quote. For plain text, the example above ends as
			// ="Report_" & Parameters!P.Value & ".xls".
			string newExpression = expressionInfo.IsExpression ? string.Empty : "=";
			if (!trimStart)
			{
				if (!expressionInfo.Expression.StartsWith($"{QuoteConst}"))
				{
					newExpression += "\"";
				}
			}

			newExpression += (string)expressionInfo;
			if (!doNotAddEndingQuote)
			{
				if (!expressionInfo.Expression.EndsWith($"{QuoteConst}"))
				{
					newExpression += "\"";
				}
			}

			return (ExpressionInfo)newExpression;
		}

		private ExpressionInfo Encode(ExpressionInfo expressionInfo, EncodingParameters encodingParameters)
		{
			if (encodingParameters == EncodingParameters.Quotes)
			{
				expressionInfo = EncodeQuotes(expressionInfo);
			}

			return expressionInfo;
		}

		private ExpressionInfo EncodeQuotes(ExpressionInfo expressionInfo)
		{
			if (expressionInfo.IsNullOrEmpty() || !expressionInfo.IsExpression)
			{
				return expressionInfo;
			}

			if (!expressionInfo.Expression.Contains(QuoteConst))
			{
				return expressionInfo;
			}

			// Only expressions that contain a quote reach this point. The text is split on
			// ampersands, and each trimmed piece loses its outer quotes, has its inner quotes
			// doubled, and gets its outer quotes back, so "say "hi"" becomes "say ""hi""". The
			// pieces are then rejoined with " & " after a leading =.
			string expression = "=";
			string[] parts = expressionInfo.Expression.Split(AmpersandConst);
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				// Blank pieces, such as those between two ampersands, are left unchanged rather
				// than quoted.
				if (string.IsNullOrEmpty(part))
				{
					continue;
				}

				string newString = string.Empty;
				if (part.StartsWith($"{QuoteConst}"))
				{
					newString += "\"";
					part = part.Remove(0, 1);
				}

				if (part.EndsWith($"{QuoteConst}"))
				{
					part = part.Remove(part.Length - 1, 1);
				}

				string[] quotes = part.Split(QuoteConst);
				newString += string.Join($"{QuoteConst}{QuoteConst}", quotes);

				if (parts[i].Trim().EndsWith($"{QuoteConst}"))
				{
					newString += "\"";
				}

				parts[i] = newString;
			}

			expression += string.Join($" {AmpersandConst} ", parts);
			return (ExpressionInfo)expression;
		}

		/// <summary>
		/// Swaps exactly parameterName.Length characters at index for value; an index of -1 means
		/// no match, and the string is returned unchanged.
		/// </summary>
		private string ReplaceParameterToValue(string sourceString, string parameterName, string value, int index)
		{
			if (index == -1)
			{
				return sourceString;
			}

			return sourceString.Remove(index, parameterName.Length).Insert(index, value);
		}
	}
}
