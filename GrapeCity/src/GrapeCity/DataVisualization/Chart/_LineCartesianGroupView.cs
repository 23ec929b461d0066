/*
 * Cartesian group view for line series: its override of the base class's series factory wraps each
 * series data model it receives in a _LineCartesianSeriesView owned by this group.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LineCartesianGroupView : _BaseCartesianGroupView<ICartesianPlotView, ILineCartesianSeriesView>
	{
		public _LineCartesianGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView, dataModel)
		{
		}

		protected override ILineCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
		{
			return new _LineCartesianSeriesView(this, data);
		}
	}
}
