namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Synchronous tile source. GetTile returns the tile directly, unlike the callbacks of
    /// IMapTileProvider.
    /// </summary>
    public interface IMapTileProviderInternal
    {
        IMapTile GetTile(MapTileKey key);

        string Copyright { get; }
    }
}
