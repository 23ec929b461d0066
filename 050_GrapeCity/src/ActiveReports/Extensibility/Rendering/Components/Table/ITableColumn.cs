/*
 * Table column that can be toggled, with width and auto-width setting.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
	public interface ITableColumn : IToggleReceiver
	{
		PageReportModel.Length Width { get; }
		PageReportModel.AutoWidth AutoWidth { get; }
	}
}
