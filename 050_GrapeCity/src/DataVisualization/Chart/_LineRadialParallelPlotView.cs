/*
 * Radial parallel plot view for line charts. Its only addition is creating a
 * _LineRadialParalleSeriesView for each series data model it is given, so each series draws as a
 * closed radial polyline.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _LineRadialParallelPlotView<TOwnerView> : _RadialParallelPlotView<TOwnerView, IParallelSeriesView, IParallelPlotDefinition, IParallelPlotDataModel>, ILineRadialParallelPlotView, IRadialParallelPlotView, IParallelPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel where TOwnerView : IPlotListLayoutView {
        public _LineRadialParallelPlotView(TOwnerView layoutView, IParallelPlotDefinition definition, IParallelPlotDataModel plotData) : base(layoutView, definition, plotData) {
        }

        protected override IParallelSeriesView _createSeriesView(IParallelSeriesDataModel series) {
            return new _LineRadialParalleSeriesView(this, series);
        }
    }
}
