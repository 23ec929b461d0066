namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify how the viewer displays the report's pages.
	/// </summary>
	public enum DisplayMode
	{
		/// <summary>
		/// Specifies that a single page is displayed at a time.
		/// </summary>
		Single,
		/// <summary>
		/// Specifies that pages are displayed continuously.
		/// </summary>
		Continuous
	}
}
