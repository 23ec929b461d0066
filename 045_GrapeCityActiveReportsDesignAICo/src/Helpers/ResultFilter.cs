/*
 * Removes from a table or tablix result descriptor each table or tablix that its validator reports
 * errors for. It replaces the model's list in place and returns the same descriptor instance.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.Helpers
{
    internal static class ResultFilter
    {
        public static BaseResultDescriptor FilterResults(this BaseResultDescriptor dataRegionsResult)
        {
            if (dataRegionsResult is TableResultDescriptor tableResult)
            {
                // A missing model or a null table list is returned untouched.
                if (tableResult.Model?.Tables is null)
                {
                    return tableResult;
                }

                // A table is kept only when TableValidator finds no errors. For example, if three
                // tables come back and the middle one repeats a Body field name, the list shrinks
                // to two.
                tableResult.Model.Tables = tableResult.Model.Tables
                    .Where(table => table.GetValidationErrors().Count == 0)
                    .ToList();

                return tableResult;
            }

            if (dataRegionsResult is TablixResultDescriptor tablixResult)
            {
                if (tablixResult.Model?.Tablixes is null)
                {
                    return tablixResult;
                }

                tablixResult.Model.Tablixes = tablixResult.Model.Tablixes
                    .Where(tablix => tablix.GetValidationErrors().Count == 0)
                    .ToList();

                return tablixResult;
            }

            // Descriptors of any other type pass through unchanged.
            return dataRegionsResult;
        }
    }
}
