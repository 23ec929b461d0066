using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using GrapeCity.ActiveReports.Licensing.Resources;
	using GrapeCity.ActiveReports.Licensing;
	using System.Security.Permissions;

	/// <summary>
	/// ActiveReports license provider with its about box
	/// </summary>
	internal abstract class ProductAboutBox : AboutBoxBase
	{
		/// <summary>
		/// Overrides the no-op in the provider base to show the about form.
		/// </summary>
		internal override void ShowAboutBox( System.Type componentType )
		{
			// Show About Box
			AboutForm.Show();
		}
	}
}
