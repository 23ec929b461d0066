namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// DataSource extension to Factory for map tile provider.
    /// </summary>
    public interface IMapTileProviderFactory
    {
        /// <summary>
        /// Builds a tile provider for one tile layer, so the layer's own settings can be used.
        /// </summary>
        IMapTileProviderInternal CreateProvider(IMapTileLayer layer);
    }
}
