/*
 * Produces summary rows for the columns layout, one row per entry of the summary map. Each row is
 * as wide as the number of groupings plus the number of data columns. Grouping positions always
 * stay blank. A data cell gets a summary expression only when its column index is listed in that
 * entry, and every data cell receives the column's summary styling. Rows are yielded lazily, so
 * the work happens as the caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Summary;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.Tools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.TableWizardBuilders.LayoutCores.ColumnsType.Core
{
    internal class TableSummaryBuilder
    {
        internal static IEnumerable<TableRow> CreateSummaryRows(TableWizardModel tableWizardSettings, TableElementsFactory tableElementsFactory)
        {
            var tableGroupingsCount = tableWizardSettings.TableGroupingsSettings?.TableGroupings?.Count() ?? 0;
            var tableColumnsCount = tableWizardSettings.TableColumnsSettings?.Columns != null ? tableWizardSettings.TableColumnsSettings.Columns.Count() : 0;
            var columnsCount = tableColumnsCount + tableGroupingsCount;
            // Each map entry's Key is passed to GetSummaryExpression, and its Value holds the
            // zero-based data-column indexes that get that summary. These indexes ignore the
            // grouping positions.
            var summaryColumnsMap = Summary.GetSummaryMap(tableWizardSettings.TableColumnsSettings, tableColumnsCount);

            foreach (var item in summaryColumnsMap)
            {
                var tableCells = new TableCell[columnsCount];

                for (var i = 0; i < tableGroupingsCount; i++)
                {
                    tableCells[i] = tableElementsFactory.CreateTableCell(string.Empty, false, 1);
                }

                // The cell index is shifted by the grouping count to find the data column. For
                // example, with 2 groupings and 3 columns, cells 2 to 4 map to columns 0 to 2, and
                // cell 3 gets a summary when the entry lists index 1.
                for (var i = tableGroupingsCount; i < tableCells.Length; i++)
                {
                    var column = tableWizardSettings.TableColumnsSettings.Columns.ElementAt(i - tableGroupingsCount);
                    if (item.Value.Contains(i - tableGroupingsCount))
                    {
                        var field = column.SourceFieldName;
                        var formatExpression = TypeResolvers.CreateFormatExpression(column.FormatType);
                        var summaryExpression = Summary.GetSummaryExpression(item.Key, field, formatExpression);
                        tableCells[i] = tableElementsFactory.CreateTableCell(field, summaryExpression, 1, "");
                    }
                    else
                    {
                        tableCells[i] = tableElementsFactory.CreateTableCell(string.Empty, false, 1);
                    }

                    // Blank data cells are styled too, so the summary styling covers every data
                    // column in the row.
                    StyleHelper.ApplySummaryStyle(column, tableCells[i].ReportItems[0] as TextBox);
                }

                yield return tableElementsFactory.CreateTableRow(tableCells);
            }
        }
    }
}
