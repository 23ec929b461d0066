/*
 * Resolves a parallel-plot point's colour: the point's own colour first, then its series colour,
 * then the palette's default colour. A view that is not a parallel point view raises a
 * RuntimeError with ErrorCode.Unknown.
 */
namespace GrapeCity.DataVisualization.Chart
{
    // 泛型参数：TPointView表示parallelplot兼容的pointview类型
    public class _ParallelPointColorBuilder<TPointView> : _PointColorBuilder<TPointView> where TPointView : IParallelPointView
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
        protected override IColor _calculateColor(TPointView pointView)
        {
            // For example, an uncoloured point in a red series takes red, and if neither is set
            // the palette default is used.
            var color = pointView.color;
            if (null == color)
            {
                color = pointView._getParallelSeriesView().color;
            }
            if (null == color)
            {
                color = pointView._getPlotView()._getDefinition()._paletteColorProvider._defaultColor();
            }
            return color;
        }
    }
}
