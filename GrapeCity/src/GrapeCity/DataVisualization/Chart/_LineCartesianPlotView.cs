/*
 * Specializes the shared cartesian plot view for line plots, creating line group views and
 * symbol-based data label rendering. Stacked plots report nulls and NaNs as zeros instead of the
 * base setting. Fit-range padding and outline adjustment are delegated to the base only while
 * symbols are shown. Before the base lays out groups, every series view of every group is appended
 * to _visualViews.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineCartesianPlotView<TOwnerView> :
_BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>,
		ILineCartesianPlotView
		where TOwnerView : IPlotListLayoutView
	{
		public _LineCartesianPlotView(TOwnerView layoutView,
			_LineCartesianPlotDefinition definition,
			ICartesianPlotDataModel plotData)
			: base(layoutView, definition, plotData)
		{
		}

		protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
		{
			return new _LineCartesianGroupView(this, data);
		}

		public override IDataLabelsRender _getDataLabelsRender()
		{
			return new _CartesianSymbolDataLabelsRender(this);
		}

		public override GrapeCity.DataVisualization.Options.ShowNulls _showNulls()
		{
			// When stacked, nulls become zeros whatever the base option says; NaNs follow the same
			// rule below.
			if (_isStack())
			{
				return ShowNulls.Zeros;
			}
			return base._showNulls();
		}

		public override GrapeCity.DataVisualization.Options.ShowNulls _showNaNs()
		{
			if (_isStack())
			{
				return ShowNulls.Zeros;
			}
			return base._showNaNs();
		}

		protected override void _analysisFitRangePadding()
		{
			// Without symbols, no fit-range padding is added at all.
			if (showSymbol())
			{
				base._analysisFitRangePadding();
			}
		}

		protected override void _layoutGroupViews(IRender render, IRectangle rectangle, IRenderContext context)
		{
			// Series are queued before calling base, so they are already in _visualViews when base
			// layout runs.
			foreach (var group in this._groupViews)
			{
				foreach (var series in group._getCartesianSeriesViews())
				{
					this._visualViews.push(series);
				}
			}
			base._layoutGroupViews(render, rectangle, context);
		}

		protected override double _xPadding()
		{
			// Category data gets 0.5 padding unless the axis mode is not Cartesian and the axes
			// are swapped.
			if (this._dataModel is ICartesianCategoryPlotDataModel
				&& (_getAxisMode() == AxisMode.Cartesian || !this._swapAxes()))
			{
				return 0.5;
			}
			return base._xPadding();
		}

		protected override IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect)
		{
			// Without symbols the outline rectangle is returned unchanged.
			if (showSymbol())
			{
				return base._getModifiedOutlineRectangle(outlineRect);
			}

			return outlineRect;
		}
	}
}
