namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify the viewer parameters panel location.
	/// </summary>
	public enum ParametersPanelLocation
	{
		/// <summary>
		/// Specifies the default location of the parameters panel, that is the left side of the viewer.
		/// </summary>
		Default,
		/// <summary>
		/// Specifies that the parameters panel is located at the top of the viewer.
		/// </summary>
		Top
	}
}
