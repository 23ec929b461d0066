using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// OpenStreetMap's standard tiles; they have one style only.
	/// </summary>
	internal sealed class OpenStreetMapTileProvider : UrlTileProviderBase
	{
		protected override string GetTileUrl(MapTileKey key)
		{
			return string.Format("{0}://tile.openstreetmap.org/{1}/{2}/{3}.png", Scheme, key.LevelOfDetail, key.Col, key.Row);
		}
	}
}
