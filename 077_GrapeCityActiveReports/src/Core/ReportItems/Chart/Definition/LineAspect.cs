namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// How the lines of a plot are drawn (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls, and the chart wizard's template manager's).
	/// </summary>
	public enum LineAspect
	{
		Default, Line, Curve, Straight
	}
}
