/*
 * One CSS property: its name and value text, origin sheet type, priority, selector specificity,
 * and a CssPatterns value.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface ICssProperty
	{
		CssStyleSheetType Origin { get; }
		string Name { get; }
		string Value { get; }
		PropertyPriority Priority { get; }
		int Specificity { get; }
		CssPatterns CssValue { get; }
	}
}
