/*
 * Lists the tile providers and creates one by provider name, with a secure-connection choice, a
 * tile style and a tile language.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders
{
	public interface ITileProvidersManager
	{
		IEnumerable<TileProviderInfo> Providers { get; }

		IMapTileProvider CreateTileProvider(string provider, bool useSecureConnection, MapTileStyle tileStyle, string tileLanguage);
	}
}
