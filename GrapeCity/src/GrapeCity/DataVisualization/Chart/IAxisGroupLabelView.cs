/*
 * Axis label view that also returns its dimension value group.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisGroupLabelView : IAxisLabelView, ILabelView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IAxisLabelModel, IViewModel, IModel
	{
		IDimensionValueGroup _group();
	}
}
