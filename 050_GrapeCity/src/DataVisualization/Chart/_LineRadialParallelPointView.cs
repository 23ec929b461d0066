/*
 * Point view for radial parallel line series that adds nothing to the radial symbol point view it
 * extends.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _LineRadialParallelPointView : _RadialSymbolParallelPointView<IParallelSeriesView, IParallelPointDataModel> {
        public _LineRadialParallelPointView(IParallelSeriesView seriesView, IParallelPointDataModel model, IPointStyleBuilder pointStyleBuilder) : base(seriesView, model, pointStyleBuilder) {
        }
    }
}
