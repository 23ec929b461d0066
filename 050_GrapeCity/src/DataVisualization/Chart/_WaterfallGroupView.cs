/*
 * Plugs waterfall series into a bar group: all bar group behavior comes from the base class, and
 * only series creation is overridden to return a _WaterfallSeriesView for the given series data
 * model.
 */
using GrapeCity.DataVisualization.Chart.Cartesian;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @internal
     */
    public class _WaterfallGroupView : _BarCartesianGroupView
    {
        public _WaterfallGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel)
            : base(ownerView, dataModel)
        {
        }

        protected override IBarCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            return new _WaterfallSeriesView(this, data);
        }
    }
}
