/*
 * Deep-copies table rows for reuse, for example as group footer summary rows, by building new rows
 * and cells that keep height and column span and whose first report item is rebuilt through
 * TextBoxStyleHelper2.CloneTextBox with the caller's element factory. The public Clone is lazy, so
 * copies are made only as the result is enumerated, and each enumeration produces fresh copies.
 * Null rows are skipped.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class RowCloner
    {
        internal static IEnumerable<TableRow> Clone(IEnumerable<TableRow> sourceRows, Func<Type, GrapeCity.ActiveReports.PageReportModel.ReportItem> createElementFunc)
        {
            foreach (TableRow sourceRow in sourceRows)
            {
                if (sourceRow != null)
                    yield return GrapeCity.ActiveReports.Design.Win.Internal.RowCloner.Clone(sourceRow, createElementFunc);
            }
        }

        /// <summary>
        /// The new row takes only the source height and the cloned cells; no other row properties
        /// are copied.
        /// </summary>
        private static TableRow Clone(TableRow sourceRows, Func<Type, GrapeCity.ActiveReports.PageReportModel.ReportItem> createElementFunc)
        {
            TableCell[] cells = GrapeCity.ActiveReports.Design.Win.Internal.RowCloner.CloneCells(sourceRows.TableCells, createElementFunc);
            TableRow tableRow = new TableRow
            {
                Height = sourceRows.Height
            };
            ((ItemCollection<TableCell>)tableRow.TableCells).AddRange((IEnumerable<TableCell>)cells);
            return tableRow;
        }

        private static TableCell[] CloneCells(IEnumerable<TableCell> sourceCells, Func<Type, GrapeCity.ActiveReports.PageReportModel.ReportItem> createElementFunc)
        {
            // The array keeps the source length, so a null source cell leaves a null slot at the
            // same position and later cells keep their column positions.
            TableCell[] cellArray = new TableCell[sourceCells.Count<TableCell>()];
            for (int index = 0; index < sourceCells.Count<TableCell>(); ++index)
            {
                var source = sourceCells.ElementAt(index);
                if (source != null)
                {
                    TableCell tableCell = new TableCell
                    {
                        ColSpan = source.ColSpan
                    };
                    // Only the first report item is carried over, and it is passed to CloneTextBox
                    // cast as a TextBox; further items in the cell are dropped.
                    if (((GrapeCity.ActiveReports.PageReportModel.ReportComponentContainer)source).ReportItems.Count > 0)
                    {
                        TextBox textBox = GrapeCity.ActiveReports.Design.Win.Internal.TextBoxStyleHelper2.CloneTextBox((object)((GrapeCity.ActiveReports.PageReportModel.ReportComponentContainer)source).ReportItems[0] as TextBox, createElementFunc);
                        ((GrapeCity.ActiveReports.PageReportModel.ReportComponentContainer)tableCell).ReportItems.Add((GrapeCity.ActiveReports.PageReportModel.ReportItem)textBox);
                    }
                    cellArray[index] = tableCell;
                }
            }
            return cellArray;
        }
    }
}
