/*
 * Engine provider that requires the Export feature, so ShouldShowDialog shows the dialog for a
 * valid, non-trial, non-PRO license that lacks it. It also keeps the engine provider's tool-mode
 * overrides.
 */
using System.ComponentModel;

namespace GrapeCity.Licenses
{
	/// <summary>
	/// Provides pdf export license resolving
	/// </summary>
	internal class ActiveReportsPdfExportLicenseProvider : ActiveReportsEngineLicenseProvider
	{
		internal override Features FeatureRequired => Features.Export;

		public static bool IsLicensed(License license)
		{
			return license.IsLicensed(Features.Export);
		}

		public static bool IsProLicensed(License license)
		{
			return license.IsLicensed(Features.ExportPro);
		}
		
		public static bool IsTrial(License license)
		{
			var gcLicense = license as GcLicense;
			return gcLicense == null || gcLicense.Info.IsTrial;
		}
	}
}
