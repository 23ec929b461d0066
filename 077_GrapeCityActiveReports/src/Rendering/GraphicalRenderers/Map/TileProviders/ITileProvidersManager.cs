using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders
{
	public interface ITileProvidersManager
	{
		IEnumerable<TileProviderInfo> Providers { get; }

		/// <summary>
		/// Builds the provider named by provider with the given tile style and language, over a
		/// secure connection when requested.
		/// </summary>
		IMapTileProvider CreateTileProvider(
			string provider,
			bool useSecureConnection,
			MapTileStyle tileStyle,
			string tileLanguage);
	}
}
