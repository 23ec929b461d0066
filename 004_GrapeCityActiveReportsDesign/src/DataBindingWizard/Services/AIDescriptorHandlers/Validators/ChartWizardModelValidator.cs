/*
 * Picks the validator for a chart model by its plot type. Eight plot types go to a dedicated
 * validator that first requires a fixed number of values. Every other plot type goes straight to
 * ChartValuesValidator, which has no count rule. Each dedicated validator rechecks the plot type
 * and then calls ChartValuesValidator itself, so all paths end in the same per-value checks.
 */
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class ChartWizardModelValidator
    {
        internal static bool Validate(RdnChart.ChartWizardModel model, FieldsSettingsModel sourceFields)
        {
            if (model == null) return false;
            // For example, a Gantt model with three values is rejected by GanttChartValidator,
            // which wants exactly two, before any field is checked.
            switch (model.PlotType)
            {
                case DvChartDesigner.DvChartTemplateType.Scatter:
                    return Validators.ScatterChartValidator.Validate(model, sourceFields);
                case DvChartDesigner.DvChartTemplateType.RadarScatter:
                    return Validators.RadarScatterChartValidator.Validate(model, sourceFields);
                case DvChartDesigner.DvChartTemplateType.Bubble:
                    return Validators.BubbleChartValidator.Validate(model, sourceFields);
                case DvChartDesigner.DvChartTemplateType.RadarBubble:
                    return Validators.RadarBubbleChartValidator.Validate(model, sourceFields);
                case DvChartDesigner.DvChartTemplateType.Candlestick:
                    return Validators.CandlestickChartValidator.Validate(model, sourceFields);
                case DvChartDesigner.DvChartTemplateType.HighLowClose:
                    return Validators.HighLowCloseChartValidator.Validate(model, sourceFields);
                case DvChartDesigner.DvChartTemplateType.HighLowOpenClose:
                    return Validators.HighLowOpenCloseChartValidator.Validate(model, sourceFields);
                case DvChartDesigner.DvChartTemplateType.Gantt:
                    return Validators.GanttChartValidator.Validate(model, sourceFields);
                default:
                    // Range plot types also land here, where IsValidChartTypeForValueType then
                    // requires all their values to be Range values.
                    return Validators.ChartValuesValidator.ValidateValuesContent(model, sourceFields);
            }
        }
    }
}
