/*
 * Builds the internal tile provider for a given tile layer.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapTileProviderFactory
	{
		IMapTileProviderInternal CreateProvider(IMapTileLayer layer);
	}
}
