namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represent a map tile.
    /// </summary>
    public interface IMapTile
    {
        /// <summary>
        /// Map tile key.
        /// </summary>
        MapTileKey Id { get; }
        /// <summary>
        /// Map tile image content.
        /// </summary>
        ImageInfo Image { get; }
    }
}
