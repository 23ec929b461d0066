/*
 * Point view for radial parallel area series; it adds no behaviour to its radial symbol point
 * base.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaRadialParallelPointView : _RadialSymbolParallelPointView<IParallelSeriesView, IParallelPointDataModel>
    {
        public _AreaRadialParallelPointView(IParallelSeriesView seriesView, IParallelPointDataModel model, IPointStyleBuilder pointStyleBuilder)
            : base(seriesView, model, pointStyleBuilder)
        {

        }
    }
}
