/*
 * Draws an area series' legend symbol, either as the base class's symbol or as a square filled and
 * stroked with the built style. The square is sized to the cell's smaller side and centred
 * horizontally.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaLegendSymbolView : _LegendSymbolView
    {
        private readonly bool _showSymbol_i;
        public _AreaLegendSymbolView(bool showSymbol = false, ILegendSymbolColorBuilder colorBuilder = null, ILegendSymbolStyleBuilder styleBuilder = null) : base(colorBuilder, styleBuilder)
        {
            this._showSymbol_i = showSymbol;
        }

        public override bool _showSymbol()
        {
            return this._showSymbol_i;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The square's side is the smaller of width and height so it fits the cell. For
            // example, a 30×12 cell at left 0 gives a 12-unit square at x = 15 − 6 = 9, aligned to
            // the top.
            double symbolSize;
            if (rectangle.width < rectangle.height)
                symbolSize = rectangle.width;
            else
                symbolSize = rectangle.height;

            if (this._showSymbol()) {
                base.render(render, rectangle, context);
            }
            else {
                var style = this._styleBuilder._buildLegendSymbolStyle(this, context, false);
                render.beginTransform();
                render.strokeWidth = 1;
                _StyleUtility._applyStyle(render, style);
                render.drawRect(((rectangle.right + rectangle.left) / 2.0) - (symbolSize / 2.0), rectangle.top, symbolSize, symbolSize, null, null);
                render.restoreTransform();
            }
        }
    }
}
