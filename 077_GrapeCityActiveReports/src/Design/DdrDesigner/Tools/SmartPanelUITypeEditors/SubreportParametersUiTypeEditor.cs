/*
 * Property editor for a Subreport that runs the parameters command through the shared smart panel
 * base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class SubreportParametersUiTypeEditor : SmartPanelUiTypeEditor<Subreport>
	{
		public SubreportParametersUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.Parameters)
		{
		}
	}
}
