/*
 * Supplies the designer integration service's font name list as the items of this font editor's
 * drop-down.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class FontFamilyNameEditor : BaseFontEditor
	{
        protected override object[] DropDownObjects => GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.VsPackageIntegrationService.FontNames;
    }
}
