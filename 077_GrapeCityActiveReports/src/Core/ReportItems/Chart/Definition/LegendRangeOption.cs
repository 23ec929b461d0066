
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// One range of a size legend: the upper bound of the range and its caption (chart definition model; declared nowhere in the tree, members from the page designer's range option designer and design-time legend calls).
	/// </summary>
	public class LegendRangeOption
	{
		public double To { get; set; }
		public string Title { get; set; }
	}
}
