/*
 * Property editor for a Chart that runs the edit-custom-palette-colors command through the shared
 * smart panel base editor.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal class ChartCustomPaletteColorsUiTypeEditor : SmartPanelUiTypeEditor<Chart>
	{
		public ChartCustomPaletteColorsUiTypeEditor() :
			base(GrapeCity.ActiveReports.Design.Win.Internal.ComponentCommand.EditCustomPaletteColors)
		{
		}
	}
}
