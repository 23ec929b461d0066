/*
 * Property editor for a Report that runs the report classes command through the shared smart panel
 * base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class ReportClassesUiTypeEditor : SmartPanelUiTypeEditor<Report>
	{
		public ReportClassesUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.ReportClasses)
		{
		}
	}
}
