/*
 * Lays out an itemized chart legend with its own spacing, margin, padding and size rules. The
 * _measure override records the size the legend should occupy, and the _layout override needs that
 * record before it will place anything. _layout positions the legend from the left and top
 * fractions of the whole visualization's rectangle, then pulls it back inside the plot area. Font
 * size, item spacing and padding are each resolved in turn from the data-visualization config, the
 * plot-area legend options and this legend's own options.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class SjsItemizedLegendView: _ItemizedLegendView
    {
        /// <summary>
        /// Set by _measure and read by _layout. While null, _layout does nothing.
        /// </summary>
        ISize _contentSizeAfterAutoScale;
        readonly ISjsLegendViewManagerOption _sjsLegendOption;

        public SjsItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel data, ISjsLegendViewManagerOption option): base(plotAreaView, data) {
            _sjsLegendOption = option;
        }

        public ISjsLegendViewManagerOption _sjsOption() {
            return _sjsLegendOption;
        }

        ///<inheritdoc/>
        public override bool _scrollable() {
            return false;
        }

        ///<inheritdoc/>
        protected override ILegendContentView _createContentView() {
            return new SjsItemizedLegendContendView(this, _data());
        }

        ///<inheritdoc/>
        protected override double _titleSpace() {
            return 10;
        }

        /// <summary>
        /// Item spacing is one fifth of the resolved font size, so a 12 font gives 2.4.
        /// </summary>
        public double _itemSpace() { 
            return _getFontSize() * 0.2;
        }

        public double _getFontSize() {
            // The text style options are applied in order: the data-visualization config, then the
            // plot-area legend, then this legend's own textStyle. If none of them sets fontSize,
            // the result is 12.
            var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            _OptionUtility._applyTextStyleOption(style, this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
            _OptionUtility._applyTextStyleOption(style, this._option.textStyle);
            if (style.fontSize == null) {
                return 12;
            }
            return Functions.parseFloat(style.fontSize);
        }

        ///<inheritdoc/>
        public override IMarginOption _margin() {
            var option = this._sjsLegendOption;
            // When the legend may overlap the chart, it reserves no margin at all.
            if (!option.showLegendWithoutOverlappingChart) {
                return _MarginUtility._buildMargin(0, 0, 0, 0);
            }
            var position = option.excelPosition;
            // Top and Bottom positions get the (0, 10, 0, 10) margin. Every other position falls
            // through to (10, 0, 10, 0).
            switch (position) {
                case SjsLegendPosition.Top:
                case SjsLegendPosition.Bottom:
                    return _MarginUtility._buildMargin(0, 10, 0, 10);
            }
            return _MarginUtility._buildMargin(10, 0, 10, 0);
        }

        ///<inheritdoc/>
        override protected IPaddingOption _paddings() {
            // The first non-null padding wins, checked in order: this legend's own option, the
            // plot-area legend option, then the data-visualization config. If all are null, a
            // padding built from nulls is returned.
            if (_option.padding != null) {
                return _option.padding;
            }
            if (_getPlotAreaView()._getDefinition()._plotAreaOption.legend.padding != null) {
                return _getPlotAreaView()._getDefinition()._plotAreaOption.legend.padding;
            }
            if (_getPlotAreaView()._getDefinition()._dvConfigOption.legend.padding != null) {
                return _getPlotAreaView()._getDefinition()._dvConfigOption.legend.padding;
            }
            return _PaddingUtility._buildPadding(null, null, null, null);
        }

        ///<inheritdoc/>
        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // The caller's suggestedSize is discarded. Only the axis matching the content
            // orientation is bounded by the plot area, and the other axis stays infinite.
            suggestedSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            if (this._contentView()._orientation() == Orientation.Horizontal) {
                suggestedSize.width = this._getPlotAreaView()._getRectangle().width;
            }
            else {
                suggestedSize.height = this._getPlotAreaView()._getRectangle().height;
            }
            var r3 = base._measure(render, suggestedSize);
            // The measured size is cloned before it is stored. If explicit width and height
            // options exist, the stored size is replaced by a second measure at that fixed size,
            // but the first result is still returned.
            _contentSizeAfterAutoScale = r3._size.clone();
            var fixedSize = this._fixedSize(this._getPlotAreaView()._getRectangle().size);
            if (fixedSize != null) {
                _contentSizeAfterAutoScale = base._measure(render, fixedSize)._size;
            }
            return r3;
        }

        /// <summary>
        /// Returns null unless both width and height options are set. A percentage value scales the
        /// available size: width 0.5 over 400 gives 200. Any other type is taken as an absolute
        /// value.
        /// </summary>
        private ISize _fixedSize(ISize availableSize) {
            var option = this._option;
            if (option.width == null || option.height == null) {
                return null;
            }
            ISize size = new Size(0, 0);
            if (option.width.type == ValueOptionType.Percentage) {
                size.width = availableSize.width * option.width.value;
            }
            else {
                size.width = option.width.value;
            }
            if (option.height.type == ValueOptionType.Percentage) {
                size.height = availableSize.height * option.height.value;
            }
            else {
                size.height = option.height.value;
            }
            return size;
        }

        ///<inheritdoc/>
        override public void _layout(IRender render, IRectangle rectangle, IRenderContext context) {
            if (_contentSizeAfterAutoScale == null) {
                return;
            }
            var __t = this._getPlotAreaView()._getRectangle();
            var __d = this._getPlotAreaView()._getDvView()._getRectangle();
            var option = this._legendsOption();
            var r3 = new Rect(rectangle.left, rectangle.top, _contentSizeAfterAutoScale.width, _contentSizeAfterAutoScale.height);

            if (option.left != null) {
                // Fractional offsets are taken from the whole visualization's rectangle. With a
                // left of 0, a width of 800 and option.left 0.25, the edge is at 200, then passed
                // through Math.max with the plot-area left.
                r3.left = Math.max(new double?[] { __d.left + __d.width * option.left.Value, __t.left });
            }
            if (option.top != null) {
                r3.top = Math.max(new double?[] { __d.top + __d.height * option.top.Value, __t.top });
            }
            // Overflow past the plot area's right or bottom edge shifts the legend back. A right
            // edge of 650 against a limit of 600 moves left by 50.
            if (r3.right > __t.right) {
                r3.left -= r3.right - __t.right;
            }
            if (r3.bottom > __t.bottom) {
                r3.top -= r3.bottom - __t.bottom;
            }
            // Records the final legend size in the shared context before the base layout runs.
            context._originalLegendSize = new Size(r3.width, r3.height);
            base._layout(render, r3, context);
        }
    }
}
