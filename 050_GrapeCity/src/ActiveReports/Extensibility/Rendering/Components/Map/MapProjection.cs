/*
 * Map projections the viewport can use; Equirectangular is zero and the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapProjection
	{
		Equirectangular,
		Mercator,
		Robinson,
		Fahey,
		Eckert1,
		Eckert3,
		HammerAitoff,
		Wagner3,
		Bonne
	}
}
