/*
 * Draws an ellipse annotation's legend symbol as a circle centred in the given rectangle. The
 * constructor gathers stroke width, dash pattern, stroke and fill into an annotation style. The
 * shared overlay style builder later copies that style into the one applied before drawing.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayEllipseSymbol: _LegendSymbolView, IOverlayLegendSymbolView, ILegendSymbolView
    {
        double itemStrokeWidth;
        private readonly string itemStrokeDasharray;
        private readonly IColor itemStroke;
        private readonly IColor itemFill;

        private IStyle _itemAnnotationStyle;
        public IStyle _annotationStyle { get => _itemAnnotationStyle; private set => _itemAnnotationStyle = value; }

        public _OverlayEllipseSymbol(double? strokeWidth, string strokeDasharray, IColor stroke, IColor fill) : base(
            null, _OverlayLegendSymbolStyleBuilder._overlayLegendSymbolStyleBuilder())
        {
            // A missing stroke width defaults to 1.
            itemStrokeWidth = 1;
            if (strokeWidth != null)
            {
                itemStrokeWidth = (double) strokeWidth;
            }

            itemStrokeDasharray = strokeDasharray;
            itemStroke = stroke;
            itemFill = fill;
            _annotationStyle = _getAnnotationStyle();
        }

        IStyle _getAnnotationStyle()
        {
            var style = _StyleUtility._buildStyle();
            // Only the values that were supplied are set; absent ones keep whatever the new style
            // from _buildStyle holds.
            if (itemFill != null)
            {
                style.fill = itemFill;
            }

            if (itemStroke != null)
            {
                style.stroke = itemStroke;
            }

            if (itemStrokeDasharray != null)
            {
                style.strokeDasharray = itemStrokeDasharray;
            }

            style.strokeWidth = itemStrokeWidth;
            return style;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            var r = Math.min(rectangle.width / 2, rectangle.height / 2);
            // The stroke is capped at 40% of the radius, and the field itself is overwritten, so
            // the cap carries into later renders. For example, a 20×10 area gives r = 5, so a
            // width of 3 becomes min(2, 3) = 2.
            itemStrokeWidth = Math.min(r * 0.4, itemStrokeWidth);
            // The style must be updated before _buildLegendSymbolStyle runs, because the builder
            // reads _annotationStyle to produce the drawing style.
            _annotationStyle.strokeWidth = itemStrokeWidth;
            // The radius shrinks by 5% so the circle sits just inside the area; with r = 5 it
            // becomes 4.75.
            r -= r * 0.05;
            var style = _styleBuilder._buildLegendSymbolStyle(this, context,false);
            _StyleUtility._applyStyle(render, style);
            render.drawEllipse(rectangle.center.x, rectangle.center.y, r, r, null, null);
            render.restoreTransform();
        }
    }
}
