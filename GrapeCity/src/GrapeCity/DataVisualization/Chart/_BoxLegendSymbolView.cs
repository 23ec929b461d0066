/*
 * Draws a legend symbol as a square outline whose side is the shorter of the rectangle's width and
 * height, centered horizontally and aligned to the rectangle's top edge.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BoxLegendSymbolView : _LegendSymbolView
    {
        public _BoxLegendSymbolView(ILegendSymbolColorBuilder colorBuilder = null, ILegendSymbolStyleBuilder styleBuilder = null) : base(colorBuilder, styleBuilder)
        {
            return;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            double size = rectangle.width < rectangle.height ? (rectangle.width) : (rectangle.height);
            render.beginTransform();
            render.strokeWidth = 1d;
            _StyleUtility._applyStyle(render, this._styleBuilder._buildLegendSymbolStyle(this, context, false));
            // With left 0, width 20 and height 10, size is 10, so the square starts at x 10 - 5 =
            // 5 and spans 5 to 15.
            render.drawRect((rectangle.right + rectangle.left) / 2 - size / 2, rectangle.top, size, size, null, null);
            render.restoreTransform();
            return;
        }
    }
}
