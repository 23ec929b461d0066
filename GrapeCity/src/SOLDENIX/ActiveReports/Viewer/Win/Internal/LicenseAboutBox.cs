/*
 * Supplies the About action for license providers by opening the shared About box; the component
 * type is ignored.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.Windows.Forms;
	using global::GrapeCity.Licenses;

	internal abstract class LicenseAboutBox : ProductLicenseBase
	{
		internal override void ShowAboutBox(Type componentType)
		{
			AboutBox.Show();
		}
	}
}
