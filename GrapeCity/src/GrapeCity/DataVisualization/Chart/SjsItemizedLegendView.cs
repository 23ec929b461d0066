/*
 * Lays out an itemized chart legend that never scrolls, takes item spacing from the resolved font
 * size and sets its margins from a separate legend option object. Font style is built by applying
 * the config-level, then plot-area-level, then the view's own text style in turn, while padding
 * takes the first of those three that is non-null. _measure must run before _layout, because
 * _layout places the legend only when _measure has stored a size. _layout puts the legend at
 * fractional offsets of the outer view's rectangle, keeps it no further left or up than the plot
 * area, and shifts it back inside the plot area's right and bottom edges.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class SjsItemizedLegendView : _ItemizedLegendView
    {
        /// <summary>
        /// Written by _measure and read by _layout; while it is null, _layout places nothing.
        /// </summary>
        private ISize _measuredSize;
        private readonly ISjsLegendViewManagerOption _sjsLegendOption;

        public SjsItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel data, ISjsLegendViewManagerOption option) : base(plotAreaView, data)
        {
            _sjsLegendOption = option;
        }

        public ISjsLegendViewManagerOption _sjsOption()
        {

            var option = this._sjsLegendOption;
            return option;

        }

        public override bool _scrollable()
        {

            return false;

        }

        protected override ILegendContentView _createContentView()
        {

            return new SjsItemizedLegendContendView(this, this._data());

        }

        protected override double _titleSpace()
        {

            return 10;

        }

        public double _itemSpace()
        {

            // Example: a 15-unit font gives 3 units between items.
            return this._getFontSize() * 0.2;

        }

        public double _getFontSize()
        {

            // Text styles are applied from the widest scope down to this view's own option.
            var style = _StyleUtility._buildStyle();

            _OptionUtility._applyTextStyleOption(style, this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);

            _OptionUtility._applyTextStyleOption(style, this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);

            _OptionUtility._applyTextStyleOption(style, this._option.textStyle);

            // If no layer sets a font size, 12 is used.
            if (style.fontSize == null)
            {
                return 12;
            }

            return Functions.parseFloat(style.fontSize);

        }

        public override IMarginOption _margin()
        {
            // Without the non-overlap flag the legend gets no margin at all.
            if (!this._sjsLegendOption.showLegendWithoutOverlappingChart)
            {
                return _MarginUtility._buildMargin(0, 0, 0, 0);
            }

            var excelPosition = this._sjsLegendOption.excelPosition;
            // Top and Bottom positions put 10 in the second and fourth margin slots; every other
            // position puts it in the first and third.
            if (excelPosition == SjsLegendPosition.Top || excelPosition == SjsLegendPosition.Bottom)
            {
                return _MarginUtility._buildMargin(0, 10, 0, 10);
            }

            return _MarginUtility._buildMargin(10, 0, 10, 0);

        }

        protected override IPaddingOption _paddings()
        {

            // The first padding found wins: this view's option, then the plot area's, then the
            // config's; if none is set, a padding with all sides unset is returned.
            var padding = this._option.padding;
            if (padding == null)
            {
                padding = this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.padding;
            }
            if (padding == null)
            {
                padding = this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.padding;
            }
            if (padding == null)
            {
                return _PaddingUtility._buildPadding(default(double?), default(double?), default(double?), default(double?));
            }

            return padding;

        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {

            // Only the axis that follows the orientation is bounded by the plot area; the other
            // stays infinite so the content can grow along it.
            ISize availableSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            if (this._contentView()._orientation() == Orientation.Horizontal)
            {
                availableSize.width = this._getPlotAreaView()._getRectangle().width;
            }
            else
            {
                availableSize.height = this._getPlotAreaView()._getRectangle().height;
            }

            var result = base._measure(render, availableSize);
            // Holds the natural size, which is replaced by a second measure when an explicit size
            // is configured; the caller still receives the first result.
            this._measuredSize = result.Size.clone();

            var legendSize = this._calculateLegendSize(this._getPlotAreaView()._getRectangle().size);
            if (legendSize != null)
            {
                this._measuredSize = base._measure(render, legendSize).Size;
            }

            return result;

        }

        private ISize _calculateLegendSize(ISize plotAreaSize)
        {

            var option = this._option;
            // Both width and height must be set, or null is returned and the natural size is kept.
            if (option.width == null || option.height == null)
            {
                return null;
            }

            ISize c = new Size(0, 0);

            if (option.width.type == ValueOptionType.Percentage)
            {
                // Percentage values act as fractions, so 0.3 on a 500-wide plot area gives 150.
                c.width = plotAreaSize.width * (double)option.width.value;
            }
            else
            {
                c.width = (double)option.width.value;
            }

            if (option.height.type == ValueOptionType.Percentage)
            {
                c.height = plotAreaSize.height * (double)option.height.value;
            }
            else
            {
                c.height = (double)option.height.value;
            }

            return c;

        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {

            if (this._measuredSize != null)
            {
                var c = this._getPlotAreaView()._getRectangle();
                var d = this._getPlotAreaView()._getDvView()._getRectangle();
                var option = this._legendsOption();
                // Starts at the given rectangle's origin, using the size stored by _measure.
                IRectangle f = new Rect(rectangle.left, rectangle.top, this._measuredSize.width, this._measuredSize.height);

                if (option.left.HasValue)
                {
                    // Example: outer view left 0, width 800 and option left 0.9 give 720, but
                    // never less than the plot area's left.
                    f.left = Math.max(new double?[] { d.left + d.width * option.left.Value, c.left });
                }

                if (option.top.HasValue)
                {
                    f.top = Math.max(new double?[] { d.top + d.height * option.top.Value, c.top });
                }

                // Example: a 150-wide legend at 720 with the plot area's right at 780 ends at 870,
                // so it moves left by 90 to 630.
                if (f.right > c.right)
                {
                    f.left -= f.right - c.right;
                }

                if (f.bottom > c.bottom)
                {
                    f.top -= f.bottom - c.bottom;
                }

                // Records the final legend width and height on the render context.
                context._originalLegendSize = new GrapeCity.DataVisualization.Chart.Size(f.width, f.height);

                base._layout(render, f, context);
            }

        }

    }

}
