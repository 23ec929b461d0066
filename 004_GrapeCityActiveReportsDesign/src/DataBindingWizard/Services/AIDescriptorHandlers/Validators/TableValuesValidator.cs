/*
 * Checks that a table wizard model has at least one field and one column, and that every field,
 * column and grouping names a field found in the given source field settings. A column that
 * includes an average may not use the date format. The check stops and returns false at the first
 * failure.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.AIDescriptorHandlers.Validators
{
    internal static class TableValuesValidator
    {
        internal static bool ValidateValuesContent(TableWizardModel model, FieldsSettingsModel sourceFields)
        {
            if (model == null || model.TableFieldsSettings == null)
                return false;

            if ((model.TableFieldsSettings.Fields?.Count() ?? 0) <= 0)
                return false;

            foreach (var tableValue in model.TableFieldsSettings.Fields)
            {
                if (!ValidateValueContent(tableValue.SourceFieldName, sourceFields))
                    return false;
            }

            if ((model.TableColumnsSettings?.Columns?.Count() ?? 0) <= 0)
                return false;

            foreach (var columnValue in model.TableColumnsSettings.Columns)
            {
                var result = ValidateValueContent(columnValue.SourceFieldName, sourceFields);
                // A column that includes an average fails if its format is FormatType.Date, even
                // when its source field name matches.
                if (columnValue.IncludeAverage)
                    result &= columnValue.FormatType != ViewModels.Grouping.Columns.FormatType.Date;

                if (!result)
                    return false;
            }

            // Groupings are optional. When there are none, the model passes once its fields and
            // columns have been checked.
            if ((model.TableGroupingsSettings.TableGroupings?.Count() ?? 0) <= 0)
                return true;

            foreach (var groupingValue in model.TableGroupingsSettings.TableGroupings)
            {
                if (!ValidateValueContent(groupingValue.SourceFieldName, sourceFields))
                    return false;
            }

            return true;
        }

        private static bool ValidateValueContent(string name, FieldsSettingsModel sourceFields)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;

            // Names must match exactly, case included. A null source field set or a null field
            // list gives no match, so the value fails.
            var item = sourceFields?.Fields?.FirstOrDefault(x => x.SourceFieldName == name);
            return item != null;
        }
    }
}
