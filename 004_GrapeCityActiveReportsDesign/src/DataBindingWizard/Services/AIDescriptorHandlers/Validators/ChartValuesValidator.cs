/*
 * Checks the values of a chart model against the source fields and the chart's plot type.
 * ValidateValuesContent walks every value, checking field names with ValidateValueContent and plot
 * compatibility with IsValidChartTypeForValueType, and stops at the first failure. The per-chart
 * validators call it after their count checks, and ChartWizardModelValidator calls it directly for
 * other plot types.
 */
using System;
using System.Linq;
using RdnChart = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using DvChartDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class ChartValuesValidator
    {
        internal static bool ValidateValuesContent(RdnChart.ChartWizardModel model, FieldsSettingsModel sourceFields)
        {
            if (model == null || model.ValuesSettings == null)
            {
                return false;
            }

            // A null Values list counts as empty and is rejected.
            if ((model.ValuesSettings.Values?.Count() ?? 0) <= 0)
            {
                return false;
            }

            foreach (var value in model.ValuesSettings.Values)
            {
                var checkValue = false;
                // Default values are read as simple values needing a named field and a caption.
                // Any other value type is read as a start/end pair whose two fields must both
                // exist and differ ignoring case, so a start of Price and an end of price fails.
                if (value.ValueType == RdnChart.ChartValueType.Default)
                {
                    var defaultVal = (value as RdnChart.ChartSimpleValueModel);
                    checkValue = ValidateValueContent(defaultVal.Field.Name, defaultVal.Caption, sourceFields);
                }
                else
                {
                    var rangeValue = (value as RdnChart.ChartStartEndValueModel);
                    checkValue = ValidateValueContent(rangeValue.StartField.Name, rangeValue.StartField.Name, sourceFields)
                        && ValidateValueContent(rangeValue.EndField.Name, rangeValue.EndField.Name, sourceFields)
                        && !(rangeValue.StartField.Name.Equals(rangeValue.EndField.Name, StringComparison.InvariantCultureIgnoreCase));
                }
                // Combined after the content check, so a value with valid fields still fails when
                // its value type does not suit the plot type.
                checkValue &= IsValidChartTypeForValueType(model.PlotType, value.ValueType);
                if (!checkValue)
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Range plot types accept only Range values, and every other plot type rejects Range
        /// values. For example, RangeBar with Default returns false, and Bubble with Range returns
        /// false.
        /// </summary>
        internal static bool IsValidChartTypeForValueType(DvChartDesigner.DvChartTemplateType plotType, RdnChart.ChartValueType valueType)
        {
            if ((plotType == DvChartDesigner.DvChartTemplateType.RangeArea || plotType == DvChartDesigner.DvChartTemplateType.RangeBar || plotType == DvChartDesigner.DvChartTemplateType.RangeColumn))
                return valueType == RdnChart.ChartValueType.Range;
            return plotType != DvChartDesigner.DvChartTemplateType.RangeArea && plotType != DvChartDesigner.DvChartTemplateType.RangeBar && plotType != DvChartDesigner.DvChartTemplateType.RangeColumn && valueType != RdnChart.ChartValueType.Range;
        }

        /// <summary>
        /// The range branch passes each field name as its own caption, so there only the name must
        /// be non-blank. Matching is exact and case-sensitive, and a null sourceFields or Fields
        /// returns false.
        /// </summary>
        private static bool ValidateValueContent(string name, string caption, FieldsSettingsModel sourceFields)
        {
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(caption))
            {
                return sourceFields?.Fields?.FirstOrDefault(x => x.SourceFieldName == name) != null;
            }

            return false;
        }
    }
}
