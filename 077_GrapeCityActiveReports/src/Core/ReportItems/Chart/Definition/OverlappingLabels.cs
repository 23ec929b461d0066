namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// What an axis does with labels that overlap (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls, and the chart wizard's template manager's).
	/// </summary>
	public enum OverlappingLabels
	{
		Allow, Show, Hide, RotateLabels, Off, NoOverlay
	}
}
