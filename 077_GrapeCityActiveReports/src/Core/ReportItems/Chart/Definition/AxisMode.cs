namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The coordinate system of a plot (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls, and the chart wizard's template manager's).
	/// </summary>
	public enum AxisMode
	{
		Cartesian, Radial, None, RadarValueRange, Polygon
	}
}
