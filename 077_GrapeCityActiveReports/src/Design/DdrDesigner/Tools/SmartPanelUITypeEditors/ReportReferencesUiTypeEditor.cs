/*
 * Property editor for a Report that runs the report references command through the shared smart
 * panel base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class ReportReferencesUiTypeEditor : SmartPanelUiTypeEditor<Report>
	{
		public ReportReferencesUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.ReportReferences)
		{
		}
	}
}
