/*
 * Connects HLOC rendering to the cartesian view hierarchy: the plot view creates an _HlocGroupView
 * for each group data model, and each group creates an _HlocSeriesView for each series.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _HlocGroupView : _BaseCartesianGroupView<ICartesianPlotView, ICartesianSeriesView>
	{
		public _HlocGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView, dataModel)
		{
		}
		protected override ICartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
		{
			return new _HlocSeriesView(this, data);
		}
	}
	public class _HlocPlotView<TOwnerView> : _BaseStockPlotView<TOwnerView>, IHlocPlotView, IStockPlotView, ICartesianPlotView, IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel where TOwnerView : IPlotListLayoutView
	{
		public _HlocPlotView(TOwnerView layoutView, _HlocPlotDefinition definition, ICartesianPlotDataModel plotData) : base(layoutView, definition, plotData)
		{
		}
		/// <summary>
		/// Overrides the base factory so groups are created as HLOC groups.
		/// </summary>
		protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
		{
			return new _HlocGroupView(this, data);
		}
	}
}
