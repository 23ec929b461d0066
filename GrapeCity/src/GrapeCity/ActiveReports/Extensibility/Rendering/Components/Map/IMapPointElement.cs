namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents a Map Point Element.
    /// </summary>
    public interface IMapPointElement : IMapSpatialElement
    {
        /// <summary>
        /// Gets point marker.
        /// </summary>
        IMapMarker Marker { get; }
    }
}
