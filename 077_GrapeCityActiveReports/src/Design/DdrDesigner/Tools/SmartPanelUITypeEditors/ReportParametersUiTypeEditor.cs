/*
 * Property editor for a Report that runs the report parameters command through the shared smart
 * panel base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class ReportParametersUiTypeEditor : SmartPanelUiTypeEditor<Report>
	{
		public ReportParametersUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.ReportParams)
		{
		}
	}
}
