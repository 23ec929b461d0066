/*
 * Builds a chart report item from the wizard's chart model, either to insert into a report or to
 * show as a preview. Both paths create a template context for the chosen plot type. They pass the
 * same chart and context through the plot, axes, plot area, header and footer, template, layout,
 * legend and custom-settings steps in a fixed order, so each step sees what earlier ones added.
 * Build also places and sizes the chart and applies the model's root style. BuildPreview instead
 * takes a fixed size and an optional style with a custom palette.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

internal class ChartBuilder : ReportItemBuilder
{
	/// <summary>
	/// Creates the chart and its parts with names from the given naming service. It is passed to
	/// the axis, plot-area, header and footer, and legend steps.
	/// </summary>
	private ChartElementsFactory _chartElementsFactory;

	private ChartDataRegion _model;

	public ChartBuilder(ChartDataRegion model, NameCreationService2 nameCreationService)
	{
		_model = model;
		_chartElementsFactory = new ChartElementsFactory(nameCreationService);
	}

	/// <summary>
	/// The top offset depends on the report type and page settings. The left offset takes no
	/// inputs.
	/// </summary>
	private void SetDefaultLocation(Chart chart)
	{
		chart.Top = LengthUnitConverter.ConvertToGlobalUnits(ReportLayoutHelper.CalculateTopOffset(_model.ReportType, _model.PageSettings));
		chart.Left = LengthUnitConverter.ConvertToGlobalUnits(ReportLayoutHelper.CalculateLeftOffset());
	}

	/// <summary>
	/// A missing location falls back to the default offsets. A given location is converted to
	/// global units unchanged.
	/// </summary>
	private void SetLocation(Chart chart, DesignPoint? location)
	{
		if (!location.HasValue)
		{
			SetDefaultLocation(chart);
			return;
		}
		chart.Top = LengthUnitConverter.ConvertToGlobalUnits(location.Value.Top);
		chart.Left = LengthUnitConverter.ConvertToGlobalUnits(location.Value.Left);
	}

	/// <summary>
	/// Width and height come from ChartSizeCalculator. When useDefaultSize is false the height
	/// depends on chart.Top, so the location must be set before this call.
	/// </summary>
	private void SetSize(Report report, Chart chart, DesignSize? size, bool useDefaultSize = false)
	{
		(Length, Length) tuple = ChartSizeCalculator.CalculateChartSize(report, size, useDefaultSize, _model.PageSettings, _model.ReportType, chart);
		chart.Width = LengthUnitConverter.ConvertToGlobalUnits(tuple.Item1);
		chart.Height = LengthUnitConverter.ConvertToGlobalUnits(tuple.Item2);
	}

	private void SetDataProperties(Chart chart)
	{
		((DataRegion)chart).DataSetName = _model?.DataSetName;
	}

	private void ApplyStyleToChart(Chart chart)
	{
		StyleNode stylesRootNode = _model.StylesRootNode;
		if (stylesRootNode != null)
		{
			stylesRootNode.ApplyStyle(chart);
		}
	}

	private void ApplyCustomSettings(ChartTemplateContext template)
	{
		new ChartTemplateBuilder(_model, template).Build();
	}

	private DvChartTemplateType GetPlotType()
	{
		// A percentage-stack layout swaps Bar, Column, Spiral and Polar for their percent
		// variants, and other types pass through unchanged. A null model or null series settings
		// fails this comparison, so a null model ends at the Column fallback below.
		if (_model?.SeriesSettings?.LayoutType == global::GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart.LayoutType.PercentageStack)
		{
			return _model.PlotType switch
			{
				DvChartTemplateType.Bar => DvChartTemplateType.BarPercent, 
				DvChartTemplateType.Column => DvChartTemplateType.ColumnPercent, 
				DvChartTemplateType.Spiral => DvChartTemplateType.SpiralPercent, 
				DvChartTemplateType.Polar => DvChartTemplateType.PolarPercent, 
				_ => _model.PlotType, 
			};
		}
		return _model?.PlotType ?? DvChartTemplateType.Column;
	}

	public override ReportItem Build(Report report, ReportItemCreationArgs2 settings = null)
	{
		// An item passed in settings is reused and filled in. Otherwise a new chart is made.
		Chart chart = (settings?.Item as Chart) ?? _chartElementsFactory.CreateChart();
		SetLocation(chart, settings?.Location);
		DvChartTemplateType plotType = GetPlotType();
		ChartTemplateContext chartTemplateContext = TemplateManager.CreateContext(chart, plotType);
		// Plots must be added before axes, because the axis titles and plot bindings read the
		// template plot's series, groupings and name.
		ChartPlotBuilder.AddPlots(chart, chartTemplateContext, _model);
		ChartAxesBuilder.AddAxes(chart, chartTemplateContext, _chartElementsFactory);
		// Ensures a plot area exists even when the template has no axes.
		ChartBarBuilder.AddBar(chart, chartTemplateContext, _chartElementsFactory);
		ChartHeaderFooterBuilder.AddFooter(chart, _chartElementsFactory);
		ChartHeaderFooterBuilder.AddHeader(chart, _model.DataSetName, _chartElementsFactory);
		// Any settings object switches to default-size mode, which uses settings.Size for each
		// dimension that is positive. Without settings, the chart fills the workspace width and
		// the height below its top.
		SetSize(report, chart, settings?.Size, settings != null);
		SetDataProperties(chart);
		TemplateManager.ApplyTemplate(chart, chartTemplateContext.Plot, chartTemplateContext.AxisX, chartTemplateContext.AxisY, plotType, null);
		SeriesGroupingFactory.SetLayoutType(chartTemplateContext.Plot, _model);
		ChartLegendBuilder.AddLegends(chartTemplateContext, _model, _chartElementsFactory);
		ApplyCustomSettings(chartTemplateContext);
		// The root style is applied last, after the template and custom settings.
		ApplyStyleToChart(chart);
		return chart;
	}

	/// <summary>
	/// Returns the chart untouched for a null style. Otherwise it sets the style, switches the
	/// palette to Custom and replaces the custom palette with the given colours in order.
	/// </summary>
	public static Chart ApplyCustomPalette(Style chartStyle, string[] customPalette, Chart chart)
	{
		if (chartStyle == null)
		{
			return chart;
		}
		((ReportItem)chart).Style = chartStyle;
		chart.Palette = ChartPalette.Custom;
		chart.CustomPalette.Clear();
		string[] array = customPalette;
		foreach (var c in array)
		{
			chart.CustomPalette.Add(c);
		}
		return chart;
	}

	public Chart BuildPreview(Style chartStyle, string[] customPalette, DesignSize size)
	{
		// A preview chart gets its size directly and skips location, report-based sizing and the
		// model's root style.
		Chart chart = new Chart
		{
			Width = size.Width,
			Height = size.Height
		};
		if (chartStyle != null)
		{
			ApplyCustomPalette(chartStyle, customPalette, chart);
		}
		DvChartTemplateType plotType = GetPlotType();
		ChartTemplateContext chartTemplateContext = TemplateManager.CreateContext(chart, plotType);
		ChartPlotBuilder.AddPlots(chart, chartTemplateContext, _model);
		ChartAxesBuilder.AddAxes(chart, chartTemplateContext, _chartElementsFactory);
		ChartBarBuilder.AddBar(chart, chartTemplateContext, _chartElementsFactory);
		ChartHeaderFooterBuilder.AddFooter(chart, _chartElementsFactory);
		ChartHeaderFooterBuilder.AddHeader(chart, _model?.DataSetName, _chartElementsFactory);
		SetDataProperties(chart);
		TemplateManager.ApplyTemplate(chart, chartTemplateContext.Plot, chartTemplateContext.AxisX, chartTemplateContext.AxisY, plotType, null);
		SeriesGroupingFactory.SetLayoutType(chartTemplateContext.Plot, _model);
		ChartLegendBuilder.AddLegends(chartTemplateContext, _model, _chartElementsFactory);
		ApplyCustomSettings(chartTemplateContext);
		return chart;
	}
}
