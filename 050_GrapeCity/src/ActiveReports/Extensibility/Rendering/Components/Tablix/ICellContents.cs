/*
 * Report item in a cell with its column and row spans.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
	public interface ICellContents
	{
		int ColSpan { get; }
		int RowSpan { get; }
		IReportItem ReportItem { get; }
	}
}
