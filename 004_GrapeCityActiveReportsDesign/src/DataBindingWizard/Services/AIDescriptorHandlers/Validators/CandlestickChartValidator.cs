/*
 * Accepts a Candlestick chart model only when it carries exactly four values. Each of those values
 * must then pass ChartValuesValidator's field and plot-type checks.
 */
using System.Linq;
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class CandlestickChartValidator
    {
        /// <summary>
        /// ChartWizardModelValidator calls this for Candlestick plots. The PlotType test repeats
        /// that dispatch, so a direct caller passing another plot type also gets false.
        /// </summary>
        internal static bool Validate(RdnChart.ChartWizardModel model, FieldsSettingsModel sourceFields)
        {
            // A null values list is treated as a mismatch, so validation returns false.
            if (model == null || model.PlotType != DvChartDesigner.DvChartTemplateType.Candlestick || model.ValuesSettings?.Values?.Count() != 4)
            {
                return false;
            }
            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }
}
