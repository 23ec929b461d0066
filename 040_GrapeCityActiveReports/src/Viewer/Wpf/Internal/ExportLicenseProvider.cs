/*
 * Export variant of the engine provider: it requires the Export feature for dialog decisions and
 * classifies licenses by export flags.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal class ExportLicenseProvider : EngineLicenseProvider
	{
		/// <summary>
		/// ShouldShowDialog compares this flag against a non-trial, non-PRO license's Features.
		/// </summary>
		internal override GrapeCity.Licenses.Features FeatureRequired => GrapeCity.Licenses.Features.Export;

		public static bool IsLicensed(System.ComponentModel.License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.Export);
		}

		public static bool IsProLicensed(System.ComponentModel.License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.ExportPro);
		}

		public static bool IsTrial(System.ComponentModel.License license)
		{
			return !(license is ProductLicense2 licenseInfo) || licenseInfo.Info.IsTrial;
		}
	}
}
