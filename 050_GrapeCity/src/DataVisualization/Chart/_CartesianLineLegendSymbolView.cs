/*
 * Line legend symbol: draws a horizontal line through the vertical middle of the rectangle and,
 * when symbols are shown, the inherited scatter marker on top. _applyOther merges the related
 * series style and records that series' symbols flag, which then takes precedence over the
 * constructor's showSymbol value in _showSymbol.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLineLegendSymbolView : _CartesianScatterLegendSymbolView
    {
        private readonly bool showSymbols;
        private bool? symbolsFromStyle;

        public _CartesianLineLegendSymbolView(bool showSymbol) : base(_CartesianLineLegendSymbolStyleBuilder._cartesianLineLegendSymbolStyleBuilder())
        {
            this.showSymbols = showSymbol;
        }

        /// <summary>
        /// The flag from the series style wins once _applyOther has set it; otherwise the
        /// constructor value is used.
        /// </summary>
        public override bool _showSymbol()
        {
            if (this.symbolsFromStyle == null)
            {
                return this.showSymbols;
            }
            return this.symbolsFromStyle.Value;
        }

        protected override void _applyOther()
        {
            // Reset first so that a size legend or a missing series style falls back to the
            // constructor value instead of a flag left from an earlier call.
            this.symbolsFromStyle = null;
            if (_LegendUtility._isType(this._legendItemView()._data._legend, Options.LegendType.Size))
            {
                return;
            }
            Options.ISeriesStyleOption options = _LegendUtility._getRelativedSeriesViewStyle(this);
            if (options == null)
            {
                return;
            }
            this._getDataPointStyleOption()._mergeDataPointStyleOption(options);
            this.symbolsFromStyle = options.symbols;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            // Relies on the style builder passed by the constructor being an
            // ICartesianLineLegendSymbolStyleBuilder.
            var style = ((ICartesianLineLegendSymbolStyleBuilder)this._styleBuilder)._buildLegendSymbolLineStyle(this, context);
            render.strokeWidth = 1;
            _StyleUtility._applyStyle(render, style);
            var color1 = render.stroke;
            // A gradient stroke is drawn as a filled band of the stroke's width rather than a
            // stroked line.
            if (color1 is _LinearGradientColor || color1 is _RadialGradientColor)
            {
                this.drawGradientLine(render, rectangle.left, rectangle.top + rectangle.height / 2, rectangle.width);
            }
            else
            {
                render.drawLine(rectangle.left, rectangle.top + rectangle.height / 2, rectangle.right, rectangle.top + rectangle.height / 2);
            }
            // The line's transform is restored before the base class draws the marker, so the
            // marker starts from the outer render state.
            render.restoreTransform();
            if (this._showSymbol())
            {
                base.render(render, rectangle, context);
            }
        }

        private void drawGradientLine(IRender render, double x, double y, double width)
        {
            double? strokeWidth = render.strokeWidth;
            // Nothing is drawn when the width is unset or not positive; with width 2 at y 10 the
            // band spans y 9 to 11.
            if (strokeWidth == null || !(strokeWidth.Value > 0))
            {
                return;
            }
            render.beginTransform();
            render.fill = render.stroke;
            render.strokeWidth = 0;
            render.drawRect(x, y - strokeWidth.Value / 2, width, strokeWidth.Value);
            render.restoreTransform();
        }
    }
}
