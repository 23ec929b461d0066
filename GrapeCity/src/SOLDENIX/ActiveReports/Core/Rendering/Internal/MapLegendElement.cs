/*
 * Exposes one map legend's settings and entries to renderers. Each setting expression is evaluated
 * on first read and the result is cached. Entries are gathered from the map's vector layers: each
 * layer receives this legend through ProcessLegend, can use its Name, and returns its items. The
 * combined items are collected once and reused by later reads.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using MapDockableSubItem = GrapeCity.ActiveReports.Rendering.Components.Map.MapDockableSubItem;
    /// <summary>
    /// Represents the legend for a map.
    /// </summary>
    internal sealed class MapLegendElement : MapDockableSubItem, IMapLegend
    {
        private readonly Lazy<string> _caption;

        private readonly Lazy<IStyle> _titleStyle;

        private readonly Lazy<MapLegendTitleSeparator> _titleSeparator;

        private readonly Lazy<string> _titleSeparatorColor;

        private readonly Lazy<IItemCollection<IMapLegendItem>> _legendItems;

        private readonly Lazy<bool> _interlacedRows;

        private readonly Lazy<string> _interlacedRowsColor;

        private readonly Lazy<int> _textWrapThreshold;

        private readonly Lazy<bool> _autoFitText;

        private readonly Lazy<Length> _minFontSize;

        private readonly Lazy<bool> _equallySpacedItems;

        private readonly Lazy<MapLegendLayout> _legendLayout;

        /// <inheritdoc />
        public MapLegendElement(MapLegend legend, IExpressionEvaluatorService evaluator, IStyleFactory styleFactory, IActionFactory actionFactory, IMap map, Lazy<double> additionalLimitScaleFactor)
            : base(legend, evaluator, styleFactory, actionFactory, additionalLimitScaleFactor)
        {
            _caption = new Lazy<string>(() => evaluator.Evaluate<string>(legend.MapLegendTitle.Caption));
            _titleStyle = new Lazy<IStyle>(() => styleFactory.Create(legend.MapLegendTitle.Style, evaluator));
            // The second argument of each Evaluate call below is its default. These give no title
            // separator, Gray separator color, AutoTable layout, no interlaced rows, a LightGray
            // row color, a wrap threshold of 25 and a 7pt minimum font size.
            _titleSeparator = new Lazy<MapLegendTitleSeparator>(() => evaluator.Evaluate(legend.MapLegendTitle.TitleSeparator, MapLegendTitleSeparator.None));
            _titleSeparatorColor = new Lazy<string>(() => evaluator.Evaluate(legend.MapLegendTitle.TitleSeparatorColor, "Gray"));
            _legendLayout = new Lazy<MapLegendLayout>(() => evaluator.Evaluate(legend.Layout, MapLegendLayout.AutoTable));
            _interlacedRows = new Lazy<bool>(() => evaluator.Evaluate(legend.InterlacedRows, false));
            _interlacedRowsColor = new Lazy<string>(() => evaluator.Evaluate(legend.InterlacedRowsColor, "LightGray"));
            _textWrapThreshold = new Lazy<int>(() => evaluator.Evaluate(legend.TextWrapThreshold, 25));
            // The model stores the opposite flag, so the evaluated AutoFitTextDisabled value is
            // negated; with its default of false, auto-fit is on.
            _autoFitText = new Lazy<bool>(() => !evaluator.Evaluate(legend.AutoFitTextDisabled, false));
            _minFontSize = new Lazy<Length>(() => (Length)evaluator.EvaluateLength(legend.MinFontSize, "7pt"));
            _equallySpacedItems = new Lazy<bool>(() => evaluator.Evaluate(legend.EquallySpacedItems, false));
            // Layers are asked for items only on the first read of LegendItems. Their combined
            // items are then kept in one collection that later reads return.
            _legendItems = new Lazy<IItemCollection<IMapLegendItem>>(() => CollectLegendItems(map).ToItemCollection());
        }

        /// <summary>
        /// This cast expects the base class's report-model sub item to be a MapLegend and throws
        /// otherwise.
        /// </summary>
        private MapLegend RdlLegend => (MapLegend)RdlSubItem;

        /// <inheritdoc />
        public string Name => RdlLegend.Name;

        /// <inheritdoc />
        public string Caption => _caption.Value;

        /// <inheritdoc />
        public IStyle TitleStyle => _titleStyle.Value;

        /// <inheritdoc />
        public MapLegendTitleSeparator TitleSeparator => _titleSeparator.Value;

        /// <inheritdoc />
        public string TitleSeparatorColor => _titleSeparatorColor.Value;

        /// <inheritdoc />
        public MapLegendLayout LegendLayout => _legendLayout.Value;

        /// <inheritdoc />
        public IEnumerable<IMapLegendItem> LegendItems => _legendItems.Value;

        /// <inheritdoc />
        public bool InterlacedRows => _interlacedRows.Value;

        /// <inheritdoc />
        public string InterlacedRowsColor => _interlacedRowsColor.Value;

        /// <inheritdoc />
        public int TextWrapThreshold => _textWrapThreshold.Value;

        /// <inheritdoc />
        public bool AutoFitText => _autoFitText.Value;

        /// <inheritdoc />
        public Length MinFontSize => _minFontSize.Value;

        /// <inheritdoc />
        public bool EquallySpacedItems => _equallySpacedItems.Value;

        private IEnumerable<IMapLegendItem> CollectLegendItems(IMap map)
        {
            // Layers that are not IMapVectorLayer contribute nothing. Items follow layer order,
            // then each layer's own order.
            return map.Layers.OfType<IMapVectorLayer>().SelectMany(ProcessLayerLegend);
        }

        private IEnumerable<IMapLegendItem> ProcessLayerLegend(IMapVectorLayer layer)
        {
            return layer.ProcessLegend(this);
        }
    }
}
