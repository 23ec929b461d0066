/*
 * Represents a whole worksheet as one Range. Its size members report the sheet limits, while its
 * enumerator visits only the cells the worksheet has actually stored. Merge and FormatConditions
 * act on a CellRange spanning the full sheet. Unmerge walks the stored cells and clears every
 * merged area that covers them.
 */
namespace GrapeCity.SharpCells.MSApi
{
    using GrapeCity.SharpCells.Implementation;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Internal = GrapeCity.ActiveReports.Core.Export.Excel.Page.Internal;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class WorksheetRange : Range
    {
        private readonly WorksheetData worksheet;

        public WorksheetRange(WorksheetData worksheet)
        {
            this.worksheet = worksheet;
        }

        public override string Address(bool rowAbsolute, bool columnAbsolute, ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
        {
            // A full-sheet range has no address; asking for one always throws.
            throw new NotSupportedException(Internal.StringResources.GetString("WorksheetRangeAddress"));
        }

        public override int Column
        {
            get
            {
                return 0;
            }
        }

        public override Range Cells
        {
            get
            {
                return this;
            }
        }

        public override int Count
        {
            get
            {
                // Reports every position allowed by the sheet limits, not the number of stored
                // cells that enumeration yields.
                return Internal.SheetLimits.MaxRowsCount * Internal.SheetLimits.MaxColumnsCount;
            }
        }

        public override IList Areas
        {
            get
            {
                // The whole sheet is a single area.
                return new Range[] { this };
            }
        }

        public override FormatConditions FormatConditions
        {
            get
            {
                // The row extent follows MaxRowNumber and the column extent follows MaxColumnNumber,
                // as Merge uses.
                return new Internal.CellRange(this.Worksheet, 0, 0, Internal.SheetLimits.MaxRowNumber, Internal.SheetLimits.MaxColumnNumber).FormatConditions;
            }
        }

        public override int Height
        {
            get
            {
                return Internal.SheetLimits.MaxRowNumber;
            }
        }

        public override void Merge(bool across)
        {
            new Internal.CellRange(this.Worksheet, 0, 0, Internal.SheetLimits.MaxRowNumber, Internal.SheetLimits.MaxColumnNumber).Merge(across);
        }

        public override IEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        public override int Row
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// For each stored cell, the keys of all merged areas whose row and column bounds contain
        /// it are collected first and removed afterwards. Removing them during the scan would
        /// change MergedAreas while it is being enumerated. The cell is then reset and the merge
        /// flag on its formatting record is cleared.
        /// </summary>
        public override void Unmerge()
        {
            foreach (Cell cell in this)
            {
                List<WorksheetData.CellAddress> list = new List<WorksheetData.CellAddress>();
                foreach (KeyValuePair<WorksheetData.CellAddress, WorksheetData.AreaAddress> pair in this.Worksheet.MergedAreas)
                {
                    WorksheetData.AreaAddress value = pair.Value;
                    if (((value.FirstColumn <= cell.Column) && (value.LastColumn >= cell.Column)) && ((value.FirstRow <= cell.Row) && (value.LastRow >= cell.Row)))
                    {
                        list.Add(pair.Key);
                    }
                }
                for (int i = 0; i < list.Count; i++)
                {
                    this.Worksheet.MergedAreas.Remove(list[i]);
                }
                cell.Unmerge();
                cell.CellXf.MergeCells = false;
            }
        }

        public override int Width
        {
            get
            {
                return Internal.SheetLimits.MaxColumnNumber;
            }
        }

        public override WorksheetData Worksheet
        {
            get
            {
                return this.worksheet;
            }
        }

        /// <summary>
        /// Walks InternalRows row by row. Each row is a SortedList&lt;int, Cell&gt;, so the cells
        /// within a row come out in ascending key order. Rows with no cells are skipped.
        /// </summary>
        private sealed class Enumerator : IEnumerator, IDisposable, IEnumerator<Cell>
        {
            private IEnumerator columnEnumerator;
            private IEnumerator rowEnumerator;
            private readonly WorksheetData ws;

            public Enumerator(WorksheetRange range)
            {
                this.ws = range.Worksheet;
                this.Reset();
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                // A null row enumerator means there is nothing to walk.
                if (this.rowEnumerator == null)
                {
                    return false;
                }
                // First call: start at the first row and position on its first cell; an empty
                // first row falls through to the later rows.
                if (this.columnEnumerator == null)
                {
                    this.rowEnumerator.Reset();
                    if (!this.rowEnumerator.MoveNext())
                    {
                        return false;
                    }
                    this.columnEnumerator = ((SortedList<int, Cell>) this.rowEnumerator.Current).Values.GetEnumerator();
                    this.columnEnumerator.Reset();
                    if (this.columnEnumerator.MoveNext())
                    {
                        return true;
                    }
                }
                if (this.columnEnumerator.MoveNext())
                {
                    return true;
                }
                // After a row is exhausted, the walk moves to the next row that yields at least
                // one cell.
                while (this.rowEnumerator.MoveNext())
                {
                    this.columnEnumerator = ((SortedList<int, Cell>) this.rowEnumerator.Current).Values.GetEnumerator();
                    this.columnEnumerator.Reset();
                    if (this.columnEnumerator.MoveNext())
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Takes a fresh enumerator over the rows and clears the column enumerator, so the next
            /// MoveNext starts again from the first row.
            /// </summary>
            public void Reset()
            {
                this.rowEnumerator = this.ws.InternalRows.GetEnumerator();
                this.columnEnumerator = null;
            }

            Cell IEnumerator<Cell>.Current
            {
                get
                {
                    return (Cell) this.columnEnumerator.Current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.columnEnumerator.Current;
                }
            }
        }
    }
}
