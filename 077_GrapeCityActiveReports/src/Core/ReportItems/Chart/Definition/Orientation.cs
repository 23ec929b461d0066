namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The direction of a legend (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls).
	/// </summary>
	public enum Orientation
	{
		Horizontal, Vertical
	}
}
