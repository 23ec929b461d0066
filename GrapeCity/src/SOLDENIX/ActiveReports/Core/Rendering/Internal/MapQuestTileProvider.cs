using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// MapQuest map tiles (map, sat or hyb), which need the ApiKey setting.
	/// </summary>
	internal sealed class MapQuestTileProvider : UrlTileProviderBase
	{
		protected override string GetTileUrl(MapTileKey key)
		{
			var type = TileStyle == MapTileStyle.Aerial ? "sat" : TileStyle == MapTileStyle.Hybrid ? "hyb" : "map";
			return string.Format("{0}://www.mapquestapi.com/staticmap/v5/tile/{1}/{2}/{3}?type={4}&key={5}", Scheme, key.LevelOfDetail, key.Col, key.Row, type, Settings["ApiKey"]);
		}
	}
}
