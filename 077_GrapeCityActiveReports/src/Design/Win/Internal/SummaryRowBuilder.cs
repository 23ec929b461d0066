/*
 * Builds the footer summary rows for a wizard-generated table. SummaryMapBuilder groups column
 * indexes by summary kind, and each map entry becomes one row. Columns listed in the entry get an
 * aggregate expression over their source field, while the other columns get empty literal cells.
 * Every cell, filled or blank, is styled from its column by SummaryStyler.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class SummaryRowBuilder
    {
        internal static IEnumerable<TableRow> CreateSummaryRows(TableDataSettings tableWizardSettings)
        {
            var columnsNumber = 0;
            // Null settings or a null column list both count as zero columns.
            if (tableWizardSettings.TableColumnsSettings?.Columns != null)
            {
                columnsNumber = tableWizardSettings.TableColumnsSettings.Columns.Count();
            }

            // With no columns, a row holding one empty literal cell is yielded.
            if (columnsNumber <= 0)
            {
                yield return TableLayoutHelper.CreateTableRow(new[]
                {
                    TableLayoutHelper.CreateTableCell(string.Empty, false)
                });
            }


            // For example, an entry whose value holds {0, 2} over three columns fills cells 0 and
            // 2 with summary expressions and leaves cell 1 blank.
            var tableColumns = SummaryMapBuilder.GetSummaryMap(tableWizardSettings.TableColumnsSettings, columnsNumber);
            foreach (var item in tableColumns)
            {
                var cells = new TableCell[columnsNumber];
                for (int c = 0; c < cells.Length; c++)
                {
                    var column = tableWizardSettings.TableColumnsSettings.Columns.ElementAt(c);
                    if (item.Value.Contains(c))
                    {

                        string fieldName = column.SourceFieldName;
                        // The column's format type is built into the summary expression, so
                        // aggregates keep the column's number or date format.
                        string format = StyleExpressionFormatter.CreateFormatExpression(column.FormatType);
                        string expression = SummaryMapBuilder.GetSummaryExpression(item.Key, fieldName, format);
                        cells[c] = TableLayoutHelper.CreateTableCell(fieldName, expression, 1, "");
                    }
                    else
                    {
                        cells[c] = TableLayoutHelper.CreateTableCell(string.Empty, false, 1);
                    }
                    // Styling reads the cell's single TextBox at ReportItems[0], which both
                    // CreateTableCell overloads always add.
                    SummaryStyler.ApplySummaryStyle(column, cells[c].ReportItems[0] as TextBox);
                }
                yield return TableLayoutHelper.CreateTableRow(cells);
            }
        }
    }
}
