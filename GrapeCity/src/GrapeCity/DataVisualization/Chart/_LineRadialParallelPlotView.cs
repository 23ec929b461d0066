/*
 * Radial parallel plot view for line charts. Its only addition to the base radial parallel plot is
 * that it creates a _LineRadialParalleSeriesView, bound to this plot, for each series of the plot
 * data.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineRadialParallelPlotView<TOwnerView> : _RadialParallelPlotView<TOwnerView, IParallelSeriesView, IParallelPlotDefinition, IParallelPlotDataModel>, ILineRadialParallelPlotView where TOwnerView : IPlotListLayoutView
    {
        public _LineRadialParallelPlotView(TOwnerView layoutView, IParallelPlotDefinition definition, IParallelPlotDataModel plotData)
          : base(layoutView, definition, plotData)
        {
        }

        protected override IParallelSeriesView _createSeriesView(IParallelSeriesDataModel series)
        {
            return new _LineRadialParalleSeriesView(this, series);
        }
    }
}
