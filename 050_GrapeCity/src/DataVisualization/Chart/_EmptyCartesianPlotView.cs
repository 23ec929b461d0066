/*
 * A cartesian plot view that takes all its behaviour from the base view but never creates group
 * views, because its group-view factory returns null for every group data model.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _EmptyCartesianPlotView : _BaseCartesianPlotView<IPlotListLayoutView,
		ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>
	{
		public _EmptyCartesianPlotView(IPlotListLayoutView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData)
			: base(layoutView, definition, plotData)
		{
		}

		protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
		{
			return null;
		}
	}
}
