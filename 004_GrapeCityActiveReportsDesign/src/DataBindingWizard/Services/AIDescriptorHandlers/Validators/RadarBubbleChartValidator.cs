/*
 * Accepts a RadarBubble chart model only with exactly two values, one fewer than
 * BubbleChartValidator requires. It then applies ChartValuesValidator's per-value checks.
 */
using System.Linq;
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class RadarBubbleChartValidator
    {
        internal static bool Validate(RdnChart.ChartWizardModel model, FieldsSettingsModel sourceFields)
        {
            // A null ValuesSettings or Values yields a null count, which fails the test and
            // returns false.
            if (model == null || model.PlotType != DvChartDesigner.DvChartTemplateType.RadarBubble || model.ValuesSettings?.Values?.Count() != 2)
            {
                return false;
            }
            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }
}
