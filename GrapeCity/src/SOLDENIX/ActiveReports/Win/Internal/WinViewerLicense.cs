/*
 * Viewer licence that never allows the licence dialog when no component instance is supplied, and
 * otherwise defers to the shared rules.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class WinViewerLicense : WinLicenseBase
	{

		internal override Features FeatureRequired
		{
			get
			{
				return Features.WinViewer;
			}
		}

		internal override bool AllowShowDialog(LicenseUsageMode usageMode, LicenseInfo license, object instance)
		{
			if (instance == null)
				return false;
			return base.AllowShowDialog(usageMode, license, instance);
		}
	}

}
