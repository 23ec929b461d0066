/*
 * Counts how many of a table's header, details and footer sections contain rows, and tells whether
 * at least one or more than one does.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    using Table = GrapeCity.ActiveReports.PageReportModel.Table;
    internal static class TableExtension
    {
        public static bool HasMultipleDefaultCollections(this Table table)
        {
            return GetNumberOfDefaultCollections(table) > 1;
        }
        public static bool HasDefaultCollection(this Table table)
        {
            return GetNumberOfDefaultCollections(table) > 0;
        }

        private static int GetNumberOfDefaultCollections(this Table table)
        {
            // Each section adds at most 1, so the result is 0 to 3; Details may be null and then
            // counts 0, while Header and Footer are read without a null check.
            return (table.Header.TableRows.Count > 0 ? 1 : 0)
                   + ((table.Details != null && table.Details.TableRows.Count > 0) ? 1 : 0)
                   + (table.Footer.TableRows.Count > 0 ? 1 : 0);
        }
    }
}
