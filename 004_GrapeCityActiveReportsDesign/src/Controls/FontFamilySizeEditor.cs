/*
 * Supplies the integration service's FontSizeArray as the drop-down entries of the base font
 * editor.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class FontFamilySizeEditor : BaseFontEditor
    {
        protected override object[] DropDownObjects => ReportDesigner.VsPackageIntegrationService.FontSizeArray;
    }
}
