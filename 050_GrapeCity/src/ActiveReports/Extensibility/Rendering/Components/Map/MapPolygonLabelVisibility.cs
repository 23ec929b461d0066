/*
 * Polygon label visibility: automatic, visible or hidden; Auto is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapPolygonLabelVisibility
	{
		Auto,
		Visible,
		Hidden,
	}
}
