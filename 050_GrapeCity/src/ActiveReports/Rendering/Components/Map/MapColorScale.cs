/*
 * Turns a report model's map color scale definition into the rendering-side color scale,
 * evaluating each setting lazily on first access, with a fixed default for most of them. The
 * scale's entries are not read from the definition but gathered from the vector layers of the map
 * passed in. The label behavior depends on those entries, so reading it also forces the entry
 * list. The MapDockableSubItem base receives the same definition, evaluator, factories and shadow
 * intensity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using Expressions = GrapeCity.ActiveReports.Core.Rendering.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MapColorScale : MapDockableSubItem, IMapColorScale
    {
        private readonly Lazy<ColorScaleTitle> _title;
        private readonly Lazy<MapLabelPlacement> _labelPlacement;
        private readonly Lazy<bool> _hideEndLabels;
        private readonly Lazy<Length> _tickMarkLength;
        private readonly Lazy<MapLabelBehavior> _labelBehavior;
        private readonly Lazy<Color> _colorBarBorderColor;
        private readonly Lazy<string> _labelFormat;
        private readonly Lazy<int> _labelInterval;
        private readonly Lazy<string> _noDataText;
        private readonly Lazy<string> _rangeGapColor;
        private readonly Lazy<IEnumerable<IMapColorScaleElement>> _elements;
        public MapColorScale(GrapeCity.ActiveReports.PageReportModel.MapColorScale mapColorScale, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, IActionFactory actionFactory, IMap map, Lazy<double> shadowIntensity) : base(mapColorScale, evaluator, styleFactory, actionFactory, shadowIntensity)
        {
            _title = new Lazy<ColorScaleTitle>(() => new ColorScaleTitle(mapColorScale.MapColorScaleTitle, evaluator, styleFactory));
            _labelPlacement = new Lazy<MapLabelPlacement>(() => evaluator.Evaluate(mapColorScale.LabelPlacement, MapLabelPlacement.Alternate));
            _labelBehavior = new Lazy<MapLabelBehavior>(() => EvaluateLabelBehavior(mapColorScale, evaluator));
            _hideEndLabels = new Lazy<bool>(() => evaluator.Evaluate<bool>(mapColorScale.HideEndLabels));
            _tickMarkLength = new Lazy<Length>(() => (Length)evaluator.EvaluateLength(mapColorScale.TickMarkLength, "2.25pt"));
            // The border color is evaluated as a color name string, Black when unset, and then
            // converted with ToColor.
            _colorBarBorderColor = new Lazy<Color>(() => evaluator.Evaluate<string>(mapColorScale.ColorBarBorderColor, "Black").ToColor());
            _labelFormat = new Lazy<string>(() => evaluator.Evaluate<string>(mapColorScale.LabelFormat, "#,##0.##"));
            _labelInterval = new Lazy<int>(() => evaluator.Evaluate(mapColorScale.LabelInterval, 1));
            _noDataText = new Lazy<string>(() => evaluator.Evaluate<string>(mapColorScale.NoDataText));
            _rangeGapColor = new Lazy<string>(() => evaluator.Evaluate<string>(mapColorScale.RangeGapColor, "White"));
            _elements = new Lazy<IEnumerable<IMapColorScaleElement>>(() => CreateElements(map));
        }

        /// <summary>
        /// Concatenates the ColorScaleElements of each layer that implements IMapVectorLayer, in
        /// layer order; other layer kinds contribute nothing, and a map with no vector layers
        /// yields an empty sequence. The LINQ query is deferred, so the Lazy caches the query
        /// rather than a list, and each enumeration of Elements walks the layers again.
        /// </summary>
        private static IEnumerable<IMapColorScaleElement> CreateElements(IMap map)
        {
            return map.Layers.OfType<IMapVectorLayer>().SelectMany(l => l.ColorScaleElements);
        }

        public IMapColorScaleTitle Title => _title.Value;
        public MapLabelBehavior LabelBehavior => _labelBehavior.Value;
        public MapLabelPlacement LabelPlacement => _labelPlacement.Value;
        public bool HideEndLabels => _hideEndLabels.Value;
        public Length TickMarkLength => _tickMarkLength.Value;
        public Color ColorBarBorderColor => _colorBarBorderColor.Value;
        public string LabelFormat => _labelFormat.Value;
        public int LabelInterval => _labelInterval.Value;
        public string NoDataText => _noDataText.Value;
        public string RangeGapColor => _rangeGapColor.Value;
        /// <summary>
        /// Virtual so a subclass can supply its own entries; EvaluateLabelBehavior reads through
        /// this property, so an override also changes the resolved label behavior.
        /// </summary>
        public virtual IEnumerable<IMapColorScaleElement> Elements => _elements.Value;

        /// <summary>
        /// Non-scalar entries force ShowMiddleValue whatever the definition says. Otherwise the
        /// definition's value is used, and Auto, which is also the default when unset, becomes
        /// ShowBorderValue. For example, one entry built with MapColorScaleElement(color, value)
        /// has IsScalar false and yields ShowMiddleValue.
        /// </summary>
        private MapLabelBehavior EvaluateLabelBehavior(GrapeCity.ActiveReports.PageReportModel.MapColorScale mapColorScale, IExpressionEvaluatorService evaluator)
        {
            // Null entries are skipped, so a sequence holding only nulls or only scalar entries
            // falls through to the definition's setting.
            if (Elements.Any(r => r != null && !r.IsScalar))
                return MapLabelBehavior.ShowMiddleValue;
            var labelBehavior = evaluator.Evaluate(mapColorScale.LabelBehavior, MapLabelBehavior.Auto);
            if (labelBehavior == MapLabelBehavior.Auto)
                labelBehavior = MapLabelBehavior.ShowBorderValue;
            return labelBehavior;
        }
    }
}
