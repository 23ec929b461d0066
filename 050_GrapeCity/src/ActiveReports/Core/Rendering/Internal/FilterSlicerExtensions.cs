/*
 * Converts an interactive filter into a slicer filter state for the scope named by the filter's
 * scope id. Text-search and emptiness conditions are rewritten into a generated boolean expression
 * that the slicer compares with Equal against True. Every other condition keeps the filter's own
 * expression and values, and ToFilterOperator maps the condition to a filter operator. Search text
 * passes through EscapeQuotes so it can sit inside a double-quoted literal in the generated
 * expression.
 */
using System;
using System.Linq;
using System.Data;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using Internal = GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class FilterSlicerExtensions
	{
		public static SlicerState ToSlicerState(this InteractiveFilterState filter)
		{
			var text = filter.Expression;
			var values = filter.Values;
			var scopeId = filter.ScopeId.ToString();
			// The leading "=" is removed so the expression can be nested inside a generated one
			// that starts with its own "=": "=Fields!Name.Value" becomes "Fields!Name.Value",
			// giving "=InStr(Fields!Name.Value, \"ab\") = 1".
			var textWithoutEq = text.StartsWith("=") ? text.Substring(1) : text;

			switch (filter.Condition)
			{
				case InteractiveFilterCondition.TextStartsWith:
					// Only the first value is read, and a null first value becomes an empty search
					// string.
					string textToSearchStart = EscapeQuotes(values[0]?.ToString() ?? "");
					return SlicerState.Filter(
						scopeId,
						$"=InStr({textWithoutEq}, \"{textToSearchStart}\") = 1",
						FilterOperator.Equal,
						Variant.True);
				case InteractiveFilterCondition.TextEndsWith:
					string textToSearchEnd = EscapeQuotes(values[0]?.ToString() ?? "");
					// Compares the last Len(search) characters with the search text; for "xyz"
					// this is Right(expr, Len("xyz")) = "xyz".
					return SlicerState.Filter(
						scopeId,
						$"=Right({textWithoutEq}, Len(\"{textToSearchEnd}\")) = \"{textToSearchEnd}\"",
						FilterOperator.Equal,
						Variant.True);
				case InteractiveFilterCondition.TextContains:
					string textToSearchContains = EscapeQuotes(values[0]?.ToString() ?? "");
					return SlicerState.Filter(
						scopeId,
						$"=InStr({textWithoutEq}, \"{textToSearchContains}\") > 0",
						FilterOperator.Equal,
						Variant.True);
				case InteractiveFilterCondition.TextDoesNotContain:
					string textToSearchDoesNotContain = EscapeQuotes(values[0]?.ToString() ?? "");
					return SlicerState.Filter(
						scopeId,
						$"=InStr({textWithoutEq}, \"{textToSearchDoesNotContain}\") = 0",
						FilterOperator.Equal,
						Variant.True);
				// Appending an empty string makes Len measure the value as text.
				case InteractiveFilterCondition.IsEmpty:
					return SlicerState.Filter(
						scopeId,
						$"=Len({textWithoutEq} & \"\") = 0",
						FilterOperator.Equal,
						Variant.True);
				case InteractiveFilterCondition.IsNotEmpty:
					return SlicerState.Filter(
						scopeId,
						$"=Len({textWithoutEq} & \"\") > 0",
						FilterOperator.Equal,
						Variant.True);
				// The original text, still with its "=", is kept, and every value is forwarded
				// through Variant.FromObject in its original order.
				default:
					return SlicerState.Filter(scopeId, text,
						ToFilterOperator(filter.Condition),
						values.Select(Variant.FromObject).ToArray());
			}
		}

		/// <summary>
		/// Doubles each double quote so the value stays one string literal: a"b becomes a""b.
		/// </summary>
		private static string EscapeQuotes(string escapeValue)
		{
			return escapeValue.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Several conditions share one operator, for example TextIsExactly, DateIs and IsEqualTo
		/// all give Equal. Any condition without an entry throws ArgumentOutOfRangeException, and
		/// that includes the text conditions that ToSlicerState rewrites itself.
		/// </summary>
		private static FilterOperator ToFilterOperator(InteractiveFilterCondition condition)
		{
			return condition switch
			{
				InteractiveFilterCondition.In => FilterOperator.In,

				InteractiveFilterCondition.TextIsExactly => FilterOperator.Equal,
				InteractiveFilterCondition.DateIs => FilterOperator.Equal,
				InteractiveFilterCondition.IsEqualTo => FilterOperator.Equal,

				InteractiveFilterCondition.IsNotEqualTo => FilterOperator.NotEqual,

				InteractiveFilterCondition.DateIsBefore => FilterOperator.LessThan,
				InteractiveFilterCondition.LessThan => FilterOperator.LessThan,

				InteractiveFilterCondition.DateIsAfter => FilterOperator.GreaterThan,
				InteractiveFilterCondition.GreaterThan => FilterOperator.GreaterThan,

				InteractiveFilterCondition.GreaterThanOrEqual => FilterOperator.GreaterThanOrEqual,

				InteractiveFilterCondition.LessThanOrEqual => FilterOperator.LessThanOrEqual,

				InteractiveFilterCondition.DateIsBetween => FilterOperator.Between,
				InteractiveFilterCondition.IsBetween => FilterOperator.Between,

				InteractiveFilterCondition.DateIsNotBetween => FilterOperator.NotBetween,
				InteractiveFilterCondition.IsNotBetween => FilterOperator.NotBetween,

				InteractiveFilterCondition.TopN => FilterOperator.TopN,
				InteractiveFilterCondition.BottomN => FilterOperator.BottomN,
				InteractiveFilterCondition.TopPercent => FilterOperator.TopPercent,
				InteractiveFilterCondition.BottomPercent => FilterOperator.BottomPercent,

				_ => throw new ArgumentOutOfRangeException(nameof(condition), condition, null)
			};
		}
	}
}
