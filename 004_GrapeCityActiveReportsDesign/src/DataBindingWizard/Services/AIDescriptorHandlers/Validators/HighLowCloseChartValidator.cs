/*
 * Accepts a HighLowClose chart model only with exactly three values. It then defers to
 * ChartValuesValidator for the field and plot-type rules of each value.
 */
using System.Linq;
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class HighLowCloseChartValidator
    {
        /// <summary>
        /// The count test runs before any field lookup, so a wrong count fails fast even if every
        /// named field exists.
        /// </summary>
        internal static bool Validate(RdnChart.ChartWizardModel model, FieldsSettingsModel sourceFields)
        {
            // Values is null-guarded here, so a null list returns false.
            if (model == null || model.PlotType != DvChartDesigner.DvChartTemplateType.HighLowClose || model.ValuesSettings?.Values?.Count() != 3)
            {
                return false;
            }
            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }
}
