/*
 * Draws the legend symbol for an area series. When `_showSymbol()` is true it defers to the base
 * class's symbol rendering, otherwise it draws a single square styled by the style builder. The
 * flag given at construction is what `_showSymbol()` returns unless a subclass overrides it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    #region ClassDeclaration

    public class _AreaLegendSymbolView : _LegendSymbolView
    {
        #region CommonFields

        private readonly bool _showSymbol_;

        #endregion

        #region ClassConstructorSplitter

        public _AreaLegendSymbolView(bool showSymbol = false, ILegendSymbolColorBuilder colorBuilder = null, ILegendSymbolStyleBuilder styleBuilder = null) : base(colorBuilder, styleBuilder)
        {
            this._showSymbol_ = showSymbol;
        }

        #endregion

        #region ClassMethodDeclareSplitter

        public override bool _showSymbol()
        {
            return this._showSymbol_;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The square's side is the smaller dimension so it fits both ways; a 20 by 12
            // rectangle gives size 12.
            double size = rectangle.width < rectangle.height ? rectangle.width : rectangle.height;

            if (_showSymbol())
            {
                base.render(render, rectangle, context);
                return;
            }

            // Passing false sends the style builder down its non-symbol (text colour) branch.
            var style = _styleBuilder._buildLegendSymbolStyle(this, context, false);

            render.beginTransform();
            render.strokeWidth = 1;
            _StyleUtility._applyStyle(render, style);
            // The square is centred horizontally and aligned to the top. With left 0, right 20 and
            // size 12, x = 10 - 6 = 4.
            render.drawRect(
                (rectangle.right + rectangle.left) / 2 - size / 2,
                rectangle.top,
                size,
                size
            );
            render.restoreTransform();
        }

        #endregion
    }

    #endregion
}
