/*
 * Resolves a parallel point's colour in three steps. It uses the point's own colour, then its
 * series colour, then the plot palette's default colour.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelPointColorBuilder<TPointView> : _PointColorBuilder<TPointView>
        where TPointView : IParallelPointView
    {
        #region _PointStyleBuilder
        protected override TPointView _toPointView(IPointView pointView)
        {
            if (pointView is IParallelPointView parallelPointView)
                return (TPointView)pointView;

            // Any point view that is not a parallel point view raises an Unknown runtime error.
            throw new RuntimeError(ErrorCode.Unknown);
        }

        protected override IColor _calculateColor(TPointView pointView)
        {
            var color = pointView.color;
            if (color != null)
                return color;

            color = pointView._getParallelSeriesView().color;
            if (color != null)
                return color;

            return pointView._getPlotView()._getDefinition()._paletteColorProvider._defaultColor();
        }
        #endregion
    }
}
