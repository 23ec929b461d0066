namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Represents a report theme.
	/// </summary>
	[System.Obsolete]
	public sealed class Theme
	{
		/// <summary>
		/// Gets or sets the color theme.
		/// </summary>
		public ThemeColors Colors { get; set; }
		/// <summary>
		/// Gets or sets the font theme.
		/// </summary>
		public ThemeFonts Fonts { get; set; }
		/// <summary>
		/// Gets or sets a theme image.
		/// </summary>
		public ThemeImage[] Images { get; set; }
		/// <summary>
		/// Gets or sets a theme constant.
		/// </summary>
		public ThemeConstant[] Constants { get; set; }
	}
}
