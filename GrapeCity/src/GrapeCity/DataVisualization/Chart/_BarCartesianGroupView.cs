/*
 * Specializes the generic cartesian group view for bar charts: the base class calls the series
 * factory override, and each series model gets a bar series view owned by this group.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BarCartesianGroupView
        : _BaseCartesianGroupView<
            ICartesianPlotView,
            IBarCartesianSeriesView
        >
    {
        public _BarCartesianGroupView(
            ICartesianPlotView ownerView,
            ICartesianGroupDataModel dataModel
        ) : base(ownerView, dataModel)
        { }

        protected override IBarCartesianSeriesView _createCartesianSeriesView(
            ICartesianSeriesDataModel data
        )
        {
            return new _BarCartesianSeriesView(this, data);
        }
    }
}
