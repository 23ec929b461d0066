/*
 * Applies the engine license checks to the export feature. The static checks test the export or
 * export-pro flags, and any license that is not a FeatureLicense counts as trial.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Internal
{
	internal class ExportLicense : ProductLicenseBase
	{
		internal override Features3 FeatureRequired => Features3.Export;

		public static new bool IsLicensed(License license)
		{
			return license.IsLicensed(Features3.Export);
		}

		public static new bool IsProLicensed(License license)
		{
			return license.IsLicensed(Features3.ExportPro);
		}

		public static new bool IsTrial(License license)
		{
			var lic = license as FeatureLicense;
			return lic == null || lic.Info.IsTrial;
		}
	}
}
