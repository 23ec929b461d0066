/*
 * Bar group view for waterfall plots: it keeps the base bar group behaviour but creates every
 * series view as a _WaterfallSeriesView owned by this group.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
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
