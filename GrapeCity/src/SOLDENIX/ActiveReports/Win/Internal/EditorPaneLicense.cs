/*
 * Ties the editor pane feature to the shared Windows licence flow and adds a static check that a
 * licence grants that feature.
 */
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class EditorPaneLicense : WinLicenseBase
	{
		internal override Features FeatureRequired
		{
			get
			{
				return Features.EditorPane;
			}
		}

		public static bool IsLicensed(System.ComponentModel.License license)
		{
			return LicenseExtensions.IsLicensed(license, Features.EditorPane);
		}
	}

}
