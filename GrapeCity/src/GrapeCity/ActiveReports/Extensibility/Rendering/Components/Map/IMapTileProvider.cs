using System;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Allows user with the ability to provides their own map tiles for Map report item.
    /// </summary>
    /// <remarks>Currently isn't used in ActiveReports report engine.</remarks>
    public interface IMapTileProvider
    {
        /// <summary>
        /// Settings of the Map tile provider.
        /// </summary>
        NameValueCollection Settings { get; }
        /// <summary>
        /// Get a tile.
        /// </summary>
        /// <param name="key">Tile key.</param>
        /// <param name="success">Callback receiving the tile.</param>
        /// <param name="error">Callback receiving the error.</param>
        void GetTile(MapTileKey key, Action<IMapTile> success, Action<Exception> error);

        /// <summary>
        /// Copyright text.
        /// </summary>
        string Copyright { get; }
    }
}
