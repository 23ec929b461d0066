/*
 * License provider requiring the EditorPane feature; IsLicensed only checks that the given license
 * carries that feature.
 */
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.Licenses;

using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class EditorPaneLicense : ProductLicenseBase2
	{
		internal override Features1 FeatureRequired => Features1.EditorPane;

		public static bool IsLicensed(License license)
		{
			return LicenseExtensions.IsLicensed(license, Features1.EditorPane);
		}
	}
}
