/*
 * Scatter group view that the base cartesian group view relies on to build one scatter series view
 * per series data model, passing itself as owner.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ScatterCartesianGroupView : _BaseCartesianGroupView<ICartesianPlotView, IScatterCartesianSeriesView>
	{
		public _ScatterCartesianGroupView(IScatterCartesianPlotView ownerView, ICartesianGroupDataModel dataModel)
			: base(ownerView, dataModel)
		{
		}

		protected override IScatterCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
		{
			return new _ScatterCartesianSeriesView(this, data);
		}
	}
}
