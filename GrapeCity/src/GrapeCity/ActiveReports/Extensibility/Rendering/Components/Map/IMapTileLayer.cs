using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Imagery style requested from the tile provider. Road is the zero value and the default.
    /// </summary>
    public enum MapTileStyle
    {
        Road,
        Aerial,
        Hybrid
    }

    /// <summary>
    /// Represents properties for Map tile layer.
    /// </summary>
    public interface IMapTileLayer : IMapLayer
    {
        /// <summary>
        /// Gets language of the tile.
        /// </summary>
        string TileLanguage { get; }

        /// <summary>
        /// Gets tile style.
        /// </summary>
        MapTileStyle TileStyle { get; }

        /// <summary>
        /// Gets name of the provider.
        /// </summary>
        string Provider { get; }

        /// <summary>
        /// Gets a value indicating whether to use secure connection.
        /// </summary>
        bool UseSecureConnection { get; }

        /// <summary>
        /// Get the embedded tiles collection.
        /// </summary>
        IEnumerable<IEmbeddedMapTile> EmbeddedTiles { get; }
    }
}
