/*
 * Supplies the integration service's FontNames array as the drop-down entries of the base font
 * editor.
 */
using System.Data.SqlTypes;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal sealed class FontFamilyNameEditor : BaseFontEditor
    {
        protected override object[] DropDownObjects => ReportDesigner.VsPackageIntegrationService.FontNames;
    }
}
