namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify viewer render format.
	/// </summary>
	public enum RenderFormat
	{
		/// <summary>
		/// Specifies a render format determined by the viewer according to the document content.
		/// </summary>
		Auto,
		/// <summary>
		/// Specifies an HTML rendering format.
		/// </summary>
		Html,
		/// <summary>
		/// Specifies an SVG rendering format.
		/// </summary>
		Svg
	}
}
