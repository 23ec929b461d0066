namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify the state of the viewer parameters panel.
	/// </summary>
	public enum ParametersPanelOpen
	{
		/// <summary>
		/// Specifies that the parameters panel is hidden by default.
		/// </summary>
		Auto,
		/// <summary>
		/// Specifies that the parameters panel is always displayed.
		/// </summary>
		Always
	}
}
