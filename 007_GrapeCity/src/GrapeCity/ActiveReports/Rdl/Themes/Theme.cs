namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// A report theme: the images a report refers to with the "theme" URI scheme.
	/// </summary>
	public sealed class Theme
	{
		/// <summary>
		/// The theme's images.
		/// </summary>
		public ImageCollection Images { get; } = new ImageCollection();

		/// <summary>
		/// True when the theme holds nothing.
		/// </summary>
		public bool IsEmpty => Images.Count == 0;
	}
}
