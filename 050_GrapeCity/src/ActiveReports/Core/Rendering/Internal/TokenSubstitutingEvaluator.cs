/*
 * Wraps an expression evaluator so that constant expressions that evaluate to strings have their
 * "#token" occurrences replaced through a caller-supplied callback. The token list is read from
 * the provider on every substitution. Non-constant expressions go straight to the inner evaluator,
 * and yield null if there is none.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class TokenSubstitutingEvaluator : IExpressionEvaluatorService
	{
		private readonly IExpressionEvaluatorService _evaluator;
		private readonly Func<string[]> _tokensProvider;
		private readonly Func<string, object> _substitute;

		public TokenSubstitutingEvaluator(IExpressionEvaluatorService evaluator, Func<string[]> tokensProvider, Func<string, object> substitute)
		{
			_evaluator = evaluator;
			_tokensProvider = tokensProvider;
			_substitute = substitute;
		}

		public bool IsValid(ExpressionInfo expression)
		{
			return _evaluator != null ? _evaluator.IsValid(expression) : expression.IsConstant;
		}

		public object Evaluate(ExpressionInfo expression)
		{
			if (expression.IsNullOrEmpty())
				return expression.EvalConst(false);

			if (!expression.IsConstant)
				return _evaluator?.Evaluate(expression);

			var result = _evaluator != null ? _evaluator.Evaluate(expression) : expression.EvalConst(false);
			if (!(result is string str) || string.IsNullOrEmpty(str))
				return result;

			return SubstituteTokens(str);
		}

		private object SubstituteTokens(string str)
		{
			var tokens = _tokensProvider();
			if (tokens.Length == 0)
				return str;

			// Longer tokens come first so the alternation prefers them, e.g. "#PageCount" matches
			// "PageCount" rather than "Page".
			var regex = "#(?<token>" + string.Join("|", tokens.OrderByDescending(t => t.Length).ToArray()) + ")";
			// A string that is exactly one token returns the substituted object unconverted,
			// keeping its type; anything else yields a string.
			var match = Regex.Match(str, "^" + regex + "$", RegexOptions.IgnoreCase);
			if (match.Success)
				return _substitute(match.Groups["token"].Value);

			return Regex.Replace(str, regex, RepHandler, RegexOptions.IgnoreCase);
		}

		private string RepHandler(Match match)
		{
			var replacement = _substitute(match.Groups["token"].Value);
			// Null substitutions render as "(null)"; other values use invariant-culture
			// formatting.
			return replacement == null ? "(null)" : Convert.ToString(replacement, CultureInfo.InvariantCulture);
		}
	}
}
