/*
 * Twelve docking spots for map sub-items; TopCenter is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapPosition
	{
		TopCenter, TopLeft, TopRight,
		LeftTop, LeftCenter, LeftBottom,
		RightTop, RightCenter, RightBottom,
		BottomRight, BottomCenter, BottomLeft,
	}
}
