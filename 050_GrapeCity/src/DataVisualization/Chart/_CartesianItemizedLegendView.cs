/*
 * Itemized legend view that changes its base in one way: it builds a cartesian content view over
 * the same legend data.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianItemizedLegendView : _ItemizedLegendView
    {
        public _CartesianItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel data) : base(plotAreaView, data)
        {
        }

        protected override ILegendContentView _createContentView()
        {
        return new _CartesianItemizedLegendContentView(this, _data());
        }
    }
}
