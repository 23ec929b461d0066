/*
 * Turns one chart definition into a configured chart report item. BuildReportItem creates the
 * chart and builds a shared build context for its chart type. It then passes chart and context
 * through the plot, axis, plot-area, header/footer, size, data set, template, layout, legend and
 * custom-settings steps in a fixed order. Later steps read what earlier ones put in the context,
 * such as the plot the axes bind to. The custom settings run last, so nothing else in this method
 * overwrites them.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.PlotBuilder;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.ChartTemplateApplier;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.SeriesBuilder;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.AxisBuilder;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.PlotAreaInitializer;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.HeaderFooterBuilder;
using static GrapeCity.ActiveReports.Design.AI.Reporting.Charts.LegendBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    internal sealed class ChartReportItemBuilder
    {
        private readonly ConverterSettings _converterSettings;
        private readonly ChartDefinition _model;
        private readonly ChartElementsFactory _chartElementsFactory;

        public ChartReportItemBuilder(ChartDefinition model, ConverterSettings converterSettings)
        {
            // Both arguments are required; a null throws ArgumentNullException before any factory
            // is made.
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _converterSettings = converterSettings ?? throw new ArgumentNullException(nameof(converterSettings));

            _chartElementsFactory = new ChartElementsFactory(converterSettings);
        }

        private void SetDefaultLocation(Chart chart)
        {
            // A zero inch length is still converted, so the position is stored in the report's
            // measurement unit.
            chart.Top = UnitConverter.ConvertToUnit(new Length(0, Length.Unit.Inches), _converterSettings.MeasurementUnits);
            chart.Left = UnitConverter.ConvertToUnit(new Length(0, Length.Unit.Inches), _converterSettings.MeasurementUnits);
        }

        private void SetSize(Chart chart)
        {
            var size = _converterSettings.ComponentSize;
            // Width and height come from the same check: a missing or invalid size falls back to
            // both defaults, never mixing one given value with one default value.
            var width = size != null && size.IsValid ? size.Width : ReportDefaults.DefaultChartWidth;
            var height = size != null && size.IsValid ? size.Height : ReportDefaults.DefaultChartHeight;
            chart.Width = UnitConverter.ConvertToUnit(width, _converterSettings.MeasurementUnits);
            chart.Height = UnitConverter.ConvertToUnit(height, _converterSettings.MeasurementUnits);
        }

        private void SetDataProperties(Chart chart)
        {
            chart.DataSetName = _converterSettings.DataSetName;
        }

        private void ApplyCustomSettings(ChartBuildContext template)
        {
            ((IModelFactory)new ChartTemplateBuilder(_model, template, _converterSettings)).Build();
        }

        public PageReportModel.ReportItem BuildReportItem()
        {
            var chart = _chartElementsFactory.CreateChart();
            SetDefaultLocation(chart);

            var chartType = _model.ChartType;
            var template = CreateContext(chart, chartType);

            // Plots go first because AddAxes binds each axis to the name of template.Plot.
            AddPlots(chart, template, _model, _converterSettings);
            AddAxes(chart, template, _chartElementsFactory);
            // AddAxes creates a plot area only when an axis exists; this call makes sure the chart
            // has one afterwards either way.
            AddBar(chart, template, _chartElementsFactory);
            chart.AddFooter(_chartElementsFactory);
            chart.AddHeader(_converterSettings.DataSetName, _chartElementsFactory);
            SetSize(chart);
            SetDataProperties(chart);
            ApplyTemplate(chart, template.Plot, template.AxisX, template.AxisY, chartType);

            SetLayoutType(template.Plot, _model);
            template.AddLegends(_model, _chartElementsFactory);
            ApplyCustomSettings(template);

            return chart;
        }
    }
}
