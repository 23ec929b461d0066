using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Represents the color, size, shape, and/or image for a data element in a rendered map layer.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Typically, a <see cref="IMapLegendItem"/> represents an item in a <see cref="IMapLegend"/>.
    /// </para>
    /// </remarks>
    internal sealed class MapLegendItem : IMapLegendItem
    {
        /// <summary>
        /// Values are set once in the constructor and never change afterwards, because every setter
        /// is private.
        /// </summary>
        private Length _size;

        private MapLegendMarkerStyle _markerStyle;

        private IMapMarkerImage _markerImage;

        private IStyle _style;

        private string _label;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLegendItem"/> class.
        /// </summary>
        /// <param name="label">The label for the legend item.</param>
        /// <param name="size">The size for the legend item.</param>
        /// <param name="markerStyle">The marker style for the legend item.</param>
        /// <param name="markerImage">The marker image for the legend item.</param>
        /// <param name="style">The style for the legend item.</param>
        public MapLegendItem(string label, Length size, MapLegendMarkerStyle markerStyle, IMapMarkerImage markerImage, IStyle style)
        {
            Label = label;
            Size = size;
            MarkerStyle = markerStyle;
            MarkerImage = markerImage;
            Style = style;
        }

        /// <inheritdoc />
        public Length Size
        {
            get => _size;
            private set => _size = value;
        }

        /// <summary>
        /// Gets the marker style to be rendered using the legend item's color, size, and style.
        /// </summary>
        /// <value>The <see cref="MapLegendMarkerStyle"/> value to be rendered.</value>
        public MapLegendMarkerStyle MarkerStyle
        {
            get => _markerStyle;
            private set => _markerStyle = value;
        }

        /// <summary>
        /// Gets the marker image to be rendered at the legend item's size.
        /// </summary>
        /// <value>The <see cref="IMapMarkerImage"/> value to be rendered.</value>
        public IMapMarkerImage MarkerImage
        {
            get => _markerImage;
            private set => _markerImage = value;
        }

        /// <inheritdoc />
        public IStyle Style
        {
            get => _style;
            private set => _style = value;
        }

        /// <inheritdoc />
        public string Label
        {
            get => _label;
            private set => _label = value;
        }
    }
}
