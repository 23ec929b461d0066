/*
 * Applies the plot's conditional formatting rules in list order, then walks the cartesian group
 * views and their series views to tell each visited series that rule application is done.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView> : _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView
		where TOwnerView : IPlotListLayoutView
		where TGroupView : ICartesianGroupView
		where TSeriesView : ICartesianSeriesView
		where TPointView : ICartesianPointView
	{

		#region ICartesianPlotModel

		public virtual void _applyConditionFormattingRules()
		{
			// Returns before any series is notified when the plot has no conditional formatting or
			// no rule list.
			if (_getPlot()._getConditionalFormatting() == null)
				return;

			var rules = _getPlot()._getConditionalFormatting()._getRules();
			if (rules == null)
				return;

			rules.ForEach(rule =>
			{
				_applyConditionFormattingRule(rule);
			});

			// Runs only after the rule loop, so series see every rule applied; both traversals
			// pass a null context.
			_traverseCartesianGroupView<ITraverseContext>((groupView, groupContext) =>
			{
				groupView._traverseCartesianSeriesView<ITraverseContext>((seriesView, seriesContext) =>
				{
					seriesView._afterApplyConditionFormattingRules();
				}, null);
			}, null);
		}
		#endregion
	}
}
