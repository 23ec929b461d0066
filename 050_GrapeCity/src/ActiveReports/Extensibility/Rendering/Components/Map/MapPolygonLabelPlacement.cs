/*
 * Nine label anchor spots within a map polygon; MiddleCenter is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapPolygonLabelPlacement
	{
		MiddleCenter,
		MiddleLeft,
		MiddleRight,
		TopCenter,
		TopLeft,
		TopRight,
		BottomCenter,
		BottomLeft,
		BottomRight	
	}
}
