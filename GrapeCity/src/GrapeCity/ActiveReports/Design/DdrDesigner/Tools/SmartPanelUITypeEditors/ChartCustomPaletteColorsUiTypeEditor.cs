/*
 * Editor for a chart's custom palette colors that passes the edit-custom-palette-colors designer
 * command to its smart-panel base and adds nothing beyond that choice.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    using Chart = GrapeCity.ActiveReports.PageReportModel.Chart;
    internal class ChartCustomPaletteColorsUiTypeEditor : SmartPanelUiTypeEditor<Chart>
    {
        public ChartCustomPaletteColorsUiTypeEditor() : base(ReportDesignerCommands.EditCustomPaletteColors)
        {
        }
    }
}
