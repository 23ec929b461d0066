/*
 * Chart legend placements; RightTop is listed first, so it is zero and the default value.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum LegendPosition
	{
		RightTop, TopLeft, TopCenter, TopRight,
		LeftTop, LeftCenter, LeftBottom,
		RightCenter, RightBottom,
		BottomRight, BottomCenter, BottomLeft,
	}
}
