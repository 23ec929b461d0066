/*
 * Builds a parallel point's style by applying style options in order. The order runs from the
 * data-visualization config, through the plot config, the series data model and the series, down
 * to the point itself. Each step writes into the same style object, so point-level options are
 * applied last.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelPointStyleBuilder<TPointView> : _PointStyleBuilder<TPointView>
        where TPointView : IParallelPointView
    {
        #region _PointStyleBuilder
        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is IParallelPointView parallelPointView)
                return (TPointView)pointView;

            throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            // The top-level config style goes through the general style-option helper; the later
            // layers use the data-point variant.
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);

            _applyDataPointStyleOption(style, pointView._getPlotView()._getDefinition()._plotConfigOption.style);
            _applyDataPointStyleOption(style, pointView._getParallelSeriesView()._getParallelSeriesDataModel()._getSeriesStyle());
            _applyDataPointStyleOption(style, pointView._getParallelSeriesView()._internalStyle());
            _applyDataPointStyleOption(style, pointView._internalStyle());

        }
        #endregion
    }
}
