/*
 * Property editor for a Report that runs the report themes command through the shared smart panel
 * base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class ReportThemesUiTypeEditor : SmartPanelUiTypeEditor<Report>
	{
		public ReportThemesUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.ReportThemes)
		{
		}
	}
}
