/*
 * Measures, positions and draws the axis part of a linear gradient legend: a bar filled with the
 * gradient, plus ticks and labels. `_measure` turns the owner's tick values into formatted,
 * measured ticks and stores them with a layouter sized from the text height. `_position` moves
 * that layouter and lays out the ticks. `_drawView` then draws the bar, tick marks and labels.
 * `_measure` must run before `_position` or drawing, because both fields it fills start out unset.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendAxisView : _BaseView<ILinearLegendContentView>
    {
        private IRectangle _rectAngle;
        private readonly ILinearGradientColor _linearColor;
        private _GradientTickLayouter _tickLayoutor;
        private System.Collections.Generic.List<_GradientLegendTick> _ticks;
        private readonly string _format;
        private IStyle _labelStyle;
        public _LegendAxisView(ILinearLegendContentView ownerView, ILinearGradientColor linearColor, ILegendGradientOption option, string format = null)
            : base(ownerView)
        {
            // Starts as the shared read-only rectangle until `_updateRectangle` replaces it.
            this._rectAngle = Rect.ReadOnlyRect;
            this._linearColor = linearColor;
            _format = format;
        }
        public IRectangle _rectangle()
        {
            return this._rectAngle;
        }
        protected void _updateRectangle(IRectangle value)
        {
            this._rectAngle = value;
        }
        protected ILinearLegendContentView _gradientLegendContentView()
        {
            return _ownerView;
        }
        private double _textSize(IRender a)
        {
            // Uses the height of one measured capital letter as the line height for labels,
            // whatever the tick texts are.
            var rectangle = a.measureSingleLineString("A");
            return rectangle.height;
        }
        private IStyle _buildLabelStyle()
        {
            // Built once and cached, so later changes to the text style options are not picked up
            // by this view.
            if (_labelStyle == null)
            {
                var style = _StyleUtility._buildStyle();
                // Text styles are applied in turn: chart config, plot area, config legend, plot
                // area legend, then this legend's own option.
                _OptionUtility._applyTextStyleOption(style, _gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, _gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
                _OptionUtility._applyTextStyleOption(style, _gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(style, _gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(style, _gradientLegendContentView()._legendView()._option.textStyle);
                _labelStyle = style;
            }
            return _labelStyle;
        }
        private void _configRenderLine(IRender a)
        {
            _StyleUtility._applyStyle(a, _ViewUtility._defaultLineStyle());
            // The fill is the gradient itself, so the bar rectangle drawn later shows the colour
            // ramp.
            a.fill = this._linearColor;
        }
        private void _configRenderLabel(IRender a)
        {
            var style = _buildLabelStyle();
            if (style != null)
            {
                _StyleUtility._applyAllStyle(a, style);
            }
        }
        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize = null)
        {
            // The begin/restore pair brackets the line and label styles set here, since label
            // sizes depend on the label font.
            render.beginTransform();
            this._configRenderLine(render);
            this._configRenderLabel(render);

            var isHorizontal = (_gradientLegendContentView()._orientation() == Orientation.Horizontal);
            // Each tick value is cast to a data value and formatted. The text may be null when no
            // formatter or format is found.
            var ticks = _gradientLegendContentView()._getTicks().map(i => new _GradientLegendTick(i, this._valueToString((DataValueType)i), isHorizontal));

            foreach (var i in ticks)
            {
                i._measure(render);
            }

            var maxHeight = this._textSize(render);
            // The layouter gets all ticks and the single-line text height, and its size after
            // `_init` becomes the measured size of this view.
            var tickLayoutor = new _GradientTickLayouter(ticks, maxHeight, isHorizontal);
            tickLayoutor._init(render);
            this._tickLayoutor = tickLayoutor;
            this._ticks = ticks;
            render.restoreTransform();
            return new _RectangleViewMetricsResult(tickLayoutor.size.clone());
        }
        private string _valueToString(DataValueType a)
        {
            var format = _format;
            var stringFormating = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._pluginCollection);
            // Without a string formatter from the plugins, labels have no text.
            if (stringFormating == null)
            {
                return null;
            }
            if (format == null)
            {
                // With no format passed to the constructor, the formatter's default number format
                // is used.
                format = stringFormating.defaultFormat(DataType.Number, false);
            }
            if (format != null)
            {
                return stringFormating.format(format, a, null);
            }
            return null;
        }
        public void _position(double left, double top)
        {
            // Moves first, then lays out, so the tick positions are computed from the translated
            // origin.
            _tickLayoutor._translateTo(left, top);
            _tickLayoutor._layoutTicks();
        }
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutContent(render, rectangle, context);
        }
        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
        }
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();

            this._configRenderLine(render);
            this._configRenderLabel(render);
            this._drawBar(render, context);
            // All tick marks are drawn before any label, so labels sit on top of the marks.
            foreach (var i in this._ticks)
            {
                i._renderTick(render);
            }
            foreach (var i in this._ticks)
            {
                i._renderLabel(render);
            }
            render.restoreTransform();
        }
        private void _drawBar(IRender a, IRenderContext b)
        {
            a.beginTransform();
            var rectangle = _tickLayoutor._getBarRect();
            a.drawRect(rectangle.left, rectangle.top, rectangle.width, rectangle.height, null, null);
            // Besides the filled rectangle, one edge is stroked. For a horizontal legend with a
            // bar at left 10, top 5, right 110, the line runs from (10,5) to (110,5). For a
            // vertical legend, the right edge is stroked from top to bottom.
            if (_gradientLegendContentView()._orientation() == Orientation.Horizontal)
            {
                a.drawLine(rectangle.left, rectangle.top, rectangle.right, rectangle.top, null, null);
            }
            else
            {
                a.drawLine(rectangle.right, rectangle.top, rectangle.right, rectangle.bottom, null, null);
            }
            a.restoreTransform();
        }
    }
}
