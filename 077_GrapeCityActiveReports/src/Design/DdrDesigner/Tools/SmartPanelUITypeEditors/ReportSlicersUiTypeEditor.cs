/*
 * Property editor for a Report that runs the report slicers command through the shared smart panel
 * base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class ReportSlicersUiTypeEditor : SmartPanelUiTypeEditor<Report>
	{
		public ReportSlicersUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.ReportSlicers)
		{
		}
	}
}
