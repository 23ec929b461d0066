namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// Where the tick marks of an axis stand (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public enum TickMark
	{
		None, Inside, Outside, Cross
	}
}
