/*
 * Toggleable detail section of a table or group: its rows, page break location, end-section
 * handling and keep-together switch.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
	public interface ITableDetail : IRenderComponent, IToggleReceiver, ISectionRegion
	{
		IItemCollection<ITableRow> Rows { get; }
		PageBreakLocation PageBreak { get; }
		GrapeCity.ActiveReports.Layout.EndSection EndSection { get; }
		bool KeepTogether { get; }
	}
}
