/*
 * Creates the chart and its parts for the chart builders. Only the chart goes through the base
 * class's CreateComponent, which was handed the settings' name creation service. Plot areas,
 * header/footers and the three legend series kinds are constructed directly.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    internal sealed class ChartElementsFactory : ComponentFactoryBase
    {
        private ConverterSettings _converterSettings;

        public ChartElementsFactory(ConverterSettings converterSettings) : base(converterSettings.NameCreationService)
        {
            _converterSettings = converterSettings;
        }

        public Chart CreateChart()
        {
            return (Chart)CreateComponent(typeof(Chart));
        }

        public HeaderFooter CreateFooterHeader()
        {
            return new HeaderFooter();
        }

        public PlotArea CreatePlotArea()
        {
            return new PlotArea();
        }

        public ColorLegendSeries CreateColorLegendSeries()
        {
            // Every legend series starts with a new default legend style, an empty title and no
            // maximum height or width; the color, shape and size variants differ only in type.
            return new ColorLegendSeries
            {
                Style = DefaultStyles.CreateDefaultLegendStyle(),
                Title = string.Empty,
                MaxHeight = null,
                MaxWidth = null,
            };
        }

        public ShapeLegendSeries CreateShapeLegendSeries()
        {
            return new ShapeLegendSeries
            {
                Style = DefaultStyles.CreateDefaultLegendStyle(),
                Title = string.Empty,
                MaxHeight = null,
                MaxWidth = null,
            };
        }

        public SizeLegendSeries CreateSizeLegendSeries()
        {
            return new SizeLegendSeries
            {
                Style = DefaultStyles.CreateDefaultLegendStyle(),
                Title = string.Empty,
                MaxHeight = null,
                MaxWidth = null,
            };
        }
    }
}
