/*
 * Looks up map tiles among a layer's embedded tiles by name, returning null when none matches. The
 * tile key becomes a quad key and is joined with the layer's tile style and language to build the
 * name. A match is wrapped together with the requested key. Settings starts as an empty
 * collection.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map
{
	/// <summary>
	/// Provides tiles form IEmbeddedMapTile collection.
	/// </summary>
	/// <remarks>
	/// Is intended for internal use only and should never be used directly.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class EmbeddedTileProvider : IMapTileProviderInternal
	{
		private readonly IEnumerable<IEmbeddedMapTile> _tiles;
		private readonly IMapTileLayer _layer;

		/// <inheritdoc />
		public NameValueCollection Settings { get; private set; }

		public static string EncodeTileKey(MapTileKey key, IMapTileLayer layer)
		{
			var quadKey = key.ToQuadKey();
			// The name is the style text, then the quad key, then the language, joined with no
			// separators.
			return layer.TileStyle.ToString() + quadKey + layer.TileLanguage;
		}

		public EmbeddedTileProvider(IMapTileLayer layer, string copyright)
		{
			Settings = new NameValueCollection();
			_tiles = layer.EmbeddedTiles;
			_layer = layer;
			Copyright = copyright;
		}

		/// <inheritdoc />
		public IMapTile GetTile(MapTileKey key)
		{
			string embeddedTileName = EncodeTileKey(key, _layer);
			// This is a linear search by exact name, and if two tiles share a name the first one
			// wins.
			var tile = _tiles.FirstOrDefault(a => a.Name == embeddedTileName);
			if (tile == null)
				return null;

			return new ResolvedMapTile(key, tile.Image);
		}

		/// <inheritdoc />
		public string Copyright { get; }
	}
}
