/*
 * Draws a legend symbol as a square whose side is the smaller of the rectangle's width and height,
 * styled by the style builder and drawn inside a saved transform that is restored afterwards.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BoxLegendSymbolView : _LegendSymbolView
    {
        public _BoxLegendSymbolView(ILegendSymbolColorBuilder colorBuilder = null, ILegendSymbolStyleBuilder styleBuilder = null) : base(colorBuilder, styleBuilder)
        {
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            double size;
            if (rectangle.width < rectangle.height)
            {
                size = rectangle.width;
            }
            else
            {
                size = rectangle.height;
            }
            render.beginTransform();
            render.strokeWidth = 1;
            _StyleUtility._applyStyle(render, this._styleBuilder._buildLegendSymbolStyle(this, context, false));
            // The square is centred horizontally and top-aligned; for left 0, right 20, top 0,
            // height 10, size is 10 and x is 10 - 5 = 5.
            render.drawRect((rectangle.right + rectangle.left) / 2 - size / 2, rectangle.top, size, size);
            render.restoreTransform();
        }
    }
}
