/*
 * Checks table definitions against layout rules and returns readable error messages, where an
 * empty list means the table is valid. GetValidationErrors checks one table: each Body column for
 * a missing Field, a blank FieldName, and IncludeAverage combined with Date format, then the Body
 * as a whole for duplicate field names and for names that also appear as TableGroups grouping
 * fields. GetInvalidTablesWithErrors runs that check over a model and keeps only the failing
 * tables. ResultFilter uses the per-table check to drop invalid tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers
{
    internal static class TableValidator
    {
        public static IReadOnlyList<(TableDefinition Table, IReadOnlyList<string> Errors)>
            GetInvalidTablesWithErrors(this TableOutputModel? model)
        {
            // A null model or table list gives an empty result. Failing tables are returned in
            // their original order.
            if (model?.Tables is null)
            {
                return Array.Empty<(TableDefinition, IReadOnlyList<string>)>();
            }

            var results = new List<(TableDefinition, IReadOnlyList<string>)>();

            foreach (var table in model.Tables)
            {
                var errors = GetValidationErrors(table);
                if (errors.Count > 0)
                {
                    results.Add((table, errors));
                }
            }

            return results;
        }

        public static IReadOnlyList<string> GetValidationErrors(this TableDefinition? table)
        {
            var errors = new List<string>();

            // A null table, a null Body or an empty Body counts as valid, so none of the checks
            // below run.
            if (table?.Body is null)
            {
                return errors;
            }

            var body = table.Body.ToList();

            if (body.Count == 0)
            {
                return errors;
            }

            // Check in body
            foreach (var columnSetting in body)
            {
                // A null column fails both this check and the FieldName check. Messages are added
                // per column, so two null-Field columns give four messages.
                if (columnSetting?.Field is null)
                {
                    errors.Add("One or more Body columns have a null Field reference.");
                }

                if (string.IsNullOrWhiteSpace(columnSetting?.Field?.FieldName))
                {
                    errors.Add("One or more Body columns have an empty or whitespace FieldName.");
                }

                // A null column is skipped by this test, like the two tests above it.
                if (columnSetting is not null &&
                    columnSetting.IncludeAverage &&
                    columnSetting.FormatType == FormatType.Date)
                {
                    errors.Add("In one or more columns in the “Body” section, the “IncludeAverage” field is set to True and the FormatType is set to Date. You cannot use Date when IncludeAverage is True.");
                }
            }

            // Check duplicated names in Body section
            var bodyFieldNames = table.Body
                .Where(f => f?.Field is not null)
                .Select(f => f.Field!.FieldName);

            // For Body names A, B, A this finds ['A'] and adds the message "Duplicate
            // Field.FieldName values found in Body: 'A'. Each FieldName must appear at most once
            // in Body."
            var duplicates = bodyFieldNames
                .GroupBy(name => name)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            if (duplicates.Count > 0)
            {
                errors.Add(
                    "Duplicate Field.FieldName values found in Body: " +
                    string.Join(", ", duplicates.Select(d => $"'{d}'")) +
                    ". Each FieldName must appear at most once in Body."
                );
            }

            // Check same name in the Body section and in the TableGroups section
            if (table.TableGroups is not null)
            {
                // Groups with no Grouping or no FieldName are skipped. Names go into a set for
                // fast lookup.
                var groupingFieldNames = table.TableGroups
                    .Where(group => group?.Grouping?.FieldName is not null)
                    .Select(group => group.Grouping.FieldName)
                    .ToHashSet();

                // Distinct lists a repeated Body name only once. For example, Body A, B with a
                // group on B gives the error for 'B'.
                var overlapping = table.Body
                    .Where(f => f?.Field is not null)
                    .Select(f => f.Field!.FieldName)
                    .Where(name => groupingFieldNames.Contains(name))
                    .Distinct()
                    .ToList();

                if (overlapping.Count > 0)
                {
                    errors.Add(
                        "Fields " +
                        string.Join(", ", overlapping.Select(f => $"'{f}'")) +
                        " appear in both Body and TableGroups. " +
                        "A field used as a group header must not also be a detail column; remove it from Body.");
                }
            }

            return errors;
        }
    }
}
