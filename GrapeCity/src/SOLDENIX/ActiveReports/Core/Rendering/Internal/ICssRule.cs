/*
 * A CSS rule with its parent style sheet, parent rule, rule type and CSS text.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface ICssRule
	{
		ICssStyleSheet ParentStyleSheet { get; }
		ICssRule ParentRule { get; }
		CssRuleType Type { get; }
		string CssText { get; }
	}
}
