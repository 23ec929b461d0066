namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The side of the chart or chart area that a title or legend is docked to.
	/// </summary>
	public enum DockType
	{
		Top,
		Bottom,
		Left,
		Right
	}
}
