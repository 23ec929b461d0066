/*
 * Product license providers whose about-box request opens AboutBox, whatever component type is
 * passed.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal abstract class AboutLicenseProvider : ProductLicenseProvider
	{
		internal override void ShowAboutBox(Type componentType)
		{
			AboutBox.Show();
		}
	}
}
