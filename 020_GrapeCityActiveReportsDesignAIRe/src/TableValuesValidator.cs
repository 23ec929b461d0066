/*
 * Decides whether a generated table refers only to fields that exist in the schema. A table passes
 * when it has at least one body column and every column's field name matches a source field
 * exactly. No column may ask for an average on a percent-formatted value, and every group, if
 * there are any, must group on a known field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class TableValuesValidator
    {
        internal static bool ValidateValuesContent(TableDefinition table, IEnumerable<SchemaField> sourceFields)
        {
            // A null or empty Body fails the table outright; groups are only checked once the
            // columns pass.
            if (table.Body?.Count() > 0)
            {
                if (ValidateTableColumnsSettings(table.Body, sourceFields))
                {
                    return ValidateTableGroupsSettings(table.TableGroups, sourceFields);
                }
            }

            return false;
        }

        private static bool ValidateTableColumnsSettings(
            IEnumerable<ColumnSettings> tableColumnSettingModels,
            IEnumerable<SchemaField> sourceFields)
        {
            if (tableColumnSettingModels is null)
                return false;

            foreach (var tableColumnSettingModel in tableColumnSettingModels)
            {
                var isValid = ValidateValueContent(tableColumnSettingModel.Field.FieldName, sourceFields);

                // Example: a Sales column with IncludeAverage set and FormatType Percent makes the
                // whole table invalid, even though Sales exists.
                if (tableColumnSettingModel.IncludeAverage)
                    isValid &= (tableColumnSettingModel.FormatType != FormatType.Percent);  // Exclude Percentage from summary calculation

                if (!isValid)
                    return false;
            }

            return true;
        }

        private static bool ValidateTableGroupsSettings(
            IEnumerable<TableGroup> tableGroupSettingsModels,
            IEnumerable<SchemaField> sourceFields)
        {
            // Groups are optional, so a null list counts as valid, unlike a null Body.
            if (tableGroupSettingsModels is null)
                return true;

            foreach (var tableGroupSettingsModel in tableGroupSettingsModels)
            {
                var isValid = ValidateValueContent(tableGroupSettingsModel.Grouping.FieldName, sourceFields);

                if (!isValid)
                    return false;
            }

            return true;
        }

        private static bool ValidateValueContent(string name, IEnumerable<SchemaField> sourceFields)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;

            // Matching uses ordinal, case-sensitive string equality; with null sourceFields no
            // name can match, so the check fails.
            return sourceFields?.FirstOrDefault(x => x.FieldName == name) != null;
        }
    }
}
