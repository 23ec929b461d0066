/*
 * Builds the style for one bar-type cartesian point. It works like the general cartesian builder,
 * except that an alternate point can take the plot's alternate style. Style sources are applied in
 * a fixed order: the data-visualization config style, the plot's bar style, the series data model
 * style, the series view's internal style and last the point's own internal style.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BarCartesianPointStyleBuilder<TPointView> : _CartesianPointStyleBuilder<TPointView> where TPointView : IBarCartesianPointView
    {
        public _BarCartesianPointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null) : base(useSymbolStyle, pointColorBuilder)
        {
        }

        protected override TPointView _toPointView(IPointView pointView)
        {
            // The check is against IBarCartesianPointView rather than TPointView. Any other view
            // raises RuntimeError with ErrorCode.Unknown.
            if (pointView is IBarCartesianPointView)
                return (TPointView)pointView;
            else
                throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            // The config-level style goes through _OptionUtility._applyStyleOption, while the four
            // later layers use _applyDataPointStyleOption.
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
            _applyDataPointStyleOption(style, _barDataPointStyle(pointView));
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle());
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._internalStyle());
            _applyDataPointStyleOption(style, pointView._internalStyle());
        }

        protected Options.IDataPointStyleOption _barDataPointStyle(TPointView pointView)
        {
            // An alternate point with a null altStyle, or any non-alternate point, falls back to
            // the plot's normal style.
            if (pointView._isAlternate() && pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle != null)
                return pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle;
            return pointView._getPlotView()._getDefinition()._plotConfigOption.style;
        }
    }
}
