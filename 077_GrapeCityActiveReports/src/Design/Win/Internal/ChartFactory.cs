/*
 * Creates bare chart definition objects for the builders: a named chart, a header/footer, a plot
 * area and three kinds of legend series. Each legend series gets its own new default legend style,
 * an empty title and null maximum height and width. Callers then set Mode and any field bindings
 * on the object returned.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	internal static class ChartFactory
	{
		public static Chart CreateChart(string name)
		{
			return new Chart
			{
				Name = name
			};
		}

		public static HeaderFooter CreateFooterHeader()
		{
			return new HeaderFooter();
		}

		public static PlotArea CreatePlotArea()
		{
			return new PlotArea();
		}

		public static ColorLegendSeries CreateColorLegendSeries()
		{
			return new ColorLegendSeries
			{
				Style = ChartStyleFactory.CreateDefaultLegendStyle(),
				Title = string.Empty,
				MaxHeight = null,
				MaxWidth = null
			};
		}

		public static ShapeLegendSeries CreateShapeLegendSeries()
		{
			return new ShapeLegendSeries
			{
				Style = ChartStyleFactory.CreateDefaultLegendStyle(),
				Title = string.Empty,
				MaxHeight = null,
				MaxWidth = null
			};
		}

		public static SizeLegendSeries CreateSizeLegendSeries()
		{
			return new SizeLegendSeries
			{
				Style = ChartStyleFactory.CreateDefaultLegendStyle(),
				Title = string.Empty,
				MaxHeight = null,
				MaxWidth = null
			};
		}
	}
}
