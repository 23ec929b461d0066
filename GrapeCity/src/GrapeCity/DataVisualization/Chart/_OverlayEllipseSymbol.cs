/*
 * Legend swatch for ellipse annotations. The constructor turns the stroke width, dash pattern,
 * stroke and fill into its own style, which the overlay style builder copies through
 * _annotationStyle. Render draws a circle centred in the legend rectangle, shrinking the stroke
 * width to fit the swatch first.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class _OverlayEllipseSymbol:_LegendSymbolView, IOverlayLegendSymbolView {

        private double _strokeWidth;
        private readonly string _stroke;
        private readonly IColor _fill;
        private readonly IColor _stroke2;
        private IStyle __annotationStyle;

        public IStyle _annotationStyle {
            get {
                return this.__annotationStyle;
            }
            private set { this.__annotationStyle = value; }
        }

        public _OverlayEllipseSymbol(double? strokeWidth, string strokeDasharray, IColor stroke, IColor fill)
            : base(null, _OverlayLegendSymbolStyleBuilder._overlayLegendSymbolStyleBuilder()) {
            // A width of 1 is used when none is given.
            _strokeWidth = 1;
            if (strokeWidth != null) {
                _strokeWidth = (double)strokeWidth;
            }
            this._stroke = strokeDasharray;
            this._stroke2 = stroke;
            this._fill = fill;
            this._annotationStyle = this._createAnnotationStyle();
        }

        private IStyle _createAnnotationStyle() {
            // Starts from an empty style, and only non-null inputs are copied onto it, so null
            // ones stay unset.
            var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            if (this._fill != null) {
                style.fill = this._fill;
            }
            if (this._stroke2 != null) {
                style.stroke = this._stroke2;
            }
            if (this._stroke != null) {
                style.strokeDasharray = this._stroke;
            }
            style.strokeWidth = this._strokeWidth;
            return style;
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context) {
            render.beginTransform();
            var radius = GrapeCity.DataVisualization.TypeScript.Math.Min(rectangle.width / 2, rectangle.height / 2);
            // For example, a 10 by 16 swatch gives radius 5, which caps a stroke width of 3 at 2.
            // The capped value is kept in the field, so later renders never grow it back.
            this._strokeWidth = GrapeCity.DataVisualization.TypeScript.Math.Min(radius * 0.4, this._strokeWidth);
            this._annotationStyle.strokeWidth = this._strokeWidth;
            // Pulls the radius in by 5 percent, so a radius of 5 becomes 4.75.
            radius = radius - (radius * 0.05);
            // Must come after the width update, since the style builder copies _annotationStyle.
            var style = this._styleBuilder._buildLegendSymbolStyle(this, context, false);
            _StyleUtility._applyStyle(render, style);
            render.drawEllipse(rectangle.center.x, rectangle.center.y, radius, radius, null, null);
            render.restoreTransform();
        }
    }
}
