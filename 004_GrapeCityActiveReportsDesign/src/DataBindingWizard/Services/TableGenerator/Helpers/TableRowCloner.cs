/*
 * Copies table rows into new row objects so the same layout can be placed elsewhere. Each row
 * keeps its height and each cell its column span. The first report item of a cell is rebuilt as a
 * new textbox through the supplied factory function; any further items in a cell are not copied.
 * Copying is lazy and skips null rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.TableGenerator.Helpers
{
    internal static class TableRowCloner
    {
        internal static IEnumerable<TableRow> Clone(IEnumerable<TableRow> sourceRows, Func<Type, ReportItem> createElementFunc)
        {
            foreach (var sourceRow in sourceRows)
            {
                if (sourceRow == null)
                    continue;

                yield return Clone(sourceRow, createElementFunc);
            }
        }

        private static TableRow Clone(TableRow sourceRows, Func<Type, ReportItem> createElementFunc)
        {
            var sourceCells = CloneCells(sourceRows.TableCells, createElementFunc);

            var targetRow = new TableRow
            {
                Height = sourceRows.Height,
            };
            targetRow.TableCells.AddRange(sourceCells);
            return targetRow;
        }

        private static TableCell[] CloneCells(IEnumerable<TableCell> sourceCells, Func<Type, ReportItem> createElementFunc)
        {
            var cells = new TableCell[sourceCells.Count()];
            for (var cellIndex = 0; cellIndex < sourceCells.Count(); cellIndex++)
            {
                var sourceCell = sourceCells.ElementAt(cellIndex);
                // A null source cell leaves its array slot null, so cell positions still match the
                // source columns.
                if (sourceCell is null)
                    continue;
                var cell = new TableCell
                {
                    ColSpan = sourceCell.ColSpan,
                };
                if (sourceCell.ReportItems.Count > 0)
                {
                    // The item is cast with as TextBox, so an item that is not a textbox reaches
                    // the clone helper as null.
                    var cloneTextBox = StyleTools.CloneTextBox(sourceCell.ReportItems[0] as TextBox, createElementFunc);
                    cell.ReportItems.Add(cloneTextBox);
                }
                cells[cellIndex] = cell;
            }
            return cells;
        }
    }
}
