/*
 * Wraps an expression evaluator so that constant string results can contain #token references,
 * which are resolved through the supplied callbacks. Non-constant expressions go straight to the
 * inner evaluator, or yield null when there is none. Token names are fetched again on each
 * replacement, so the set may change between calls.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class TokenAwareEvaluator : IExpressionEvaluatorService
	{
		private readonly IExpressionEvaluatorService _evaluator;
		private readonly Func<string[]> _getTokens;
		private readonly Func<string, object> _resolveToken;

		public TokenAwareEvaluator(IExpressionEvaluatorService evaluator, Func<string[]> getTokens, Func<string, object> resolveToken)
		{
			_evaluator = evaluator;
			_getTokens = getTokens;
			_resolveToken = resolveToken;
		}

		public bool IsValid(ExpressionInfo expressionInfo)
		{
			if (_evaluator == null)
			{
				return expressionInfo.IsConstant;
			}

			return _evaluator.IsValid(expressionInfo);
		}

		public object Evaluate(ExpressionInfo expressionInfo)
		{
			if (expressionInfo.IsNullOrEmpty())
			{
				return expressionInfo.EvalConst(false);
			}

			if (!expressionInfo.IsConstant)
			{
				return _evaluator?.Evaluate(expressionInfo);
			}

			var result = _evaluator != null ? _evaluator.Evaluate(expressionInfo) : expressionInfo.EvalConst(false);
			var asString = result as string;

			// Empty strings and non-string results are returned unchanged.
			return string.IsNullOrEmpty(asString) ? result : ReplaceTokens(asString);
		}

		private object ReplaceTokens(string text)
		{
			var tokens = _getTokens();
			if (tokens.Length == 0)
			{
				return text;
			}

			// Longer names come first, so with the tokens "Page" and "PageNumber", "#PageNumber"
			// matches the whole name instead of stopping at "#Page".
			var str = "#(?<token>" + string.Join("|", tokens.OrderByDescending(token => token.Length).ToArray()) + ")";
			// When the text is exactly one token, the resolved object is returned as is and keeps
			// its type; otherwise each token is replaced by its string form.
			var match = Regex.Match(text, "^" + str + "$", RegexOptions.IgnoreCase);
			if (match.Success)
			{
				return _resolveToken(match.Groups["token"].Value);
			}

			return Regex.Replace(text, str, tokenMatch => EvaluateToken(tokenMatch), RegexOptions.IgnoreCase);
		}

		private string EvaluateToken(Match match)
		{
			var obj = _resolveToken(match.Groups["token"].Value);
			// A null value appears as "(null)" inside the text, and other values are formatted
			// with the invariant culture.
			if (obj == null)
			{
				return "(null)";
			}

			return Convert.ToString(obj, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
