/*
 * Checks tablix definitions and returns readable error messages for their value settings, where an
 * empty list means valid. GetValidationErrors checks each entry for a missing FieldValue, a blank
 * FieldName, and the Average aggregate combined with Date format, then checks all entries for
 * duplicate field names. GetInvalidTablixesWithErrors runs that check over a model and returns
 * only the failing tablixes with their messages. ResultFilter uses the per-tablix check to drop
 * invalid tablixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers
{
    internal static class TablixValidator
    {
        public static IReadOnlyList<(TablixDefinition Tablix, IReadOnlyList<string> Errors)>
            GetInvalidTablixesWithErrors(this TablixOutputModel? model)
        {
            // A null model or tablix list gives an empty result. Failing tablixes keep their
            // original order.
            if (model?.Tablixes is null)
            {
                return Array.Empty<(TablixDefinition, IReadOnlyList<string>)>();
            }

            var results = new List<(TablixDefinition, IReadOnlyList<string>)>();

            foreach (var tablix in model.Tablixes)
            {
                var errors = GetValidationErrors(tablix);
                if (errors.Count > 0)
                {
                    results.Add((tablix, errors));
                }
            }

            return results;
        }

        public static IReadOnlyList<string> GetValidationErrors(this TablixDefinition? tablix)
        {
            var errors = new List<string>();

            // A null tablix, null value settings or an empty list counts as valid, and no checks
            // run.
            if (tablix?.TablixValuesSettings is null)
            {
                return errors;
            }

            var values = tablix.TablixValuesSettings.ToList();

            if (values.Count == 0)
            {
                return errors;
            }

            // Check in values
            foreach (var valueSetting in values)
            {
                // A null entry fails both this check and the FieldName check, so the same message
                // can appear once per bad entry.
                if (valueSetting?.FieldValue is null)
                {
                    errors.Add("One or more TablixValuesSettings entries have a null FieldValue reference.");
                }

                if (string.IsNullOrWhiteSpace(valueSetting?.FieldValue?.FieldName))
                {
                    errors.Add("One or more TablixValuesSettings entries have an empty or whitespace FieldName.");
                }

                // Only the Average aggregate is rejected with Date format. Other aggregates with
                // Date pass this check.
                if (valueSetting is not null &&
                    valueSetting.AggregateType == AggregateType.Average &&
                    valueSetting is not null &&
                    valueSetting.FormatType == FormatType.Date)
                {
                    errors.Add("In one or more value the “AggregateType” is set to Average and the FormatType is set to Date. You cannot use Date when AggregateType is Average.");
                }
            }

            // Check duplicated names in TablixValuesSettings section
            var valueFieldNames = values
                .Where(f => f?.FieldValue is not null)
                .Select(f => f.FieldValue!.FieldName);

            // For value names Sales, Qty, Sales this finds ['Sales'] and adds one message that
            // lists 'Sales'.
            var duplicates = valueFieldNames
                .GroupBy(name => name)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            if (duplicates.Count > 0)
            {
                errors.Add(
                    "Duplicate FieldValue.FieldName values found in TablixValuesSettings: " +
                    string.Join(", ", duplicates.Select(d => $"'{d}'")) +
                    ". Each FieldName must appear at most once in TablixValuesSettings.");
            }

            return errors;
        }
    }
}
