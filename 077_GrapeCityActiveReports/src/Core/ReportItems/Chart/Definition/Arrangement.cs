namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// How the series of a plot are arranged (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public enum Arrangement
	{
		Clustered, Stacked, SideBySide, Cluster, Stack
	}
}
