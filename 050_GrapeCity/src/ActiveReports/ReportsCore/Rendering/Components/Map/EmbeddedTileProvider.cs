/*
 * Serves map tiles from images embedded in a tile layer. Each image is matched by a name built
 * from the layer's tile style, the tile's quad key and the layer's tile language. GetTile returns
 * null when no image matches, which lets CompositeTileProvider move on to its next provider.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class EmbeddedTileProvider : IMapTileProviderInternal
  {
    public NameValueCollection Settings { get; private set; }

    private readonly IEnumerable<IEmbeddedMapTile> _tiles;
    private readonly IMapTileLayer _layer;

    /// <summary>
    /// The name is the style text, then the quad key, then the language, joined with no separators;
    /// a lookup must build exactly the same string.
    /// </summary>
    public static string EncodeTileKey(MapTileKey key, IMapTileLayer layer)
    {
      var newSchool = key.ToQuadKey();
      return layer.TileStyle.ToString() + newSchool + layer.TileLanguage;
    }

    public EmbeddedTileProvider(IMapTileLayer layer, string copyright)
    {
      this.Settings = new NameValueCollection();

      this._tiles = layer.EmbeddedTiles;
      this._layer = layer;
      this.Copyright = copyright;
    }

    public IMapTile GetTile(MapTileKey key)
    {
      string embeddedTileName = EncodeTileKey(key, this._layer);

      // Linear search by exact name; if several images share a name, the first one wins.
      var embeddedTile = this._tiles.FirstOrDefault(x => x.Name == embeddedTileName);
      if (embeddedTile == null)
        return null;

      // The tile carries the requested key together with the embedded image.
      return new MapTileItem(key, embeddedTile.Image);
    }

    public string Copyright { get; }
  }
}
