/*
 * Builds the summary rows for a wizard-generated table: one row for each entry in the map returned
 * by TableSummaryHelper.GetSummaryMap, with one cell per configured column. Columns listed in an
 * entry get a cell holding a summary expression built from the column's source field and format
 * type. All other columns get an empty literal cell. Every cell's text box is then styled by
 * SummaryStyling. Rows are produced lazily, so nothing is built until the caller enumerates the
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class SummaryRowFactory
    {
        internal static IEnumerable<TableRow> CreateSummaryRows(TableSettingsModel tableWizardSettings, TableElementsFactory tableElementsFactory)
        {
            int columnCount = 0;
            // A null settings object or a null column list leaves the count at zero, the same as
            // an empty list.
            if (tableWizardSettings.TableColumnsSettings?.Columns != null)
            {
                columnCount = tableWizardSettings.TableColumnsSettings.Columns.Count();
            }

            // With no columns, a row holding a single empty, non-expression cell is yielded.
            if (columnCount <= 0)
            {
                yield return tableElementsFactory.CreateTableRow(new TableCell[] { tableElementsFactory.CreateTableCell(string.Empty, false) });
            }

            var summaryMap = TableSummaryHelper.GetSummaryMap(
                                            tableWizardSettings.TableColumnsSettings, 
                                            columnCount);

            foreach (var rowsKvp in summaryMap)
            {
                TableCell[] tableCells = new TableCell[columnCount];

                for (int index = 0; index < tableCells.Length; index++)
                {
                    ColumnSetting columnSetting = tableWizardSettings.TableColumnsSettings.Columns.ElementAt(index);

                    // The map value lists the column indexes that carry the summary named by the
                    // key. For example, a value of {0, 2} in a three-column table gives summary
                    // cells at 0 and 2 and an empty cell at 1.
                    if (rowsKvp.Value.Contains(index))
                    {
                        string columnName = columnSetting.SourceFieldName;
                        string columnExpression = ColumnFormatting.CreateFormatExpression(columnSetting.FormatType);
                        string summaryExpression = TableSummaryHelper.GetSummaryExpression(rowsKvp.Key, columnName, columnExpression);

                        tableCells[index] = tableElementsFactory.CreateTableCell(columnName, summaryExpression);
                    }
                    else
                    {
                        tableCells[index] = tableElementsFactory.CreateTableCell(string.Empty, false);
                    }

                    // Styling runs on empty cells as well as summary cells. ReportItems[0] is the
                    // single text box that each CreateTableCell overload adds.
                    SummaryStyling.ApplySummaryStyle(
                                            columnSetting,
                                            tableCells[index].ReportItems[0] as TextBox);
                }

                yield return tableElementsFactory.CreateTableRow(tableCells);
            }
        }
    }
}
