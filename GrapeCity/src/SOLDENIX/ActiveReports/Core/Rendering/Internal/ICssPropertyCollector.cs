/*
 * Receives a property with its name, specificity, CssPatterns value, origin and priority, which
 * are the same fields ICssProperty exposes.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	internal interface ICssPropertyCollector
	{
		void CollectProperty(string name, int specificity, CssPatterns value, CssStyleSheetType origin, PropertyPriority priority);
	}
}
