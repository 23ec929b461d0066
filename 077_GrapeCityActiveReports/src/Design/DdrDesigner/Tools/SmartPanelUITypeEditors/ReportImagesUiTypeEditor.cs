/*
 * Property editor for a Report that runs the report images command through the shared smart panel
 * base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class ReportImagesUiTypeEditor : SmartPanelUiTypeEditor<Report>
	{
		public ReportImagesUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.ReportImages)
		{
		}
	}
}
