namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify the page view mode of the viewer.
	/// </summary>
	public enum PageViewMode
	{
		/// <summary>
		/// Specifies a standard page view mode.
		/// </summary>
		Standard,
		/// <summary>
		/// Specifies a view mode without paper.
		/// </summary>
		NoPaper
	}
}
