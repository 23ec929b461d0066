namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify the horizontal alignment of the rendered report's page inside the viewer.
	/// </summary>
	public enum PageHorizontalAlignment
	{
		/// <summary>
		/// Specifies that the page is horizontally aligned to the left.
		/// </summary>
		Left,
		/// <summary>
		/// Specifies that the page is horizontally aligned to the center.
		/// </summary>
		Center,
		/// <summary>
		/// Specifies that the page is horizontally aligned to the right.
		/// </summary>
		Right
	}
}
