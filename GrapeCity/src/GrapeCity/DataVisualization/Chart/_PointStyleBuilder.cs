/*
 * Builds the IStyle for a data point in its normal, selected, unselected and hover states. The
 * normal style starts from a default style, takes fill and stroke from the color builder, then
 * applies the chart-wide style, the plot style and the point's own style in that order. The state
 * styles start from a bare style and apply the matching options from the same sources in the same
 * order; the selected state also applies the caller's option last. useSymbolStyle chooses both the
 * default style and which option routine _applyDataPointStyleOption calls.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointStyleBuilder<TPointView> : IPointStyleBuilder
        where TPointView : IPointView
    {
        /// <summary>
        /// Fixed at construction; it changes the default style and sends options passed through
        /// _applyDataPointStyleOption to the symbol variant of the option utility.
        /// </summary>
        private readonly bool useSymbolStyle;
        private IPointColorBuilder pointColorBuilder;

        public _PointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null)
        {
            this.useSymbolStyle = useSymbolStyle;
            // With no builder passed, a _PointColorBuilder<IPointView> is used, whose cast accepts
            // any point view whatever TPointView is.
            _pointColorBuilder = pointColorBuilder ?? new _PointColorBuilder<IPointView>();
        }

        public IPointColorBuilder _pointColorBuilder { get => pointColorBuilder; private set => pointColorBuilder = value; }

        public IStyle _buildPointStyle(IPointView pointView)
        {
            TPointView _pointView = _toPointView(pointView);
            IStyle style = _buildDefaultStyle();

            // The color is applied before the style options, so any fill or stroke those options
            // set is written after the computed color.
            _applyColor(style, _pointColorBuilder._buildColor(_pointView), _pointView);

            _applyDataPointStyle(style, _pointView);

            return style;
        }

        public virtual IStyle _buildSelectedPointStyle(IPointView pointView, ISelectionStyleOption apiSelectedStyle)
        {
            TPointView _pointView = _toPointView(pointView);
            IStyle style = _StyleUtility._buildStyle();

            // Layers run from chart-wide config to plot config to the point's internal selected
            // style to the API argument, each applied after the one before it.
            _applyDataPointStyleOption(style, _pointView._getPlotView()._getDefinition()._dvConfigOption.selectedStyle);
            _applyDataPointStyleOption(style, _pointView._getPlotView()._getDefinition()._plotConfigOption.selectedStyle);
            _applyDataPointStyleOption(style, _pointView._internalSelectedStyle());
            _applyDataPointStyleOption(style, apiSelectedStyle);

            return style;
        }

        public virtual IStyle _buildUnselectedPointStyle(IPointView pointView)
        {
            TPointView _pointView = _toPointView(pointView);
            IStyle style = _StyleUtility._buildStyle();

            _applyDataPointStyleOption(style, _pointView._getPlotView()._getDefinition()._dvConfigOption.unselectedStyle);
            _applyDataPointStyleOption(style, _pointView._getPlotView()._getDefinition()._plotConfigOption.unselectedStyle);
            _applyDataPointStyleOption(style, _pointView._internalUnselectedStyle());
            return style;
        }

        public virtual IStyle _buildHoverPointStyle(IPointView pointView)
        {
            TPointView _pointView = _toPointView(pointView);
            IStyle style = _StyleUtility._buildStyle();

            // Only the plot's hover option is used; hover has no chart-wide or per-point layer
            // here.
            _applyDataPointStyleOption(style, _pointView._getPlotView()._getDefinition()._plotConfigOption.hoverStyle);

            return style;
        }

        protected virtual TPointView _toPointView(IPointView pointView)
        {
            return (TPointView)pointView;
        }

        protected virtual IStyle _buildDefaultStyle()
        {
            // Symbol points start from the bare style; other points start with stroke width 1 and
            // fill opacity 1.
            if (useSymbolStyle)
                return _StyleUtility._buildStyle();
            else
                return _StyleUtility._buildStyle(strokeWidth: 1d, fillOpacity: 1d);
        }

        protected virtual void _applyColor(IStyle style, IColor color, TPointView pointView)
        {
            // A null color leaves fill and stroke as the default style set them.
            if (color != null)
            {
                style.fill = color;
                style.stroke = color;
            }
        }

        protected virtual void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            // The chart-wide style goes through _applyStyleOption directly, so it is applied the
            // same way whether or not useSymbolStyle is set.
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
            _applyDataPointStyleOption(style, pointView._getPlotView()._getDefinition()._plotConfigOption.style);
            _applyDataPointStyleOption(style, pointView._internalStyle());
        }

        protected void _applyDataPointStyleOption(IStyle style, IDataPointStyleOption option)
        {
            if (useSymbolStyle)
            {
                _OptionUtility._applyDataPointSymbolStyleOption(style, option);
                return;
            }

            _OptionUtility._applyDataPointStyleOption(style, option);
        }
    }
}
