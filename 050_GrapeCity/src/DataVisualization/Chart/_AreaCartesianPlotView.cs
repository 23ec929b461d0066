/*
 * Acts as the area plot view of a cartesian chart, creating area group views from group data and a
 * symbol-based data label renderer. When the plot is stacked, nulls and NaNs are shown as zeros;
 * symbol-related range padding and outline adjustment run only when symbols are shown.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AreaCartesianPlotView<TOwnerView, TGroupView> : _BaseCartesianPlotView<TOwnerView, IAreaCartesianGroupView, ICartesianSeriesView, ICartesianPointView>, IAreaCartesianPlotView where TOwnerView : IPlotListLayoutView where TGroupView : IAreaCartesianGroupView
	{
		public _AreaCartesianPlotView(TOwnerView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData) : base(layoutView, definition, plotData)
		{
		}

		protected override IAreaCartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
		{
			return new _AreaCartesianGroupView<IAreaCartesianPlotView>(this, data);
		}

		public override GrapeCity.DataVisualization.Chart.IDataLabelsRender _getDataLabelsRender()
		{
			return new _CartesianSymbolDataLabelsRender(this);
		}

		public override ShowNulls _showNulls()
		{
			// Stacking overrides the inherited null setting so missing values count as zeros.
			if (base._isStack())
			{
				return ShowNulls.Zeros;
			}
			return base._showNulls();
		}

		public override ShowNulls _showNaNs()
		{
			// NaNs follow the same stacked rule as nulls.
			if (base._isStack())
			{
				return ShowNulls.Zeros;
			}
			return base._showNaNs();
		}

		protected override void _analysisFitRangePadding()
		{
			// Without visible symbols, no fit-range padding analysis runs.
			if (this.showSymbol())
			{
				base._analysisFitRangePadding();
			}
		}

		protected override IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect)
		{
			// Without symbols, the outline rectangle is returned unchanged.
			if (this.showSymbol())
			{
				return base._getModifiedOutlineRectangle(outlineRect);
			}
			return outlineRect;
		}
	}
}
