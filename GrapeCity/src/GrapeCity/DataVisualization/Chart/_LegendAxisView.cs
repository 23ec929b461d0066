/*
 * Measures and draws the gradient colour bar of a linear legend, with its value ticks and their
 * formatted labels. _measure must run before _position and _drawView: it builds one tick per value
 * from the owner view's _getTicks, formats and measures each label, and builds a
 * _GradientTickLayouter whose size becomes the view's metrics. The layouter and ticks are kept in
 * fields. _position moves the layouter and lays out the ticks, and _drawView draws the bar, then
 * all tick marks, then all labels. The text style is built once from the chart options and cached.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendAxisView : _BaseView<ILinearLegendContentView>
    {
        public _LegendAxisView(ILinearLegendContentView ownerView, ILinearGradientColor linearColor, GrapeCity.DataVisualization.Options.ILegendGradientOption option, string format = null) : base(ownerView)
        {
            // Rect.ReadOnlyRect stands as the rectangle until _updateRectangle sets one.
            rectangle = Rect.ReadOnlyRect;
            this.linearColor = linearColor;
            this.valueFormat = format;
        }

        private IRectangle rectangle;

        public IRectangle _rectangle()
        {
            return rectangle;
        }

        protected void _updateRectangle(IRectangle value)
        {
            rectangle = value;
        }

        private readonly ILinearGradientColor linearColor;

        protected ILinearLegendContentView _gradientLegendContentView()
        {
            return _ownerView;
        }

        private _GradientTickLayouter tickLayouter;

        private System.Collections.Generic.List<_GradientLegendTick> ticks;

        private double MeasureTextHeight(IRender render)
        {
            // Callers apply the text style first, so the height of "A" follows the legend's font;
            // the layouter uses it as the text size.
            return render.measureSingleLineString("A").height;
        }

        private readonly string valueFormat;

        private IStyle textStyle;

        private IStyle GetTextStyle()
        {
            // Built once on first use, so option changes made after that call are not picked up.
            if ((this.textStyle == null))
            {
                IStyle a = _StyleUtility._buildStyle();
                // Text style options are applied from the chart-wide config, through the plot-area
                // and legend settings, to this legend view's own option.
                _OptionUtility._applyTextStyleOption(a, this._gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
                _OptionUtility._applyTextStyleOption(a, this._gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
                _OptionUtility._applyTextStyleOption(a, this._gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(a, this._gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(a, this._gradientLegendContentView()._legendView()._option.textStyle);
                this.textStyle = a;
            }

            return this.textStyle;
        }

        private void ApplyFillStyle(IRender render)
        {
            _StyleUtility._applyStyle(render, _ViewUtility._defaultLineStyle());
            // The default line style is applied first, then the fill is set to the gradient, so
            // the bar rectangle is filled with the gradient.
            render.fill = this.linearColor;
        }

        private void ApplyTextStyle(IRender render)
        {
            IStyle style = this.GetTextStyle();
            if ((style != null))
            {
                _StyleUtility._applyAllStyle(render, style);
            }
        }

        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize = null)
        {
            // Paired with restoreTransform at the end, so the fill and text styles set here are
            // scoped to measuring.
            render.beginTransform();
            this.ApplyFillStyle(render);
            this.ApplyTextStyle(render);
            var isHorizontal = this._gradientLegendContentView()._orientation() == Orientation.Horizontal;
            // Each tick value is cast to DataValueType for formatting; a label can be null when no
            // formatter or format is found.
            System.Collections.Generic.List<_GradientLegendTick> ticks = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map(this._gradientLegendContentView()._getTicks(), (a) => new _GradientLegendTick(a, this.FormatValue((GrapeCity.DataVisualization.Options.DataValueType)a), isHorizontal));
            foreach (var tick in ticks)
            {
                tick._measure(render);
            }

            double textSize = this.MeasureTextHeight(render);
            var ticker = new _GradientTickLayouter(ticks, textSize, isHorizontal);
            ticker.Layout(render);
            // These fields stay null until _measure runs, and _position and _drawView read them.
            this.tickLayouter = ticker;
            this.ticks = ticks;
            render.restoreTransform();
            return new _RectangleViewMetricsResult(ticker.Size.clone());
        }

        private string FormatValue(GrapeCity.DataVisualization.Options.DataValueType value)
        {
            string format = default(string);
            // The formatter comes from the plot area's plugin collection, with no options passed.
            IStringFormatting formatter = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null, _gradientLegendContentView()._legendView()._getPlotAreaView()._getDefinition()._pluginCollection);
            if ((formatter == null))
            {
                return null;
            }

            // A format given to the constructor wins over the formatter's default number format.
            if ((this.valueFormat != null))
            {
                format = this.valueFormat;
            }
            else
            {
                format = formatter.defaultFormat(GrapeCity.DataVisualization.Options.DataType.Number, false);
            }

            if ((format == null))
            {
                return null;
            }

            return formatter.format(format, value);
        }

        public void _position(double left, double top)
        {
            // Needs a prior _measure; the layouter is moved to (left, top) before the ticks are
            // laid out at that origin.
            tickLayouter._translateTo(left, top);
            tickLayouter._layoutTicks();
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }

        protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            this.ApplyFillStyle(render);
            this.ApplyTextStyle(render);
            // The bar is drawn before all tick marks, and the tick marks before all labels, so
            // labels are drawn over marks.
            this.DrawBar(render, context);
            foreach (var tick in this.ticks)
            {
                tick._renderTick(render);
            }

            foreach (var tick in this.ticks)
            {
                tick._renderLabel(render);
            }

            render.restoreTransform();
        }

        private void DrawBar(IRender render, IRenderContext context)
        {
            render.beginTransform();
            var barRect = tickLayouter._getBarRect();
            render.drawRect(barRect.left, barRect.top, barRect.width, barRect.height);
            // Besides the outline, a vertical bar gets an extra line along its right edge and a
            // horizontal bar along its top edge; for a bar at left 0, top 0, width 10, height 100,
            // the vertical case draws from (10, 0) to (10, 100).
            if (this._gradientLegendContentView()._orientation() != Orientation.Horizontal)
            {
                render.drawLine(barRect.right, barRect.top, barRect.right, barRect.bottom);
            }
            else
            {
                render.drawLine(barRect.left, barRect.top, barRect.right, barRect.top);
            }

            render.restoreTransform();
        }
    }
}
