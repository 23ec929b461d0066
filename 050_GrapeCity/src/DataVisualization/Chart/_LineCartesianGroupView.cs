/*
 * Specializes the base cartesian group view for line series and passes the owner plot view and
 * group data model straight to the base.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.ComponentModel;
    public class _LineCartesianGroupView : _BaseCartesianGroupView<ICartesianPlotView, ILineCartesianSeriesView>
    {
        public _LineCartesianGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView, dataModel) { }
        /// <summary>
        /// Creates each series view as a line series view, with this group as its owner.
        /// </summary>
        protected override ILineCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            return new _LineCartesianSeriesView(this, data);
        }
    }
}
