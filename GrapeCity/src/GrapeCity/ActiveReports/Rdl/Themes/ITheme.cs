namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// The service that gives the theme a report is drawn with.
	/// </summary>
	public interface ITheme
	{
		/// <summary>
		/// The theme's URI, evaluated.
		/// </summary>
		string ThemeUri { get; }

		/// <summary>
		/// Loads the theme from the URI and makes it the current one.
		/// </summary>
		void CreateTheme(string uri);

		/// <summary>
		/// The current theme.
		/// </summary>
		Theme Theme { get; }

		/// <summary>
		/// Whether a theme is attached (the current theme is not empty).
		/// </summary>
		bool ThemeAttached { get; }

		/// <summary>
		/// The theme's colours with their shades.
		/// </summary>
		string[][] GetColors();
	}
}
