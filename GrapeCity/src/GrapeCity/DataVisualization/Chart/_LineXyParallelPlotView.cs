/*
 * Cartesian (xy) parallel plot view for line charts. It relies on the base xy parallel plot view
 * and only supplies a _LineXyParalleSeriesView for each series of its data.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineXyParallelPlotView<TOwnerView> : _XyParallelPlotView<TOwnerView, ILineParalleSeriesView, IParallelPlotDefinition, IParallelPlotDataModel>, ILineXyParallelPlotView where TOwnerView : IPlotListLayoutView
    {
        public _LineXyParallelPlotView(TOwnerView layoutView, IParallelPlotDefinition definition, IParallelPlotDataModel plotData)
          : base(layoutView, definition, plotData)
        {
        }

        protected override ILineParalleSeriesView _createSeriesView(IParallelSeriesDataModel series)
        {
            return new _LineXyParalleSeriesView(this, series);
        }
    }
}
