/*
 * A Cartesian itemized legend view that differs from its base only in building a Cartesian content
 * view, passing itself as owner along with its data model.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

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
