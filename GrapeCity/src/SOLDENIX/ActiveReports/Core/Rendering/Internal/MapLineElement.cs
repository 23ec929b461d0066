/*
 * Holds a rendered map line's style, width, label, label placement and tooltip as Lazy values
 * supplied by the creator, and forces each one on first property read. Identity, shape,
 * visibility, offsets, transparency and scale factor are passed to the base class.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class MapLineElement : MapSpatialElementBase, IMapLineElement
    {
        private readonly Lazy<IStyle> _style;

        private readonly Lazy<Length> _width;

        private readonly Lazy<string> _label;

        private readonly Lazy<MapLineLabelPlacement> _labelPlacement;

        private readonly Lazy<string> _tooltip;

        /// <summary>
        /// The creator decides what each Lazy evaluates. The line layer, for instance, applies its
        /// color and size rules inside the style and width values.
        /// </summary>
        public MapLineElement(string id, GeoShape shape, Lazy<IStyle> style, Lazy<bool> hidden, Lazy<double> offsetX, Lazy<double> offsetY, Lazy<Length> width, Lazy<string> label, Lazy<MapLineLabelPlacement> labelPlacement, Lazy<string> tooltip, Lazy<double> transparency, Lazy<double> additionalLimitScaleFactor) : base(id, shape, hidden, offsetX, offsetY, transparency, additionalLimitScaleFactor)
        {
            _style = style;
            _width = width;
            _label = label;
            _labelPlacement = labelPlacement;
            _tooltip = tooltip;
        }

        public IStyle Style => _style.Value;

        public Length Width => _width.Value;

        public string Label => _label.Value;

        public MapLineLabelPlacement LabelPlacement => _labelPlacement.Value;

        public string Tooltip => _tooltip.Value;
    }
}
