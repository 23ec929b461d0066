/*
 * Tile layer of a map: tile language and style, provider string, secure-connection switch and
 * tiles embedded in the report.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapTileLayer : IMapLayer
	{
		string TileLanguage { get; }
		MapTileStyle TileStyle { get; }
		string Provider { get; }
		bool UseSecureConnection { get; }
		IEnumerable<IEmbeddedMapTile> EmbeddedTiles { get; }
	}
}
