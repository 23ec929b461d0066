namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// What a legend series lists (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls, and the chart wizard's template manager's).
	/// </summary>
	public enum LegendMode
	{
		Category, SeriesGroups, SeriesGroupings, Values, Visualization, Static, Native, Custom, Stacked, NonStacked, None, Series, ManySeries, Gauge
	}
}
