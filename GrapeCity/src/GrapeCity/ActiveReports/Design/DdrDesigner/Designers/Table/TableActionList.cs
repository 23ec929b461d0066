/*
 * Checks a cell selection that covers several table rows and reduces it to a sorted run of column
 * indexes plus the rows that hold it. A flags enum names the four sides of a border.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    public sealed partial class TableDesigner
    {
        internal sealed partial class TableActionList : TextFormattingDesigner
        {
            private sealed partial class SortedCellsSelection
            {
                /// <summary>
                /// Stores the selection only if all non-null and non-empty rows have
                /// 1) the same number of items, and
                /// 2) the same number at every position.
                /// </summary>
                private void EnsureShape(IList<IList<int>> selectedColumnsPerRow)
                {
                    // Holds the indexes of rows that passed the checks; the first non-empty row
                    // fills columnsIndexesPreviousRow, and each later row is compared against it
                    // position by position.
                    var rowsIndexesOfNonEmptyRows = new List<int>();
                    var columnsIndexesPreviousRow = new List<int>();
                    for (var rowIndex = 0; rowIndex < selectedColumnsPerRow.Count; rowIndex++)
                    {
                        if (selectedColumnsPerRow[rowIndex] == null)
                            continue;
                        if (selectedColumnsPerRow[rowIndex].Count == 0)
                            continue;
                        if (rowsIndexesOfNonEmptyRows.Count > 0)
                        {
                            // A differing row returns at once, so neither columns nor rows is
                            // assigned and the earlier values stay.
                            if (selectedColumnsPerRow[rowIndex].Count != columnsIndexesPreviousRow.Count)
                                return;
                            for (var columnIndex = 0; columnIndex < selectedColumnsPerRow[rowIndex].Count; columnIndex++)
                            {
                                if (!selectedColumnsPerRow[rowIndex][columnIndex].Equals(columnsIndexesPreviousRow[columnIndex]))
                                    return;
                            }
                        }
                        else
                        {
                            for (var columnIndex = 0; columnIndex < selectedColumnsPerRow[rowIndex].Count; columnIndex++)
                                columnsIndexesPreviousRow.Add(selectedColumnsPerRow[rowIndex][columnIndex]);
                        }
                        rowsIndexesOfNonEmptyRows.Add(rowIndex);
                    }
                    columns = columnsIndexesPreviousRow.ToArray();
                    Array.Sort(columns);
                    // Each pair of neighbouring sorted columns must be exactly one cell span
                    // apart. With several rows the span stays 1, so only adjacent indexes pass.
                    // With one row the left cell's real ColSpan is read: for columns {0, 2} where
                    // the cell at 0 has ColSpan 2, 0 + 2 == 2 and the pair is accepted.
                    var lastColSpan = 1;
                    for (var idx = 0; idx < columns.Length - 1; idx++)
                    {
                        if (rowsIndexesOfNonEmptyRows.Count == 1)
                            lastColSpan = GetTableCell(designer.tableRows[rowsIndexesOfNonEmptyRows[0]].Row.TableCells, columns[idx]).ColSpan;
                        if (columns[idx] + lastColSpan != columns[idx + 1])
                        {
                            // Ignore disjointed selection - this allows selecting cells with colspan > 1
                            columns = new int[0];
                            // At this point columns is emptied but rows keeps its earlier value.
                            return;
                        }
                    }
                    // Reached only when the columns form an unbroken run.
                    rows = rowsIndexesOfNonEmptyRows.ToArray();
                }
            }

            /// <summary>
            /// Bit values, so sides combine with bitwise OR; for example Top | Bottom is 9.
            /// </summary>
            [Flags]
            private enum BorderFlags
            {
                None = 0,
                Top = 1,
                Left = 2,
                Right = 4,
                Bottom = 8,
            }
        }
    }
}
