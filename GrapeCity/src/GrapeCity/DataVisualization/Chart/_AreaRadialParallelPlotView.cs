/*
 * Plot view for a radial parallel area chart; it takes its radial layout from the base class and
 * only chooses which view each series gets.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaRadialParallelPlotView<TOwnerView> : _RadialParallelPlotView<TOwnerView, IParallelSeriesView, IParallelPlotDefinition, IParallelPlotDataModel>, IAreaRadialParallelPlotView where TOwnerView : IPlotListLayoutView
    {
        public _AreaRadialParallelPlotView(TOwnerView layoutView, IParallelPlotDefinition definition, IParallelPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {

        }

        /// <summary>
        /// Each series data model becomes an area series view that keeps this plot view as its
        /// owner.
        /// </summary>
        protected override IParallelSeriesView _createSeriesView(IParallelSeriesDataModel series)
        {
            return new _AreaRadialParallelSeriesView(this, series);
        }
    }
}
