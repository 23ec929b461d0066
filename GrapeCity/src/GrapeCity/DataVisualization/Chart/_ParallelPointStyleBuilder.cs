/*
 * Builds a parallel-plot point's style by applying style options in layers: the visual-wide
 * configuration, then the plot, the series data model, the series view, and finally the point's
 * own internal style. A view that is not a parallel point view raises a RuntimeError.
 */
namespace GrapeCity.DataVisualization.Chart
{
    // 泛型参数：TPointView表示parallelplot兼容的pointview类型
    public class _ParallelPointStyleBuilder<TPointView> : _PointStyleBuilder<TPointView> where TPointView : IParallelPointView
    {
        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is IParallelPointView)
            {
                return (TPointView)pointView;
            }
            else
            {
                throw new RuntimeError(ErrorCode.Unknown);
            }
        }

        protected override void _applyDataPointStyle(IStyle style, TPointView pointView)
        {
            // The order matters, because each source is applied over the ones before it, so the
            // point-level options are applied last.
            _OptionUtility._applyStyleOption(style, pointView._getPlotView()._getDefinition()._dvConfigOption.style);
            _applyDataPointStyleOption(style, pointView._getPlotView()._getDefinition()._plotConfigOption.style);
            _applyDataPointStyleOption(style, pointView._getParallelSeriesView()._getParallelSeriesDataModel()._getSeriesStyle());
            _applyDataPointStyleOption(style, pointView._getParallelSeriesView()._internalStyle());
            _applyDataPointStyleOption(style, pointView._internalStyle());
        }
    }
}
