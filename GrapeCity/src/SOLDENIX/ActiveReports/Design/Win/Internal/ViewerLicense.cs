/*
 * Provider for the WinViewer feature. It keeps the base dialog rules but never allows the dialog
 * when no additional object is passed.
 */
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.Licenses;

using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ViewerLicense : ProductLicenseBase2
	{
		internal override Features1 FeatureRequired => Features1.WinViewer;

		internal override bool AllowShowDialog(LicenseUsageMode usageMode, LicenseInfo licenseService, object additional)
		{
			// A null additional always blocks the dialog, whatever the usage mode or license
			// state.
			if (additional == null)
			{
				return false;
			}
			return base.AllowShowDialog(usageMode, licenseService, additional);
		}
	}
}
