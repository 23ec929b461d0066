/*
 * Two BaseFontEditor subclasses that differ only in their drop-down list, font names or font
 * sizes, read from VsPackageIntegrationService on each access.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class FontFamilyNameEditor : BaseFontEditor
	{
		protected override object[] DropDownObjects => ArDesigner.ReportDesigner.VsPackageIntegrationService.FontNames;
	}

	internal sealed class FontFamilySizeEditor : BaseFontEditor
	{
		protected override object[] DropDownObjects => ArDesigner.ReportDesigner.VsPackageIntegrationService.FontSizeArray;

	}
}
