/*
 * Draws a solid trapezoid icon for a legend, sized from the legend's text height. _measure derives
 * and stores the icon's side length and height from the merged text style. _layoutInnerContent
 * then uses those stored values to build a trapezoid centred in the given rectangle, turned for
 * horizontal legends. _renderInnerContent fills and strokes that polygon in the icon colour.
 * Layout therefore depends on a prior measure, and rendering depends on a prior layout.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TrapezoidLegendContentView : _LegendContentView
    {
        private _TrapezoidShape _trapezoid;
        private double _sideLength = 0.0;
        private double _height = 0.0;

        public _TrapezoidLegendContentView(ILegendView trapezoidLegendView) : base(trapezoidLegendView)
        {
        }

        /// <summary>
        /// Returns null if the owning view is not a _TrapezoidLegendView, so _getIconCssColor works
        /// only when that class created this content view.
        /// </summary>
        public _TrapezoidLegendView _trapezoidLegendView()
        {
            return _legendView() as _TrapezoidLegendView;
        }

        #region IStyle

        /// <summary>
        /// Text style options are applied in order: config-wide, plot area, config legend,
        /// plot-area legend, and finally this legend's own option.
        /// </summary>
        private IStyle _getContentStyle()
        {
            IStyle style = _StyleUtility._buildStyle(null, null, null);
            //preset/theme
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);

            //option
            _OptionUtility._applyTextStyleOption(style, this._legendView()._option.textStyle);

            return style;
        }

        #endregion

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // The transform is saved and restored around applying the style, so the font applied
            // just for this measurement does not leak into later drawing.
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this._getContentStyle());
            // The height of one measured line is the unit that all icon dimensions scale from.
            var lineHeight = render.measureSingleLineString("A").height;
            render.restoreTransform();

            //keep the icon proportional to the label's font height
            var orientation = this._orientation();
            // Example: a line height of 10 gives a side length of 18 and a height of 50.
            var length = lineHeight * 0.6 * 3;
            var height = lineHeight * 5.0;
            this._sideLength = length;
            this._height = height;
            // A vertical legend reports side length by height (18 × 50), and a horizontal one
            // swaps them (50 × 18).
            if (orientation == Orientation.Vertical)
            {
                return new _RectangleViewMetricsResult(new Size(this._sideLength, this._height));
            }
            else
            {
                return new _RectangleViewMetricsResult(new Size(this._height, this._sideLength));
            }
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // With side 18 and height 50, the 90° trapezoid has its left edge upright and a narrow
            // edge of 6. _inverse swaps the x values between the two edges, so the 18-wide edge
            // ends up at centre.y − 25.
            this._trapezoid = _TrapezoidShape._from(rectangle.center, this._sideLength, this._sideLength / 3, this._height, 90)._inverse();
            if (this._orientation() == Orientation.Horizontal)
            {
                // Turns the upright shape to match the swapped width and height reported by
                // _measure.
                this._trapezoid._rotate(-90);
            }
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Skips drawing until layout has built the shape.
            if (this._trapezoid != null)
            {
                render.beginTransform();
                var style = _StyleUtility._buildStyle();
                var color = this._getIconCssColor();
                style.stroke = color;
                style.fill = color;
                _StyleUtility._applyStyle(render, style);
                // Corners are passed in _points order, so the x and y lists stay paired index by
                // index.
                render.drawPolygon(this._trapezoid._points().map(a => a.x), this._trapezoid._points().map(a => a.y), null, null);
                render.restoreTransform();
            }
        }

        private IColor _getIconCssColor()
        {
            // Uses the colour resolved from the options, and falls back to the default style
            // colour when none is set.
            if (this._trapezoidLegendView()._iconColor() != null)
            {
                return this._trapezoidLegendView()._iconColor();
            }
            else
            {
                return _CssColor._defaultStyleColor();
            }
        }
    }
}
