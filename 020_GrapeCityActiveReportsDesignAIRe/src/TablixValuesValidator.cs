/*
 * Decides whether a generated tablix is usable: it needs at least one value setting, and each
 * value must name a field present in the source fields. A value that averages a percent-formatted
 * field also fails, and one failing value rejects the whole tablix.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal static class TablixValuesValidator
    {
        internal static bool ValidateValuesContent(TablixDefinition tablix, IEnumerable<SchemaField> sourceFields)
        {
            // Count() walks the sequence when it is not a collection; a null or empty list fails
            // before any field lookups.
            return tablix.TablixValuesSettings?.Count() > 0
                && ValidateTablixValueSettings(tablix.TablixValuesSettings, sourceFields);
        }

        private static bool ValidateTablixValueSettings(
            IEnumerable<TablixValueSettingsModel> tablixValueSettingModels,
            IEnumerable<SchemaField> sourceFields)
        {
            foreach (var tablixValueSettingModel in tablixValueSettingModels)
            {
                var isValid = ValidateValueContent(tablixValueSettingModel.FieldValue.FieldName, sourceFields);

                if (tablixValueSettingModel.AggregateType == AggregateType.Average)
                    isValid &= (tablixValueSettingModel.FormatType != FormatType.Percent);  // Exclude Percentage from summary calculation

                if (!isValid)
                    return false;
            }

            return true;
        }

        private static bool ValidateValueContent(string name, IEnumerable<SchemaField> sourceFields)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;

            // Names are compared with ordinal, case-sensitive equality, so "sales" does not match
            // a source field named "Sales"; null sourceFields fails every lookup.
            return sourceFields?.FirstOrDefault(x => x.FieldName == name) != null;
        }
    }
}
