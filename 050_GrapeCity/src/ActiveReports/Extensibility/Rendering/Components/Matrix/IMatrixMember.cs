/*
 * Node of a matrix row or column member tree: size, parent and children, static and total flags,
 * cell index, spans, header report item, static and grouping indexes and data member id.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
	public interface IMatrixMember : IGroup, IDocumentMapItem, ISectionRegion
	{
		PageReportModel.Length Width { get; }
		PageReportModel.Length Height { get; }
		IMatrixMember Parent { get; }
		IItemCollection<IMatrixMember> Children { get; }
		bool IsStatic { get; }
		bool IsTotal { get; }
		int MemberCellIndex { get; }
		int RowSpan { get; }
		int ColumnSpan { get; }
		IReportItem ReportItem { get; }
		int StaticIndex { get; }
		int GroupingIndex { get; }
		IItemCollection<IMatrixMember> AllChildren { get; }
		int DataMemberId { get; }
	}
}
