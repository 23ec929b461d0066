using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
    /// <summary>
    /// Represents a Map Vector (Spatial) Layer.
    /// </summary>
    public interface IMapVectorLayer : IMapLayer
    {
        /// <summary>
        /// Gets a spatial elements.
        /// </summary>
        IEnumerable<IMapSpatialElement> Elements { get; }

        /// <summary>
        /// Gets a color scale elements.
        /// </summary>
        IEnumerable<IMapColorScaleElement> ColorScaleElements { get; }

        /// <summary>
        /// Gets a Legend items.
        /// </summary>
        /// <param name="legend">Legend.</param>
        IEnumerable<IMapLegendItem> ProcessLegend(IMapLegend legend);

        /// <summary>
        /// Gets a spatial element name of this map element.
        /// </summary>
        string DataElementName { get; }

        /// <summary>
        /// Gets a value indicating spatial element output of this map element.
        /// </summary>
        DataElementOutput DataElementOutput { get; }
    }
}
