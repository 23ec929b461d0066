/*
 * Draws a chart legend's title text inside a bordered rectangle that belongs to the legend view.
 * The text style, overflow mode and alignment are each resolved from several option layers: the
 * global config, the plot area, the legend and the legend title. They are passed into one lazily
 * created text view that does the measuring, layout and drawing. Layout and rendering both record
 * the title rectangle in the context's shared legend-label list. Translation, shape and hit-test
 * queries read rectangles that exist after layout.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendTitleView : _BorderedRectangleView<ILegendView>,
        ILegendTitleView, ILegendTitleModel, IShapeModel
    {
        private const string __className = "gcdv-title";
        /// <summary>
        /// Cached on first use and never reset here, so one instance keeps its first text,
        /// overflow, alignment and style.
        /// </summary>
        private ITextView __textView;
        private IStyle __textStyle;

        public GrapeCity.DataVisualization.Options.ElementType
ElementKind
        {
            get { return GrapeCity.DataVisualization.Options.ElementType.LegendTitle; }
        }

        public IViewModel
parent
        {
            get { return _legendView(); }
        }

        public string
title
        {
            get { return _getText(); }
        }

        public System.Collections.Generic.List<IShape>
shapes
        {
            // Builds a new one-element list on each call from the text view's current rectangle.
            get { return new System.Collections.Generic.List<IShape> { _shape() }; }
        }

        public ILegendView
_legendView()
        {
            return _ownerView;
        }

        private IStyle _getTextStyle()
        {
            if (__textStyle == null)
            {
                // Starts from an empty style and applies the sources from the most general
                // (config-wide text style) to the most specific (this legend's own title style).
                // Each later source is applied on top of the earlier ones.
                var textStyle = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._option.textStyle);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.titleStyle);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.titleStyle);
                _OptionUtility._applyTextStyleOption(textStyle, _legendView()._option.titleStyle);
                __textStyle = textStyle;
            }
            return __textStyle;
        }

        public GrapeCity.DataVisualization.Options.TextOverflow
_textOverflow()
        {
            // The lookup runs from most to least specific. The legend's own title style comes
            // first, then the plot-area and config legend title styles, then the same three layers
            // for text style, then the plot-area and config text styles. For example, if only the
            // legend's textStyle and the config-wide textStyle set overflow, the legend's value
            // wins. If every layer is null, Clip is used.
            return _NativeExtension._toNonNullEnum(_legendView()._option.titleStyle.overflow ??
                _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.titleStyle.overflow ??
                _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.titleStyle.overflow ??
                _legendView()._option.textStyle.overflow ??
                _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle.overflow ??
                _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle.overflow ??
                _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle.overflow ??
                _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle.overflow,
                GrapeCity.DataVisualization.Options.TextOverflow.Clip
            );
        }

        private System.Nullable<GrapeCity.DataVisualization.Options.HAlign> _getAlignment()
        {
            // Uses the same precedence chain as _textOverflow but has no default. A null result is
            // passed on to the text view unchanged.
            return _legendView()._option.titleStyle.alignment ??
                _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.titleStyle.alignment ??
                _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.titleStyle.alignment ??
                _legendView()._option.textStyle.alignment ??
                _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle.alignment ??
                _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle.alignment ??
                _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle.alignment ??
                _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle.alignment;
        }

        public ITextView _textView()
        {
            if (__textView == null)
            {
                // Created once with text and settings resolved at this moment. Center and Middle
                // are fixed, and the resolved alignment is passed separately.
                __textView = new _TextView(this, _getText(), _textOverflow(), null, GrapeCity.DataVisualization.Options.HAlign.Center, GrapeCity.DataVisualization.Options.VAlign.Middle, _getTextStyle(), null, _getAlignment(), null);
            }
            return __textView;
        }

        protected override string _getClassName()
        {
            return __className;
        }

        private string _getText()
        {
            return _legendView().title;
        }

        protected override GrapeCity.DataVisualization.Options.IPaddingOption _paddings()
        {
            // All four sides are null, so the title adds no padding of its own around the text.
            return _PaddingUtility._buildPadding(null, null, null, null);
        }

        public _LegendTitleView(ILegendView legendView) : base(legendView) { }

        protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
        {
            // With overflow None, the suggested size is replaced by MaxValue in both dimensions,
            // so the text is measured without any size limit.
            if (_textOverflow() == GrapeCity.DataVisualization.Options.TextOverflow.None)
            {
                suggestedSize = new Size(double.MaxValue, double.MaxValue);
            }
            return _textView()._measure(render, suggestedSize);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _textView()._layout(render, rectangle, context);
            // Appends to the context's shared legend-label list on every layout.
            // _renderInnerContent appends the rectangle again.
            context._legendsLabels.asArray<IRectangle>().push(rectangle);
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _textView()._render(render, context);
            context._legendsLabels.asArray<IRectangle>().push(rectangle);
        }

        public void _translate(double dx, double dy)
        {
            // Shifts the text view's rectangle in place. The outer rectangle managed by the base
            // class is not moved here.
            var textViewRectangle = _textView()._getRectangle();
            textViewRectangle.left += dx;
            textViewRectangle.top += dy;
        }

        public IShape _shape()
        {
            var rectangle = _textView()._getRectangle();
            // Turns the text rectangle into a shape centered on it with the same width and height
            // and a rotation of 0.
            return new _RectangleShape(rectangle.center.x, rectangle.center.y, rectangle.width, rectangle.height, 0);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only answers at this view's own z-level. Any other level returns null without
            // checking the rectangle.
            if (_zLevel == currentZLevel)
            {
                var rectangle = _getRectangle();
                if (rectangle != null && rectangle.contains(point))
                {
                    var result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.LegendTitle, null);
                    // When a prediction rejects the match, the result is null rather than falling
                    // back to the base hit test.
                    if (prediction == null || prediction.predicate(result))
                    {
                        return result;
                    }
                    return null;
                }
                // A point outside the rectangle, or a missing rectangle, is left to the base
                // implementation.
                return base._hitTest(point, currentZLevel, prediction);
            }
            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Both model interfaces resolve to this object. Other names go to the base lookup.
                case "ILegendTitleModel":
                case "IShapeModel":
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }
    }
}
