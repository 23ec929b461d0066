using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Describes a location on the map.
    /// </summary>
    public sealed class MapLocation
    {
        /// <summary>
        /// Left coordinate of the location.
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// Top coordinate of the location.
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// Unit of measurement for <see cref="double"/> values.
        /// </summary>
        public MapUnit Unit { get; set; }
    }

    /// <summary>
    /// Describes a size of a map element.
    /// </summary>
    public sealed class MapSize
    {
        /// <summary>
        /// Width of the tile.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Height of the tile.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Unit of measurement for <see cref="double"/> values.
        /// </summary>
        public MapUnit Unit { get; set; }
    }
}
