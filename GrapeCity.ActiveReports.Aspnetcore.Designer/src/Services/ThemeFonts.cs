using System;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Represents a font theme.
	/// </summary>
	[System.Obsolete]
	public sealed class ThemeFonts
	{
		/// <summary>
		/// Gets or sets a major theme font.
		/// </summary>
		public ThemeFont MajorFont { get; set; }
		/// <summary>
		/// Gets or sets a minor theme font.
		/// </summary>
		public ThemeFont MinorFont { get; set; }
	}
}
