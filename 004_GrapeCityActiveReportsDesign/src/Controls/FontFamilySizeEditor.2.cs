/*
 * Supplies the designer integration service's font size array as the items of this font editor's
 * drop-down.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class FontFamilySizeEditor : BaseFontEditor
	{
        protected override object[] DropDownObjects => GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.VsPackageIntegrationService.FontSizeArray;
    }
}
