/*
 * Base CSS value: its text and a CssValueType that tells which kind it is.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface ICssValue
	{
		string CssText { get; }
		CssValueType CssValueType { get; }
	}
}
