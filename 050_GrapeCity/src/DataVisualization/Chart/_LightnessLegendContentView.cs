/*
 * Sizes, places and paints the colour bar of a lightness legend. _measure takes the height of the
 * letter "A" under the legend's combined text style, derives a bar thickness and length from it
 * and stores both in fields. _layoutInnerContent then centres a rectangle of those sizes in the
 * given area, and _renderInnerContent fills that rectangle. So _measure must run before layout,
 * and layout before render, or the bar keeps zero size. When the icon colour is a CSS colour, the
 * fill is a gradient over the model's minimum and maximum lightness.
 */
using GrapeCity.DataVisualization.Util;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Defines the content view of a legend view.
    /// </summary>
    public class _LightnessLegendContentView : _LegendContentView
    {
        /// <summary>
        /// Thickness across the bar; this and the length below stay zero until _measure sets them.
        /// </summary>
        double umv;

        double umw;

        public _LightnessLegendContentView(ILegendView legendView)
            : base(legendView)
        {
            this.umv = 0;
            this.umw = 0;
            this.f = new Rect(0, 0, 0, 0);
        }

        public _LightnessLegendView _lightnessLegendView()
        {
            return this._legendView() as _LightnessLegendView;
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // The style is applied inside a transform that is restored right after, so measuring
            // leaves the render's state as it was.
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this.e());
            // Example: a text height of 10 gives thickness 12 and length 50, so a vertical bar is
            // 12 wide by 50 tall and a horizontal one is 50 by 12.
            double sh = render.measureSingleLineString("A").height;
            render.restoreTransform();
            var orientation = _orientation();
            this.umv = sh * 1.2;
            this.umw = sh * 5;

            if (orientation == Orientation.Vertical)
                return new _RectangleViewMetricsResult(new Size(this.umv, this.umw));
            else
                return new _RectangleViewMetricsResult(new Size(this.umw, this.umv));
        }

        private IStyle e()
        {
            // Text style options are applied in turn, broadest first: global config, plot area,
            // global legend, plot area legend, and this legend's own option last.
            var style = _StyleUtility._buildStyle();
            _OptionUtility._applyTextStyleOption(style,
                this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style,
                this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
            _OptionUtility._applyTextStyleOption(style,
                this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(style,
                this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._legendView()._option.textStyle);
            return style;
        }

        /// <summary>
        /// The bar's rectangle, written by layout and read by render.
        /// </summary>
        IRectangle f;

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Example: vertical, centre (100, 100), thickness 12 and length 50 give a rectangle
            // with left 94 and top 75.
            var center = rectangle.center;
            if (this._orientation() == Orientation.Vertical)
                this.f = new Rect(center.x - this.umv / 2,
                    center.y - this.umw / 2,
                    this.umv,
                    this.umw);
            else
                this.f = new Rect(center.x - this.umw / 2,
                    center.y - this.umv / 2,
                    this.umw,
                    this.umv);
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            render.beginTransform();
            var style = _StyleUtility._buildStyle();
            var color = this.d();
            style.stroke = color;
            // The stroke keeps the plain colour, while the fill may become a gradient built from
            // it.
            style.fill = this.d(color);
            _StyleUtility._applyStyle(render, style);
            render.drawRect(this.f.left, this.f.top, this.f.width, this.f.height, null, null);
            render.restoreTransform();
        }

        private IColor d()
        {
            // Uses the icon colour resolved by the legend view, or the default style colour when
            // none is configured.
            if (_lightnessLegendView()._iconColor() != null)
            {
                var iconColor = _lightnessLegendView()._iconColor();
                if (iconColor != null)
                {
                    return iconColor;
                }
            }

            return _CssColor._defaultStyleColor();
        }

        private IColor d(IColor a)
        {
            var _LightnessLegendData = this._lightnessLegendView()._data() as _LightnessLegendDataModel;
            // Only a CSS colour becomes a gradient over the lightness range, running along the
            // bar's orientation; any other colour is returned unchanged.
            if (a is ICssColor)
            {
                return _ColorUtility._buildLinearGradientColorByLightnessRange(
                    a as ICssColor, _LightnessLegendData._minLightness, _LightnessLegendData._maxLightness,
                    this._orientation());
            }

            return a;
        }
    }
}
