/*
 * Builds the chart definition objects that the chart wizard puts together. The chart itself goes
 * through the base factory's CreateComponent, using the name creation service given to the
 * constructor. The header, footer, plot area and legend series are constructed directly.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core
{
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
	internal sealed class ChartElementsFactory : BaseElementsFactory
	{
		public ChartElementsFactory(IReportWizardNameCreationService nameCreationService) : base(nameCreationService)
		{
		}

		public Chart CreateChart()
		{
			// The cast throws if the base factory returns something other than a Chart.
			return (Chart) CreateComponent(typeof (Chart));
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
			// All three legend factories set the same defaults: a style from
			// CreateDefaultLegendStyle, an empty title, and no maximum height or width. Mode and
			// Field are left for ChartLegends to set.
			var colorLegendSeries = new ColorLegendSeries
			{
				Style = ChartStyles.CreateDefaultLegendStyle(),
				Title = string.Empty,
				MaxHeight = null,
				MaxWidth = null
			};
			return colorLegendSeries;
		}

		public ShapeLegendSeries CreateShapeLegendSeries()
		{
			var shapeLegendSeries = new ShapeLegendSeries
			{
				Style = ChartStyles.CreateDefaultLegendStyle(),
				Title = string.Empty,
				MaxHeight = null,
				MaxWidth = null
			};
			return shapeLegendSeries;
		}

		public SizeLegendSeries CreateSizeLegendSeries()
		{
			var sizeLegendSeries = new SizeLegendSeries
			{
				Style = ChartStyles.CreateDefaultLegendStyle(),
				Title = string.Empty,
				MaxHeight = null,
				MaxWidth = null
			};
			return sizeLegendSeries;
		}
	}
}
