namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates designer modes.
	/// </summary>
	public enum DesignMode
	{
		/// <summary>
		/// Standard design-time experience
		/// </summary>
		Standard = 0,
		/// <summary>
		/// Split design-time experience
		/// </summary>
		MultiSection = 1,
		/// <summary>
		/// Dashboard design-time experience
		/// </summary>
		Dashboard = 2,
	}

}
