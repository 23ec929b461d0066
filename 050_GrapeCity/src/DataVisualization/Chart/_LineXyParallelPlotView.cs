/*
 * Cartesian parallel plot view for line charts. It creates a _LineXyParalleSeriesView for each
 * series data model, typed as ILineParalleSeriesView, and relies on the XY parallel base view for
 * everything else.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _LineXyParallelPlotView<TOwnerView> : _XyParallelPlotView<TOwnerView, ILineParalleSeriesView, IParallelPlotDefinition, IParallelPlotDataModel>, ILineXyParallelPlotView, IXyParallelPlotView, IParallelPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel where TOwnerView : IPlotListLayoutView {
        public _LineXyParallelPlotView(TOwnerView layoutView, IParallelPlotDefinition definition, IParallelPlotDataModel plotData) : base(layoutView, definition, plotData) {
        }

        protected override ILineParalleSeriesView _createSeriesView(IParallelSeriesDataModel series) {
            return new _LineXyParalleSeriesView(this, series);
        }
    }
}
