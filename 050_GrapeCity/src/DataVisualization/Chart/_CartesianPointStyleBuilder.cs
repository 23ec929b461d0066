/*
 * Builds the style for a cartesian point. It first narrows a generic point view to a cartesian
 * one, then applies five style sources in a fixed order, from the data-visualization config style
 * down to the point's own internal style.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointStyleBuilder<TPointView> : _PointStyleBuilder<TPointView> where TPointView : ICartesianPointView
    {
        protected override TPointView _toPointView(IPointView pointView)
        {
            // Views that are not cartesian raise RuntimeError with ErrorCode.Unknown.
            if (pointView is ICartesianPointView)
                return (TPointView)pointView;
            else
                throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
            // Every point gets the plot's single style here. The bar builder replaces this step
            // with altStyle selection.
            _applyDataPointStyleOption(style, pointView._getPlotView()._getDefinition()._plotConfigOption.style);
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._getCartesianSeriesDataModel()._seriesStyle());
            _applyDataPointStyleOption(style, pointView._getCartesianSeriesView()._internalStyle());
            _applyDataPointStyleOption(style, pointView._internalStyle());
        }
    }
}
