namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    /// <summary>
    /// Represents a legend symbol view draws a line symbol for legend.
    /// </summary>
    public class _LineLegendSymbolView : _LegendSymbolView
    {
        private readonly bool isSymbolShown;

        /// <summary>
        /// Creates an instance of <see cref="_LineLegendSymbolView"/>.
        /// </summary>
        /// <param name="showSymbol">Determine whether show symbol</param>
        /// <param name="colorBuilder">The builder of legend symbol color.</param>
        /// <param name="styleBuilder">The builder of legend symbol style.</param>
        public _LineLegendSymbolView(
            bool showSymbol = false,
            ILegendSymbolColorBuilder colorBuilder = null,
            ILegendSymbolStyleBuilder styleBuilder = null)
            : base(colorBuilder, styleBuilder)
        {
            this.isSymbolShown = showSymbol;
        }

        /// <summary>
        /// Gets whether the symbol is displayed.
        /// </summary>
        /// <returns>Whether the symbol is displayed.</returns>
        public override bool _showSymbol()
        {
            return this.isSymbolShown;
        }

        /// <summary>
        /// Applies other style.
        /// </summary>
        protected override void _applyOther()
        {
            // Size legends keep their own symbol style and skip the series style merge.
            if (_LegendUtility._isType(this._legendItemView()._data._legend, LegendType.Size))
            {
                return;
            }

            var seriesStyleOption = default(ISeriesStyleOption);
            // No related series style means there is nothing to merge, so the symbol keeps its
            // current data point style.
            if ((seriesStyleOption = _LegendUtility._getRelativedSeriesViewStyle(this)) == null)
            {
                return;
            }

            // The series style is merged into this symbol's data point style, so the legend line
            // follows the series appearance.
            _DataPointStyleOptionExtension._mergeDataPointStyleOption(this._getDataPointStyleOption(), seriesStyleOption);
        }

        /// <summary>
        /// Renders a default symbol of legend.
        /// </summary>
        /// <param name="render">The render of symbol.</param>
        /// <param name="rectangle">The layout of symbol.</param>
        /// <param name="context">Render context.</param>
        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var style = this._styleBuilder._buildLegendSymbolStyle(this, context, false);
            render.beginTransform();
            // The stroke width is set to 1 before the style is applied, so a style without a width
            // still draws a 1 pixel line.
            render.strokeWidth = 1;
            _StyleUtility._applyStyle(render, style);
            var symbolColor = render.stroke;
            // A gradient stroke is drawn as a filled rectangle, because the gradient is applied
            // through the fill across the rectangle's area.
            if (symbolColor is _LinearGradientColor || symbolColor is _RadialGradientColor)
            {
                this.drawGradientLine(render, rectangle.left, rectangle.top + rectangle.height / 2, rectangle.width);
            }
            else
            {
                render.drawLine(
                    rectangle.left,
                    rectangle.top + rectangle.height / 2,
                    rectangle.right,
                    rectangle.top + rectangle.height / 2,
                    null,
                    null);
            }

            // The transform is restored before the marker is drawn, so the marker does not inherit
            // the line's stroke settings.
            render.restoreTransform();

            // The marker is drawn after the line so that it sits on top of it.
            if (this._showSymbol())
            {
                base.render(render, rectangle, context);
            }
        }

        private void drawGradientLine(IRender render, double left, double centerY, double width)
        {
            var strokeWidth = render.strokeWidth;
            // A missing or non-positive width draws nothing, since the rectangle's height would be
            // zero or negative.
            if (strokeWidth != null && strokeWidth > 0)
            {
                render.beginTransform();
                render.fill = render.stroke;
                // A zero stroke width keeps an outline from widening the rectangle past the line's
                // thickness.
                render.strokeWidth = 0;
                // The rectangle is centered on the line's midline; for example, a width of 4 at
                // centerY 10 covers 8 to 12.
                render.drawRect(left, centerY - (double)strokeWidth / 2, width, (double)strokeWidth, null, null);
                render.restoreTransform();
            }
        }
    }
}
