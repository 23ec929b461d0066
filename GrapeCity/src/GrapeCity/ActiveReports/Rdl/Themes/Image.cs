namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// An image of a theme.
	/// </summary>
	public sealed class Image
	{
		/// <summary>
		/// The name the report uses for the image.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The image's bytes.
		/// </summary>
		public byte[] ImageData { get; set; }

		/// <summary>
		/// The MIME type of the image's bytes (image/png ...).
		/// </summary>
		public string MIMEType { get; set; }
	}
}
