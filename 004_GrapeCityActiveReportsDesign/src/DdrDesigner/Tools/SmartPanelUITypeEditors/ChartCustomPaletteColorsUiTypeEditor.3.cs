/*
 * Binds the smart-panel type editor for PageReportModel.Chart to the EditCustomPaletteColors
 * command by passing that command to the base constructor, and adds nothing else.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ChartCustomPaletteColorsUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Chart>
    {
        public ChartCustomPaletteColorsUiTypeEditor() : base(DataExplorerCommands.EditCustomPaletteColors) { }
    }
}
