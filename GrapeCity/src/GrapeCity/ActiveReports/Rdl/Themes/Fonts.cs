namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// The theme's two fonts; expressions read them as Theme.Fonts!MajorFont and Theme.Fonts!MinorFont.
	/// </summary>
	public sealed class Fonts
	{
		public ThemeFont MajorFont { get; } = new ThemeFont();

		public ThemeFont MinorFont { get; } = new ThemeFont();

		/// <summary>
		/// MajorFont or MinorFont by name; null for any other name.
		/// </summary>
		public ThemeFont this[string name] => name == nameof(MajorFont) ? MajorFont : name == nameof(MinorFont) ? MinorFont : null;
	}

	/// <summary>
	/// A theme font, as the theme file gives it.
	/// </summary>
	public sealed class ThemeFont
	{
		public string Family { get; set; }

		public string Style { get; set; }

		public string Size { get; set; }

		public string Weight { get; set; }
	}
}
