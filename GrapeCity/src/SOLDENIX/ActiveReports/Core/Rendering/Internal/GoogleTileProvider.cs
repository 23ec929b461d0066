using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Google map tiles: road (m), satellite (s) or hybrid (y) layers, in the tile language when one is set.
	/// </summary>
	internal sealed class GoogleTileProvider : UrlTileProviderBase
	{
		protected override string GetTileUrl(MapTileKey key)
		{
			var layer = TileStyle == MapTileStyle.Aerial ? "s" : TileStyle == MapTileStyle.Hybrid ? "y" : "m";
			var url = string.Format("{0}://mt.google.com/vt/lyrs={1}&x={2}&y={3}&z={4}", Scheme, layer, key.Col, key.Row, key.LevelOfDetail);
			if (!string.IsNullOrEmpty(Settings["Language"]))
				url += "&hl=" + Settings["Language"];
			if (!string.IsNullOrEmpty(Settings["ApiKey"]))
				url += "&key=" + Settings["ApiKey"];
			return url;
		}
	}
}
