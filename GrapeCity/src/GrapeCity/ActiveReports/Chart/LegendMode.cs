namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// What a series puts in the legend: one item for the series, one per point, or the chart
	/// type's own choice.
	/// </summary>
	public enum LegendMode
	{
		Auto,
		Series,
		Points
	}
}
