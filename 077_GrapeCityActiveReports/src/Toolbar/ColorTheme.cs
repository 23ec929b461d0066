using System.ComponentModel;

namespace GrapeCity.ActiveReports.Toolbar
{
	/// <summary>
	/// An enumeration of toolbar colors theme.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ColorTheme
	{
		/// <summary>
		/// The toolbar's icons have standard colors.
		/// </summary>
		Normal,
		/// <summary>
		/// The toolbar's icons are monochrome and take the color of a symbolic color defined by the current OS theme.
		/// </summary>
		SystemTheme
	}
}
