/*
 * Creates the chart definition elements that the designer assembles. The chart component itself
 * comes from the base factory's component creation, the header, footer and plot area are plain new
 * objects, and each of the three legend series kinds is preset to the same default look.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal sealed class ChartElementsFactory : ReportItemFactory {

        public ChartElementsFactory(INameCreationService2 nameCreationService) : base(nameCreationService)
        {
        }

        /// <summary>
        /// Goes through the base CreateComponent with the chart type rather than a constructor,
        /// unlike the other elements here, and casts the result back to Chart.
        /// </summary>
        public GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart CreateChart()
        {
            return (GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart)CreateComponent(typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart));
        }

        /// <summary>
        /// Headers and footers share one type, so callers apply their own style and alignment
        /// afterwards.
        /// </summary>
        public HeaderFooter CreateFooterHeader()
        {
            return new HeaderFooter();
        }

        public PlotArea CreatePlotArea()
        {
            return new PlotArea();
        }

        /// <summary>
        /// Each legend series gets the default legend style, an empty title and no maximum width or
        /// height, so no size limit is set.
        /// </summary>
        public ColorLegendSeries CreateColorLegendSeries()
        {
            var series = new ColorLegendSeries();
            series.Style = DefaultChartStyles.CreateDefaultLegendStyle();
            series.Title = string.Empty;
            series.MaxHeight = null;
            series.MaxWidth = null;
            return series;
        }

        public ShapeLegendSeries CreateShapeLegendSeries()
        {
            var series = new ShapeLegendSeries();
            series.Style = DefaultChartStyles.CreateDefaultLegendStyle();
            series.Title = string.Empty;
            series.MaxHeight = null;
            series.MaxWidth = null;
            return series;
        }

        public SizeLegendSeries CreateSizeLegendSeries()
        {
            var series = new SizeLegendSeries();
            series.Style = DefaultChartStyles.CreateDefaultLegendStyle();
            series.Title = string.Empty;
            series.MaxHeight = null;
            series.MaxWidth = null;
            return series;
        }
    }
}
