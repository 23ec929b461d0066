/*
 * Ties the Chart model type to the EditCustomPaletteColors designer command. It has only a
 * constructor, so all of its behavior is inherited from the smart panel editor base.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ChartCustomPaletteColorsUiTypeEditor : SmartPanelUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.Chart>
    {
        public ChartCustomPaletteColorsUiTypeEditor()
            : base(DesignerCommandIds.EditCustomPaletteColors)
        { }
    }
}
