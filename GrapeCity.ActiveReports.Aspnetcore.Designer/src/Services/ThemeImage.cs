namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Represents a theme image.
	/// </summary>
	[System.Obsolete]
	public sealed class ThemeImage
	{
		/// <summary>
		/// Gets or sets the name of an image.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Gets or sets the MIME-type.
		/// </summary>
		public string MIMEType { get; set; }
		/// <summary>
		/// Gets or sets image data.
		/// </summary>
		public string ImageData { get; set; }
	}
}
