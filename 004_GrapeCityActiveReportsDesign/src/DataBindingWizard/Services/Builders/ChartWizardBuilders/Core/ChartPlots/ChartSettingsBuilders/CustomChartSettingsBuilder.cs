/*
 * Picks extra chart settings by plot type before applying axis date formatting. Gauge plots get
 * gauge pointers and a label. The pie, doughnut, funnel and pyramid families, plain or stacked,
 * get the pie/doughnut label builder, and every other type gets no builder. The chosen builder,
 * possibly null, is passed with the template and model to AxisDateFormatSettings, whose Build
 * produces the returned template.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.CustomChartSettingsBuilders.LabelsCustomSettingsBuilder;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots.ChartSettingsBuilders
{
    internal class CustomChartSettingsBuilder : IChartSettingsBuilder
    {
        ChartWizardModel model;
        ChartTemplateContext template;

        public CustomChartSettingsBuilder(ChartWizardModel model, ChartTemplateContext template)
        {
            this.model = model;
            this.template = template;
        }
        /// <summary>
        /// Builds new settings from old settings
        /// </summary>
        public ChartTemplateContext Build()
        {
            IChartSettingsBuilder builder = null;

            // A null model makes the switch value null. That falls to default and leaves the
            // builder null.
            switch (model?.PlotType)
            {
                case DvChartTemplateType.Gauge:
                    builder = new GaugeChartSettingsBuilder(model, template);
                    break;
                case DvChartTemplateType.Pie:
                case DvChartTemplateType.PieStacked:
                case DvChartTemplateType.Doughnut:
                case DvChartTemplateType.DoughnutStacked:
                case DvChartTemplateType.Funnel:
                case DvChartTemplateType.FunnelStacked:
                case DvChartTemplateType.Pyramid:
                case DvChartTemplateType.PyramidStacked:
                    builder = new PieDoughnutLabelsBuilder(template);
                    break;
                default:
                    break;
            }

            return new AxisDateFormatSettings(this.template, model, builder).Build();
        }
    }
}
