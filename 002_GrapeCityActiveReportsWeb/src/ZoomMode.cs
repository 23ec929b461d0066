namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify the viewer zoom mode.
	/// </summary>
	public enum ZoomMode
	{
		/// <summary>
		/// Specifies that the zoom level is set to fit the report's page width.
		/// </summary>
		FitToWidth,
		/// <summary>
		/// Specifies that the zoom level is set to fit the whole report's page.
		/// </summary>
		FitToPage
	}
}
