namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Embedded map tile.
    /// </summary>
    public interface IEmbeddedMapTile
    {
        /// <summary>
        /// Tile name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Tile image.
        /// </summary>
        ImageInfo Image { get; }
    }
}
