/*
 * Builds the summary rows placed in table group footers. A summary map built from the column
 * settings lists, for each summary kind, the column indexes that use it. Each map entry becomes
 * one row, with a summary expression cell for those columns and an empty cell elsewhere. Every
 * cell's textbox then gets the column's summary style, and the rows are produced lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Summary;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator
{
    internal static class TableSummaryBuilder
    {

        /// <summary>
        /// Creates summary <see cref="TableRow"/>().
        /// </summary>
        internal static IEnumerable<TableRow> CreateSummaryRows(TableWizardModel tableWizardSettings, TableElementsFactory tableElementsFactory)
        {
            var columnsCount = 0;
            if (tableWizardSettings.TableColumnsSettings?.Columns != null)
            {
                columnsCount = tableWizardSettings.TableColumnsSettings.Columns.Count();
            }

            // With no columns, one blank single-cell row is yielded, and enumeration then
            // continues into the map.
            if (columnsCount <= 0)
            {
                yield return tableElementsFactory.CreateTableRow(new[]
                    {tableElementsFactory.CreateTableCell(string.Empty, false, 1)});
            }

            var summaryMap = Summary.GetSummaryMap(tableWizardSettings.TableColumnsSettings, columnsCount);
            foreach (var summaryInfo in summaryMap)
            {
                // One cell per column, filled by index so each cell lines up with its column.
                var cells = new TableCell[columnsCount];

                for (var index = 0; index < cells.Length; index++)
                {
                    var currentColumn = tableWizardSettings.TableColumnsSettings.Columns.ElementAt(index);
                    if (summaryInfo.Value.Contains(index))
                    {
                        var soreType = currentColumn.SourceFieldName;
                        // The expression combines the summary kind, the column's source field and
                        // a format expression derived from the column's format type.
                        var format = TypeResolvers.CreateFormatExpression(currentColumn.FormatType);
                        var summaryExpressionString =
                            Summary.GetSummaryExpression(summaryInfo.Key, soreType, format);

                        cells[index] = tableElementsFactory.CreateTableCell(soreType, summaryExpressionString,
                            1, "");

                    }
                    else
                    {
                        cells[index] = tableElementsFactory.CreateTableCell(string.Empty, false,
                            1);
                    }

                    // Styling reads each cell's first report item as a textbox, for summary and
                    // blank cells alike.
                    StyleHelper.ApplySummaryStyle(currentColumn,
                        cells[index].ReportItems[0] as TextBox);
                }
                yield return tableElementsFactory.CreateTableRow(cells);
            }
        }
    }
}
