/*
 * Point view for parallel line series; it adds nothing and hands the series view, point model and
 * style builder to its base.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineXyParallelPointView :
        _XySymbolParallelPointView<ILineParalleSeriesView, IParallelPointDataModel>
    {
        public _LineXyParallelPointView(ILineParalleSeriesView seriesView, IParallelPointDataModel model, IPointStyleBuilder pointStyleBuilder) :
            base(seriesView,model,pointStyleBuilder)
        {
        }
    }
}
