/*
 * Accepts a model only if it is a Bubble chart with exactly three values. It then hands the
 * per-value field and plot-type checks to ChartValuesValidator.
 */
using System.Linq;
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class BubbleChartValidator
    {
        internal static bool Validate(RdnChart.ChartWizardModel model, FieldsSettingsModel sourceFields)
        {
            // A null ValuesSettings or Values makes the count null, which never equals 3, so the
            // model is rejected. Two or four values are rejected as well.
            if (model == null || model.PlotType != DvChartDesigner.DvChartTemplateType.Bubble || model.ValuesSettings?.Values?.Count() != 3)
            {
                return false;
            }
            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }
}
