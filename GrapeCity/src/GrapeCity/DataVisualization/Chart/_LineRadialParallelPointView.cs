/*
 * Point view for radial parallel line series. It adds nothing to the radial symbol point view and
 * only passes the series, point model and style builder through.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineRadialParallelPointView : _RadialSymbolParallelPointView<IParallelSeriesView, IParallelPointDataModel>
    {
        public _LineRadialParallelPointView(IParallelSeriesView seriesView, IParallelPointDataModel model, IPointStyleBuilder pointStyleBuilder)
          : base(seriesView, model, pointStyleBuilder)
        {
        }
    }
}
