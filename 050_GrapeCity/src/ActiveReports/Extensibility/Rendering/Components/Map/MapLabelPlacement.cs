/*
 * Where color scale labels go: alternating, top or bottom.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapLabelPlacement
	{
		Alternate,
		Top,
		Bottom,
	}
}
