using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition
{
	/// <summary>
	/// A plot of a chart: its type and settings, its category and series groupings, its data series and its legend
	/// series (chart definition model; declared nowhere in the tree, members from the RPX importer's and the AI chart
	/// builders' calls).
	/// </summary>
	public class Plot
	{
		public string Name { get; set; } = string.Empty;
		public PlotType Type { get; set; }
		public PlotConfig Config { get; set; } = new PlotConfig();
		public string DataElementName { get; set; }
		public string DataCollectionName { get; set; }
		public List<CategoryGrouping> CategoryGroupings { get; set; } = new List<CategoryGrouping>();
		public List<SeriesGrouping> SeriesGroupings { get; set; } = new List<SeriesGrouping>();
		public List<DataSeries> DataSeries { get; set; } = new List<DataSeries>();
		public ColorLegendSeries ColorSeries { get; set; } = new ColorLegendSeries();
		public ShapeLegendSeries ShapeSeries { get; set; } = new ShapeLegendSeries();
		public SizeLegendSeries SizeSeries { get; set; } = new SizeLegendSeries();

		/// <summary>
		/// The legend series that the plot's type can show: every plot a colour legend, the point plots a shape
		/// legend too, and the bubble plots a size legend.
		/// </summary>
		public IEnumerable<LegendType> SupportedLegends
		{
			get
			{
				yield return LegendType.Color;
				switch (Type)
				{
					case PlotType.Scatter:
					case PlotType.XYScatter:
					case PlotType.Bubble:
					case PlotType.XYBubble:
						yield return LegendType.Shape;
						break;
				}
				if (Type == PlotType.Bubble || Type == PlotType.XYBubble)
					yield return LegendType.Size;
			}
		}
	}
}
