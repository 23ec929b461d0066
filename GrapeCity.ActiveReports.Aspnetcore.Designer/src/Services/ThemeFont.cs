namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Represents a theme font.
	/// </summary>
	[System.Obsolete]
	public sealed class ThemeFont
	{
		/// <summary>
		/// Gets or sets the font family.
		/// </summary>
		public string Family { get; set; }
		/// <summary>
		/// Gets or sets the font style.
		/// </summary>
		public string Style { get; set; }
		/// <summary>
		/// Gets or sets the font size.
		/// </summary>
		public string Size { get; set; }
		/// <summary>
		/// Gets or sets the font weight.
		/// </summary>
		public string Weight { get; set; }
	}
}
