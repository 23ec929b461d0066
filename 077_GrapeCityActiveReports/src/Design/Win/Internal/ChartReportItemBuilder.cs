/*
 * Builds a chart report item from wizard chart settings, either for insertion into a report
 * (Build) or as a preview (BuildPreview). Both run the same steps over one shared template
 * context: resolve the plot type, create the context, add plots, axes, plot area, footer and
 * header, apply the template, set the layout type, add legends, then apply custom settings through
 * ChartTemplateResolver. The steps run in order because later ones read what earlier ones wrote
 * into the context and chart. Build also positions and sizes the chart against the report and
 * applies the settings' style tree last. The preview instead takes its style, palette and size
 * directly.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
	using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
	using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.PageReportModel;
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
	using Style = GrapeCity.ActiveReports.PageReportModel.Style;
	internal class ChartReportItemBuilder : IReportItemBuilder
	{
		public ChartReportItemBuilder(ChartSettings settings)
		{
			this.chartSettings = settings;
		}

		private void SetDefaultLocation(Chart chart)
		{
			// The top offset depends on report type and page settings, so chartSettings must be
			// non-null here.
			chart.Top = LengthUnitConverter.ConvertToGlobalUnits(ReportLayoutHelper.CalculateTopOffset(this.chartSettings.ReportType, this.chartSettings.PageSettings));
			chart.Left = LengthUnitConverter.ConvertToGlobalUnits(ReportLayoutHelper.CalculateLeftOffset());
		}

		private void SetLocation(Chart chart, DesignPoint? location)
		{
			// A null location falls back to offsets computed from the report layout.
			if (location == null)
			{
				this.SetDefaultLocation(chart);
			}
			else
			{
				chart.Top = LengthUnitConverter.ConvertToGlobalUnits(location.Value.Top);
				chart.Left = LengthUnitConverter.ConvertToGlobalUnits(location.Value.Left);
			}
		}

		/// <summary>
		/// Build passes true whenever it got a request, so the requested size (or its defaults)
		/// wins over the report workspace size.
		/// </summary>
		private void SetSize(Report report, Chart chart, DesignSize? size, bool useRequestedSize = false)
		{
			(Length x, Length y) = ChartSizeCalculator.CalculateChartSize(report, size, useRequestedSize, this.chartSettings.PageSettings, this.chartSettings.ReportType, chart);
			chart.Width = LengthUnitConverter.ConvertToGlobalUnits(x);
			chart.Height = LengthUnitConverter.ConvertToGlobalUnits(y);
		}

		private void SetDataProperties(Chart chart)
		{
			chart.DataSetName = this.chartSettings?.DataSetName;
		}

		private void ApplyStyleToChart(Chart chart)
		{
			IStyleNode tmpVar = this.chartSettings.StylesRootNode;
			if (tmpVar != null)
			{
				tmpVar.ApplyStyle(chart);
			}
		}

		private Chart CreateChart()
		{
			// Always names the chart with the ReportDefaults chart name followed by "1", whatever
			// charts already exist.
			return ChartFactory.CreateChart(string.Format("{0}{1}", ReportDefaults.ChartName, 1));
		}

		private void ApplyCustomSettings(ChartTemplateContext context)
		{
			ChartTemplateResolver resolver = new ChartTemplateResolver(this.chartSettings, context);
			resolver.Build();
		}

		private DvChartTemplateType GetPlotType()
		{
			DvChartTemplateType dvChartTemplateType;
			// Percentage-stack layout maps Bar, Column, Spiral and Polar to their percent
			// variants; for example, Column becomes ColumnPercent. Other types and layouts keep
			// the settings' type. Null settings skip this branch and default to Column.
			if (this.chartSettings?.SeriesSettings?.LayoutType != LayoutType.PercentageStack)
			{
				DvChartTemplateType? task = this.chartSettings?.PlotType;
				dvChartTemplateType = task ?? DvChartTemplateType.Column;
			}
			else
			{
				DvChartTemplateType plotType = this.chartSettings.PlotType;
				DvChartTemplateType task;
				switch (plotType)
				{
					case DvChartTemplateType.Bar:
						task = DvChartTemplateType.BarPercent;
						break;
					
					case DvChartTemplateType.Column:
						task = DvChartTemplateType.ColumnPercent;
						break;
					
					case DvChartTemplateType.Spiral:
						task = DvChartTemplateType.SpiralPercent;
						break;
					
					case DvChartTemplateType.Polar:
						task = DvChartTemplateType.PolarPercent;
						break;
					
					default:
						task = this.chartSettings.PlotType;
						break;
				}

				dvChartTemplateType = task;
			}

			return dvChartTemplateType;
		}

		public ReportItem Build(Report report, ItemCreationRequest request = null)
		{
			// A chart supplied in the request is reused and filled in; otherwise a new one is
			// created.
			Chart chart = ((request != null ? request.Item : null) as Chart) ?? this.CreateChart();
			this.SetLocation(chart, request?.Location);
			DvChartTemplateType plotType = this.GetPlotType();
			ChartTemplateContext chartTemplateContext = TemplateManager.CreateContext(chart, plotType);

			// plots
			ChartPlotBuilder.AddPlots(chart, chartTemplateContext, this.chartSettings);

			// axes
			ChartAxisBuilder.AddAxes(chart, chartTemplateContext);

			// bar
			PlotAreaBuilder.AddBar(chart, chartTemplateContext);

			// footer
			ChartHeaderFooterBuilder.AddFooter(chart);

			// header
			ChartHeaderFooterBuilder.AddHeader(chart, this.chartSettings.DataSetName);

			// Fit the size according to report size and preferences
			this.SetSize(report, chart, request?.Size, request != null);

			// A null chartSettings leaves DataSetName null; AddHeader above, however, already
			// dereferenced the settings.
			this.SetDataProperties(chart);

			// apply template types
			TemplateManager.ApplyTemplate(chart, chartTemplateContext.Plot, chartTemplateContext.AxisX, chartTemplateContext.AxisY, plotType, null);
			SeriesGroupingFactory.SetLayoutType(chartTemplateContext.Plot, this.chartSettings);

			// legends
			ChartLegendBuilder.AddLegends(chartTemplateContext, this.chartSettings);

			// The resolver runs after templates and legends, so anything it writes to the context
			// replaces values set by earlier steps.
			this.ApplyCustomSettings(chartTemplateContext);
			// The style tree is applied last, and only when StylesRootNode is set.
			this.ApplyStyleToChart(chart);

			return chart;
		}

		public Chart BuildPreview(Style style, string[] palette, DesignSize size)
		{
			Chart chart = new Chart()
			{
				Style = style,
				Palette = ChartPalette.Custom,
				Width = size.Width,
				Height = size.Height
			};
			// The custom palette is cleared and then filled in array order, so the preview uses
			// exactly the given colors.
			chart.CustomPalette.Clear();
			string[] array = palette;
			foreach (string s in array)
			{
				chart.CustomPalette.Add(s);
			}

			DvChartTemplateType plotType = this.GetPlotType();
			ChartTemplateContext chartTemplateContext = TemplateManager.CreateContext(chart, plotType);

			// plots
			ChartPlotBuilder.AddPlots(chart, chartTemplateContext, this.chartSettings);

			// axes
			ChartAxisBuilder.AddAxes(chart, chartTemplateContext);

			// bar
			PlotAreaBuilder.AddBar(chart, chartTemplateContext);

			// footer
			ChartHeaderFooterBuilder.AddFooter(chart);

			// header
			ChartHeaderFooterBuilder.AddHeader(chart, this.chartSettings?.DataSetName);

			// Unlike Build, the preview is not positioned or sized against a report and no style
			// tree is applied; its size comes from the argument.
			this.SetDataProperties(chart);

			// apply template types
			TemplateManager.ApplyTemplate(chart, chartTemplateContext.Plot, chartTemplateContext.AxisX, chartTemplateContext.AxisY, plotType, null);
			SeriesGroupingFactory.SetLayoutType(chartTemplateContext.Plot, this.chartSettings);

			// legends
			ChartLegendBuilder.AddLegends(chartTemplateContext, this.chartSettings);

			this.ApplyCustomSettings(chartTemplateContext);

			return chart;
		}

		/// <summary>
		/// Settings given at construction and read by every step. Build requires them non-null,
		/// while GetPlotType and SetDataProperties tolerate null.
		/// </summary>
		private ChartSettings chartSettings;
	}
}
