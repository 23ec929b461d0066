/*
 * Three legend pieces for charts. A sort policy for range legend models reverses the item order
 * when the legend's sort order is Descending or Reversed. A line symbol view draws a horizontal
 * line through the middle of its rectangle, optionally followed by the base symbol. A default
 * color builder picks the legend icon color, then the item color, then a CSS default.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RangeLegendItemSortingPolicy : ILegendItemSortingPolicy, IQueryInterface, ILegendItemSortingPolicyBuilder
    {
        public static readonly _RangeLegendItemSortingPolicy _defaultLegendItemSortingPolicy;
        protected _RangeLegendItemSortingPolicy() { }
        /// <summary>
        /// Non-legend options map to SortOrder.None, but a legend option may carry a null
        /// sortOrder, which sort treats as leave unchanged.
        /// </summary>
        private SortOrder? getSortOrder(IOption option) { return (option is _LegendOption) ? (option as _LegendOption).sortOrder : SortOrder.None; }
        /// <summary>
        /// Only the two range legend models get this shared policy; for any other model it returns
        /// null.
        /// </summary>
        public ILegendItemSortingPolicy build(ILegendDataModel model, IOption option)
        {
            if (model is _RangeDataPointItemizedLegendDataModel) { return this; }
            if (model is _MergedRangeLegendDataModel) { return this; }
            return null;
        }
        public List<T> sort<T>(IPlotAreaView plotAreaView, List<T> items, IOption option) where T : IItemizedLegendItemDataModel
        {
            var sortOrder = this.getSortOrder(option);
            if (sortOrder == null) return items;
            // Descending and Reversed both just reverse the list; the list passed in is the one
            // returned, with no key comparison.
            switch (sortOrder.GetValueOrDefault())
            {
                case SortOrder.Descending: items.reverse(); break;
                case SortOrder.Reversed: items.reverse(); break;
                default: break;
            }
            return items;
        }
        public IQueryInterface queryInterface(string name) { if (name == "ILegendItemSortingPolicy") { return this; } return null; }
        static _RangeLegendItemSortingPolicy()
        {
            _defaultLegendItemSortingPolicy = new _RangeLegendItemSortingPolicy();
        }
    }
    public class _LineLegendSymbolView : _LegendSymbolView
    {
        private readonly bool _showSymbolField;
        public _LineLegendSymbolView(bool showSymbol = false, ILegendSymbolColorBuilder colorBuilder = null, ILegendSymbolStyleBuilder styleBuilder = null) : base(colorBuilder, styleBuilder) { _showSymbolField = showSymbol; }
        public override bool _showSymbol() { return _showSymbolField; }
        protected override void _applyOther()
        {
            // Size legends keep their own symbol style, so series style is not merged for them.
            if (_LegendUtility._isType(_legendItemView()._data._legend, LegendType.Size)) return;
            ISeriesStyleOption seriesStyle = _LegendUtility._getRelativedSeriesViewStyle(this);
            if (seriesStyle == null) return;
            // The related series style is merged into this symbol's data point style option.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(_getDataPointStyleOption(), seriesStyle);
        }
        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var style = _styleBuilder._buildLegendSymbolStyle(this, context, false);
            render.beginTransform();
            // Sets a 1-pixel default before the built style is applied, so a style width can still
            // override it.
            render.strokeWidth = 1d;
            _StyleUtility._applyStyle(render, style);
            var stroke = render.stroke;
            // Gradient strokes are drawn as a filled rectangle rather than a line; for top 10 and
            // height 20, the line runs at y = 20.
            if ((stroke is _LinearGradientColor) || (stroke is _RadialGradientColor)) { this.drawGradientLine(render, rectangle.left, rectangle.top + rectangle.height / 2, rectangle.width); }
            else { render.drawLine(rectangle.left, rectangle.top + rectangle.height / 2, rectangle.right, rectangle.top + rectangle.height / 2); }
            // The transform is restored before the base symbol is drawn, so the symbol starts from
            // the saved render state.
            render.restoreTransform();
            if (!_showSymbol()) return;
            base.render(render, rectangle, context);
        }
        private void drawGradientLine(IRender render, double x, double y, double width)
        {
            var strokeWidth = render.strokeWidth;
            // A missing, zero or negative stroke width draws nothing.
            if (strokeWidth == null || !(strokeWidth.GetValueOrDefault() > 0)) return;
            render.beginTransform();
            render.fill = render.stroke;
            render.strokeWidth = 0;
            // Centers a bar of stroke height on y: width 2 at y = 20 spans 19 to 21.
            render.drawRect(x, y - strokeWidth.Value / 2, width, strokeWidth.Value);
            render.restoreTransform();
        }
    }
    public class _DefaultLegendSymbolColorBuilder : ILegendSymbolColorBuilder
    {
        private static ILegendSymbolColorBuilder _defaultBuilder;
        /// <summary>
        /// Synchronized locks the type, so concurrent first calls create only one shared builder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ILegendSymbolColorBuilder _defaultLegendSymbolColorBuilder() { if (_defaultBuilder == null) { _defaultBuilder = new _DefaultLegendSymbolColorBuilder(); } return _defaultBuilder; }
        public IColor _buildLegendSymbolColor(ILegendSymbolView legendSymbolView)
        {
            var itemView = legendSymbolView._legendItemView();
            var color = itemView._data._color();
            // A legend-wide icon color overrides the item's own color.
            if (itemView._legendView()._iconColor() != null) { color = itemView._legendView()._iconColor(); }
            if (color != null) { return color; }
            return _CssColor._defaultStyleColor();
        }
    }
}
