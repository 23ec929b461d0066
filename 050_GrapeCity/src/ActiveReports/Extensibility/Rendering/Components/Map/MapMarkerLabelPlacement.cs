/*
 * Label placement around a map marker; Bottom is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapMarkerLabelPlacement
	{
		Bottom,
		Top,
		Left,
		Right,
		Center
	}
}
