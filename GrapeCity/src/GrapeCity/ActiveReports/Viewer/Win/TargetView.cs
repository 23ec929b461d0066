namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Specifies the view of the viewer.
	/// </summary>
	public enum TargetView
	{
		/// <summary>
		/// Primary view.
		/// </summary>
		Primary,

		/// <summary>
		/// Secondary view.
		/// </summary>
		Secondary
	}
}
