/*
 * Layer visibility: visible, hidden or zoom-based.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapVisibilityMode
	{
		Visible,
		Hidden,
		ZoomBased
	}
}
