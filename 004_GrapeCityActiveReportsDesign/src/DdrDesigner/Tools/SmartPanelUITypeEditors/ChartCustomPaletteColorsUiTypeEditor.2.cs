/*
 * Smart-panel type editor for Chart components that only passes the EditCustomPaletteColors report
 * command to its generic base constructor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ChartCustomPaletteColorsUiTypeEditor : SmartPanelUiTypeEditor<Chart>
    {
        public ChartCustomPaletteColorsUiTypeEditor() : base(ReportCommands.EditCustomPaletteColors) { }
    }
}
