namespace GrapeCity.ActiveReports.Viewer.Win
{
	/// <summary>
	/// Specifies whether to refer to the primary or the secondary viewer of the toolbar.
	/// </summary>
	public enum TargetView
	{
		/// <summary>
		/// Primary viewer.
		/// </summary>
		Primary,
		/// <summary>
		/// Secondary viewer.
		/// </summary>
		Secondary
	}
}
