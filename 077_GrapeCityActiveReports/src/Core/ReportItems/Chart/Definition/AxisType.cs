namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// Which dimension an axis shows (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls, and the chart wizard's template manager's).
	/// </summary>
	public enum AxisType
	{
		X, Y
	}
}
