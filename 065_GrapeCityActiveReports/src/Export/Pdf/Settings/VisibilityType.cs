namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// Defines visibility type for hidden or copy-protected objects in PDF.
	/// </summary>
	public enum VisibilityType
	{
		/// <summary>
		/// Will not be exported.
		/// </summary>
		Invisible,
		/// <summary>
		/// Export as XObject with text.
		/// </summary>
		Text,
		/// <summary>
		/// Export as XObject with image. Anchors/Actions work.
		/// </summary>
		Image,
		/// <summary>
		/// Export as XObject with text and image. Anchors/Actions are displayed but don't work.
		/// </summary>
		ImageText
	}

}
