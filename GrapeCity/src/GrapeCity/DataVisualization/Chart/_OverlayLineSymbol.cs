/*
 * A legend symbol for an overlay, drawn as a horizontal line. The constructor records stroke
 * width, dash pattern and color, and builds _annotationStyle from them once. render asks the
 * inherited style builder for the symbol style, applies it, and draws the line through the
 * vertical middle of the given rectangle.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayLineSymbol : _LegendSymbolView, IOverlayLegendSymbolView
    {
        private readonly double strokeWidth;
        private readonly string strokeDasharray;
        private readonly IColor color;

        private IStyle _valueStyle;
        public IStyle _annotationStyle
        {
            get
            {
                return _valueStyle;
            }

            private set
            {
                _valueStyle = value;
            }
        }

        public _OverlayLineSymbol(
            double? strokeWidth,
            string strokeDasharray,
            IColor color)
            : base(null, _OverlayLegendSymbolStyleBuilder._overlayLegendSymbolStyleBuilder())
        {
            // A missing width falls back to 1.
            this.strokeWidth = strokeWidth != null ? strokeWidth.Value : 1;
            this.strokeDasharray = strokeDasharray;
            this.color = color;
            this._annotationStyle = _createStyle();
        }
        private IStyle _createStyle()
        {
            var result = _StyleUtility._buildStyle();
            if (this.strokeDasharray != null)
            {
                result.strokeDasharray = this.strokeDasharray;
            }

            // One color sets both fill and stroke. A null color leaves both unset in the built
            // style.
            if (this.color != null)
            {
                result.fill = this.color;
                result.stroke = this.color;
            }
            result.strokeWidth = this.strokeWidth;
            return result;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();

            var style = this._styleBuilder._buildLegendSymbolStyle(this, context, false);
            _StyleUtility._applyAllStyle(render, style);
            // The line's y is top plus half the height. For example, top 10 and height 20 draw
            // from left to right at y 20.
            render.drawLine(
                rectangle.left,
                rectangle.top + rectangle.height / 2.0,
                rectangle.right,
                rectangle.top + rectangle.height / 2.0,
                null,
                null);
            render.restoreTransform();
        }
    }
}
