/*
 * Checks that a tablix wizard model has at least one value setting, and that each one names a
 * field found in the source field settings. Averages on date-formatted values are rejected. The
 * check fails at the first bad value.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Tablix;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues.TypeMappers;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class TablixValuesValidator
    {
        internal static bool ValidateValuesContent(TablixWizardModel model, FieldsSettingsModel sourceFields)
        {
            if (model == null || model.ValuesSettings == null)
                return false;

            if ((model.ValuesSettings.TablixValuesSettings?.Count() ?? 0) <= 0)
                return false;

            foreach (var tableValue in model.ValuesSettings.TablixValuesSettings)
            {
                var result = ValidateValueContent(tableValue.SourceFieldName, sourceFields);
                // For example, a value with AggregateType.Average and FormatType.Date fails even
                // if its source field exists. Other aggregates over date-formatted values still
                // pass.
                if (tableValue.AggregateType == AggregateType.Average)
                    result &= tableValue.FormatType != ViewModels.Grouping.Columns.FormatType.Date;

                if (!result)
                    return false;
            }

            return true;
        }

        private static bool ValidateValueContent(string name, FieldsSettingsModel sourceFields)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;

            // Names must match exactly. A null sourceFields or a null Fields list means no match,
            // so the value fails.
            var item = sourceFields?.Fields?.FirstOrDefault(x => x.SourceFieldName == name);
            return item != null;
        }
    }
}
