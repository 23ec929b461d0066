/*
 * Map tile imagery style: road, aerial or hybrid.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapTileStyle
	{
		Road,
		Aerial,
		Hybrid
	}
}
