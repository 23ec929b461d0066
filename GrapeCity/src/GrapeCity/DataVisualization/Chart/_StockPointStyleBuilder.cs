/*
 * Builds the style for each stock point by applying option layers to one IStyle object in a fixed
 * sequence. The sequence is the config style, then the plot's style or altStyle, then the series
 * data style, the series internal style and finally the point's own internal style. Each later
 * layer is applied on top of the earlier ones.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _StockPointStyleBuilder<TPointView> : _CartesianPointStyleBuilder<TPointView> where TPointView : IStockPointView
    {
        public _StockPointStyleBuilder(bool useSymbolStyle = false, IPointColorBuilder pointColorBuilder = null) : base(useSymbolStyle, pointColorBuilder)
        {
        }

        /// <summary>
        /// Only point views that are also IStockPointView are accepted. Any other view throws
        /// RuntimeError with ErrorCode.Unknown.
        /// </summary>
        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is ICartesianPointView && (pointView as ICartesianPointView is IStockPointView))
                return (TPointView)pointView;
            else
                throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override IStyle _buildDefaultStyle()
        {
            return _StyleUtility._buildStyle(null, null, null, "green", 1);
        }

        protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
            _applyDataPointStyleOption(style, _stockDataPointStyle(pointView));
            // An alternate point with no altStyle configured has its fill set to the none color
            // here. The series and point layers that follow can still apply a fill over it.
            if (pointView._isAlternate()
                && pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle == null)
                _StyleUtility._applyFill(style, _CssColor.NoneColor());
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle());
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._internalStyle());
            _applyDataPointStyleOption(style, pointView._internalStyle());
        }

        /// <summary>
        /// Alternate points use the plot's altStyle when one is set. All other points use the
        /// plot's style.
        /// </summary>
        protected GrapeCity.DataVisualization.Options.IDataPointStyleOption _stockDataPointStyle(TPointView pointView)
        {
            if (pointView._isAlternate()
                && pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle != null)
                return pointView._getPlotView()._getDefinition()._plotConfigOption.altStyle;

            return pointView._getPlotView()._getDefinition()._plotConfigOption.style;
        }
    }
}
