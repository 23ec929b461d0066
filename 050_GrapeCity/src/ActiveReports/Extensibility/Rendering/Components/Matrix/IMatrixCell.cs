/*
 * Matrix cell: a container holding one report item, with a label, export name and mode, width and
 * height.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix
{
	public interface IMatrixCell : IReportItemContainer
	{
		string CellLabel { get; }
		string DataElementName { get; }
		DataElementOutput DataElementOutput { get; }
		IReportItem ReportItem { get; }
		PageReportModel.Length Width { get; }
		PageReportModel.Length Height { get; }
	}
}
