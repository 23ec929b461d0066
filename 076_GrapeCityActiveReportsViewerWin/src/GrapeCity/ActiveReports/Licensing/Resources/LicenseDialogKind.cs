/*
 * License dialog severities: Info, Warning and Error, in that order.
 */
namespace GrapeCity.ActiveReports.Licensing.Resources
{
	internal enum LicenseDialogKind
	{
		Info,
		Warning,
		Error
	}
}
