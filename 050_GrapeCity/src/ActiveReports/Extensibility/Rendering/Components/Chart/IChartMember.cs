/*
 * Node in a chart's category or series member tree, linking parent and children, with static,
 * innermost, toggle and sort information and a data point index.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public interface IChartMember : IGroup, IDocumentMapItem
	{
		IItemCollection<IChartMember> Children { get; }
		bool IsInnerMostMember { get; }
		bool IsStatic { get; }
		int MemberDataPointIndex { get; }
		IChartMember Parent { get; }
		bool IsToggleChild { get; }
		ITextBox ToggleParent { get; }
		int MemberHeadingSpan { get; }
		SortOrder SortOrder { get; }
	}
}
