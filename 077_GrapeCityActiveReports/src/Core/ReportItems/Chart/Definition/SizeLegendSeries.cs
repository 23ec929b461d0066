
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// The size legend series of a plot (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart builders' calls; RangeOptions from the page designer's).
	/// </summary>
	public class SizeLegendSeries : LegendSeries
	{
		/// <summary>
		/// The ranges the size legend shows, in order (the page designer's range option collection edits this list).
		/// </summary>
		public System.Collections.Generic.List<LegendRangeOption> RangeOptions { get; } = new System.Collections.Generic.List<LegendRangeOption>();
	}
}
