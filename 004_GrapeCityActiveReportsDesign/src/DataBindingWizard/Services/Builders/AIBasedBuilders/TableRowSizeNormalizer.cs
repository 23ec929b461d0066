/*
 * Gives every row of a table the standard row height and sets the table height to that height
 * times the row count.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders
{
    internal static class TableRowSizeNormalizer
    {
        internal static Table Normalize(Table table)
        {
            if (table == null)
                return table;

            var defaultHeight = UnitConverter.ConvertToGlobalUnits(Constants.RowHeight);
            // Gathers rows from the table header, details and footer, and from each group's header
            // and footer, treating any missing section as empty.
            var allTableRows = (((HeaderFooter) table.Header)?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.Details?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(((HeaderFooter) table.Footer)?.TableRows ?? Enumerable.Empty<TableRow>())
                .Concat(table.TableGroups.SelectMany(g =>
                    (((HeaderFooter) g.Header)?.TableRows ?? Enumerable.Empty<TableRow>())
                        .Concat(((HeaderFooter) g.Footer)?.TableRows ?? Enumerable.Empty<TableRow>())))
                .ToList();
            foreach (var row in allTableRows)
                row.Height = defaultHeight;
            // Example: one row each in header, details and footer, plus one group with one header
            // row and one footer row, gives 5 rows, so the table is five default heights tall.
            table.Height = Length.Multiply(defaultHeight, allTableRows.Count); 

            return table;
        }
    }
}
