/*
 * Turns the chart wizard's model into a report Chart, either for insertion into a report through
 * Build or as a sized preview through BuildPreview. Both paths pick a plot template type from the
 * model and create a template context for the chart. They then pass chart and template to static
 * helpers that add plots, axes, plot area, footer and header, apply the template, and add series
 * layout, legends and custom settings. The model and element factory are fields shared by every
 * step. Build also positions and sizes the chart and applies the model's style root, while
 * BuildPreview takes its size and optional style and palette from the caller.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots.ChartSettingsBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Settings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

    internal class ChartBuilder : ReportItemBuilderBase
    {
        /// <summary>
        /// Passed to the axis, bar, section and legend helpers, so their new elements come from the
        /// factory built on the injected name creation service.
        /// </summary>
        private ChartElementsFactory _chartElementsFactory;
        private ChartWizardModel _model;

        public ChartBuilder(ChartWizardModel model, IReportWizardNameCreationService nameCreationService)
        {
            _model = model;
            _chartElementsFactory = new ChartElementsFactory(nameCreationService);
        }

        /// <summary>
        /// Used when no location is given: top comes from the report type and page settings, left
        /// from a fixed helper offset, and both are converted to global units.
        /// </summary>
        private void SetDefaultLocation(Chart chart)
        {
            chart.Top = UnitConverter.ConvertToGlobalUnits(ReportHelpers.CalculateTopOffset(_model.ReportType, _model.PageSettings));
            chart.Left = UnitConverter.ConvertToGlobalUnits(ReportHelpers.CalculateLeftOffset());
        }

        private void SetLocation(Chart chart, DesignPoint? location)
        {
            // A null location falls back to the default offsets; otherwise the given top and left
            // are converted as they are.
            if (location == null)
            {
                SetDefaultLocation(chart);
                return;
            }

            chart.Top = UnitConverter.ConvertToGlobalUnits(location.Value.Top);
            chart.Left = UnitConverter.ConvertToGlobalUnits(location.Value.Left);
        }

        /// <summary>
        /// In the workspace path the height is measured from chart.Top, so the location must
        /// already be set before this runs.
        /// </summary>
        private void SetSize(Report report, Chart chart, DesignSize? size, bool useDefaultSize = false)
        {
            var result = ChartHelpers.CalculateChartSize(report, size, useDefaultSize, _model.PageSettings, _model.ReportType, chart);

            chart.Width = UnitConverter.ConvertToGlobalUnits(result.width);
            chart.Height = UnitConverter.ConvertToGlobalUnits(result.height);
        }
        
        private void SetDataProperties(Chart chart)
        {
            // A null model leaves the data set name null.
            chart.DataSetName = _model?.DataSetName;
        }

        private void ApplyStyleToChart(Chart chart)
        {
            var styleNode = _model.StylesRootNode;
            // A model without a style root leaves the chart's style unchanged.
            styleNode?.ApplyStyle(chart);
        }

        private void ApplyCustomSettings(ChartTemplateContext template)
        {
            // Called last among the template steps in both build paths, after the template is
            // applied and legends are added.
            IChartSettingsBuilder customSettingsBuilder = new CustomChartSettingsBuilder(_model, template);
            customSettingsBuilder.Build();
        }

        /// <summary>
        /// Percentage-stacked layouts swap the four stackable plot types for their percent
        /// variants: Column with PercentageStack yields ColumnPercent, while Line keeps Line. Any
        /// other layout returns the model's plot type, and a null model gives Column.
        /// </summary>
        private DvChartTemplateType GetPlotType() 
        { 
            return _model?.SeriesSettings?.LayoutType != LayoutType.PercentageStack 
                ? _model?.PlotType ?? DvChartTemplateType.Column 
                : _model.PlotType switch
                {
                    DvChartTemplateType.Bar => DvChartTemplateType.BarPercent,
                    DvChartTemplateType.Column => DvChartTemplateType.ColumnPercent,
                    DvChartTemplateType.Spiral => DvChartTemplateType.SpiralPercent,
                    DvChartTemplateType.Polar => DvChartTemplateType.PolarPercent,
                    _ => _model.PlotType,
                };
        }

        public override ReportItem Build(Report report, ReportItemWizardSettings settings = null)
        {
            // An item passed in the settings is reused and rebuilt in place; otherwise the factory
            // creates a new chart.
            var chart = settings?.Item as Chart ?? _chartElementsFactory.CreateChart();
            SetLocation(chart, settings?.Location);

            // The same plot type drives both template creation and template application, so it is
            // computed once.
            DvChartTemplateType plotType = GetPlotType();
            var template = TemplateManager.CreateContext(chart, plotType);
            // Plots come first because the axes read the template plot's name, series and category
            // groupings.
            ChartPlots.AddPlots(chart, template, _model);
            ChartAxes.AddAxes(chart, template, _chartElementsFactory);
            ChartBar.AddBar(chart, template, _chartElementsFactory);
            ChartSections.AddFooter(chart, _chartElementsFactory);
            ChartSections.AddHeader(chart, _model.DataSetName, _chartElementsFactory);
            // When settings are present, the given size is used and zero or negative sides are
            // replaced by defaults. Without settings, the chart spans the workspace width and the
            // workspace height, which is reduced by its top for page reports.
            SetSize(report, chart, settings?.Size, useDefaultSize: settings != null);
            SetDataProperties(chart);
            TemplateManager.ApplyTemplate(chart, template.Plot, template.AxisX, template.AxisY, plotType);
            ChartPlotSeries.SetLayoutType(template.Plot, _model);
            ChartLegends.AddLegends(template, _model, _chartElementsFactory);
            ApplyCustomSettings(template);
            // Style is applied after every element has been added.
            ApplyStyleToChart(chart);
            return chart;
        }

        /// <summary>
        /// A null style returns the chart untouched. Otherwise the style is set, the palette is
        /// switched to Custom, and any existing custom colours are replaced by the given ones in
        /// order.
        /// </summary>
        public static Chart ApplyCustomPalette(Style chartStyle, string[] customPalette, Chart chart)
        {
            if (chartStyle == null)
            {
                return chart;
            }

            chart.Style = chartStyle;
            chart.Palette = ChartPalette.Custom;
            chart.CustomPalette.Clear();

            foreach (var color in customPalette)
            {
                chart.CustomPalette.Add(color);
            }

            return chart;
        }

        public Chart BuildPreview(Style chartStyle, string[] customPalette, DesignSize size)
        {
            // The preview takes its size directly from the caller, with no location and no
            // workspace sizing.
            Chart chart = new()
            {
                Width = size.Width,
                Height = size.Height,
            };

            if (chartStyle != null)
            {
                ApplyCustomPalette(chartStyle, customPalette, chart);
            }

            var plotType = GetPlotType();
            var template = TemplateManager.CreateContext(chart, plotType);
            ChartPlots.AddPlots(chart, template, _model);
            ChartAxes.AddAxes(chart, template, _chartElementsFactory);
            ChartBar.AddBar(chart, template, _chartElementsFactory);
            ChartSections.AddFooter(chart, _chartElementsFactory);
            ChartSections.AddHeader(chart, _model?.DataSetName, _chartElementsFactory);
            SetDataProperties(chart);
            TemplateManager.ApplyTemplate(chart, template.Plot, template.AxisX, template.AxisY, plotType);
            ChartPlotSeries.SetLayoutType(template.Plot, _model);
            ChartLegends.AddLegends(template, _model, _chartElementsFactory);
            // No model style root is applied here; the preview's look comes only from the style
            // and palette passed in.
            ApplyCustomSettings(template);

            return chart;
        }
    }
}
