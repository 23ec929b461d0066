/*
 * Three dialog kinds backed by int, with no explicit values, so Info is 0, Warning 1 and Error 2.
 */
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Licensing.Resources
{
	internal enum LicenseDialogKind : int
	{
		Info,
		Warning,
		Error
	}
}
