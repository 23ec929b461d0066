/*
 * Adds gauge pointers and a custom label to a chart template's plot config. The template is
 * changed in place and returned, while a template without a plot is returned untouched.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.CustomChartSettingsBuilders.GaugeCustomSettingsBuilder;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots.ChartSettingsBuilders
{
    internal class GaugeChartSettingsBuilder : IChartSettingsBuilder
    {
        ChartWizardModel model;
        ChartTemplateContext template;

        public GaugeChartSettingsBuilder(ChartWizardModel model, ChartTemplateContext template)
        {
            this.model = model;
            this.template = template;
        }
        /// <summary>
        /// Builds settings
        /// </summary>
        public ChartTemplateContext Build()
        {
            // This guard covers both a null template and a missing plot, because the steps below
            // write into Plot.Config.
            if (template?.Plot == null)
            {
                return template;
            }

            var pointerBuilder = new GuagePointersBuilder(model);
            // Materialised once so the pointer builder runs only a single time. The null it yields
            // when there are no values is left out.
            var pointers = pointerBuilder.BuildPointers().Where(p => p != null).ToList();
            for (int i = 0; i < pointers.Count; i++)
            {
                var item = pointers.ElementAt(i);
                template.Plot.Config.Pointers.Add(item);
            }

            // The label is added even when no pointers were built.
            var label = pointerBuilder.BuildLabel();
            template.Plot.Config.CustomLabels.Add(label);

            return template;
        }
    }
}
