/*
 * Provides two shared RGB colors, named main and secondary, for viewer views.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal static class ModernColors
	{
		public static Color Main = Color.FromArgb(32, 95, 120);

		public static Color Secondary = Color.FromArgb(206, 220, 229);
	}
}
