namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Defines the values that specify the viewer rendering mode.
	/// </summary>
	public enum RenderMode
	{
		/// <summary>
		/// Specifies a paginated mode of viewer rendering.
		/// </summary>
		Paginated,
		/// <summary>
		/// Specifies a galley mode of viewer rendering.
		/// </summary>
		Galley
	}
}
