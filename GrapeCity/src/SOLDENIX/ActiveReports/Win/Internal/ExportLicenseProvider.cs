using GrapeCity.Licenses;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// Requires the Export feature, in place of the base provider's requirement.
	/// </summary>
	internal class ExportLicenseProvider : EngineLicenseProvider
	{
		internal override Features FeatureRequired
		{
			get { return Features.Export; }
		}

		/// <summary>
		/// Checks whether the user controls is running in an edition that
		/// includes the export reporting license or not.
		/// </summary>
		/// <param name="license">The license attribute gets passed in from the user control.</param>
		/// <returns>True, if the license contains the Export feature.</returns>
		public static new bool IsLicensed(License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.Export);
		}

		/// <summary>
		/// Checks whether the user controls is running in an edition that
		/// includes the ExportPro reporting license or not.
		/// </summary>
		/// <param name="license">The license attribute gets passed in from the user control.</param>
		/// <returns>True, if the license contains the ExportPro feature</returns>
		public static new bool IsProLicensed(License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.ExportPro);
		}

		/// <summary>
		/// Checks whether the user controls is running in an trial edition or not.
		/// </summary>
		/// <param name="license">The license attribute gets passed in from the user control.</param>
		/// <returns>True if there is no runtime license or it is a trial, false otherwise.</returns>
		public new static bool IsTrial(License license)
		{
			// A missing or non-runtime license counts as a trial.
			RuntimeLicense arlicense = license as RuntimeLicense;
			return arlicense == null || arlicense.Info.IsTrial;
		}
	}
}
