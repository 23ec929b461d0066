/*
 * Table cell container with a merge policy and column and row spans.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
	public interface ITableCell : IReportItemContainer
	{
		PageReportModel.MergePolicy AutoMerge { get; }
		int ColSpan { get; }
		int RowSpan { get; }
	}
}
