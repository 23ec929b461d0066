using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Toolbar
{
	/// <summary>
	/// Specifies a color theme used to paint Toolbar.
	/// </summary>
	public enum ColorTheme
	{
		/// <summary>
		/// Default color theme.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// System Theme color theme.
		/// </summary>
		SystemTheme = 1
	}
}
