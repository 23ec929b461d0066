/*
 * Validates a Gantt chart model: exactly two values are required before ChartValuesValidator
 * checks each value's fields against the source fields.
 */
using System.Linq;
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class GanttChartValidator
    {
        /// <summary>
        /// Three values, one value or a model of another plot type all return false without any
        /// field being looked at.
        /// </summary>
        internal static bool Validate(RdnChart.ChartWizardModel model, FieldsSettingsModel sourceFields)
        {
            // A null Values list is treated as invalid and returns false.
            if (model == null || model.PlotType != DvChartDesigner.DvChartTemplateType.Gantt || model.ValuesSettings?.Values?.Count() != 2)
            {
                return false;
            }
            return ChartValuesValidator.ValidateValuesContent(model, sourceFields);
        }
    }
}
