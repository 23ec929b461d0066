using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders
{
	/// <summary>
	/// Interface that provides access to a default tile provider.
	/// </summary>
	public interface ITileProvidersManager
	{
		/// <summary>
		/// Creates a tile provider with the given parameters or throws exceptions if provider name or style are incorrect.
		/// </summary>
		/// <param name="provider">A tile provider.</param>
		/// <param name="useSecureConnection">Indicates if https protocol should be used for tile urls, if false http is used.</param>
		/// <param name="tileStyle">A desired style of a provider, not all styles are supported by all providers.</param>
		/// <param name="tileLanguage">A language to be used to show on tiles, not all of them support this parameter so it can be null.</param>
		/// <returns>A tile provider.</returns>
		IMapTileProvider CreateTileProvider(string provider, bool useSecureConnection, MapTileStyle tileStyle, string tileLanguage);

		/// <summary>
		/// Info about tile providers.
		/// </summary>
		IEnumerable<TileProviderInfo> Providers { get; }
	}
}
