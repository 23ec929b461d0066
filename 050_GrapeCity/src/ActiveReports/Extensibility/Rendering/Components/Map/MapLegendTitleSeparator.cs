/*
 * Separator line styles for a map legend title; None is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapLegendTitleSeparator
	{
		None,
		Line,
		ThickLine,
		DoubleLine,
		DashLine,
		DotLine,
		GradientLine,
		ThickGradientLine
	}
}
