/*
 * Presents a whole worksheet as a Range with its origin at 0,0 and the worksheet's maximum width
 * and height. Merge and FormatConditions delegate to a WorksheetRange that spans the maximum row
 * and column numbers, and Address is not supported. Enumeration and Unmerge only visit cells that
 * are actually stored in the worksheet's row groups, not every address in the grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using GrapeCity.SharpCells;
using GrapeCity.SharpCells.Implementation;


namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class WorksheetRange2 : Range
    {
        private readonly Worksheet4 worksheet;
        
        public WorksheetRange2(Worksheet4 worksheet)
            : base()
        {
            this.worksheet = worksheet;
        }

        public override int Width
        {
            get { return WorksheetLimits.MaxColumnNumber; }
        }
        public override int Height
        {
            get { return WorksheetLimits.MaxRowNumber; }
        }

        /// <summary>
        /// Returns the range itself, so iterating Cells runs the same RangeEnumerator.
        /// </summary>
        public override Range Cells
        {
            get { return this; }
        }

        public override string Address(bool rowAbsolute, bool columnAbsolute, GrapeCity.SharpCells.ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
        {
            throw new NotSupportedException(ResourceStrings.GetString("WorksheetRangeAddress"));
        }

        public override Worksheet4 Worksheet
        {
            get { return this.worksheet; }
        }


        /// <summary>
        /// A whole sheet is one area, so the list has a single element: this range.
        /// </summary>
        public override IList Areas
        {
            get { return new Range[] { this }; }
        }

        public override void Merge(bool across)
        {
            new WorksheetRange(this.Worksheet, 0, 0, WorksheetLimits.MaxRowNumber, WorksheetLimits.MaxColumnNumber).Merge(across);
        }

        public override FormatConditionCollection FormatConditions
        {
            get
            {
                return new WorksheetRange(Worksheet, 0, 0, WorksheetLimits.MaxRowNumber, WorksheetLimits.MaxColumnNumber).FormatConditions;
            }
        }
        /// <summary>
        /// Merged ranges are found through stored cells, so a merged range is removed only when it
        /// contains at least one cell the enumeration visits.
        /// </summary>
        public
        override void Unmerge()
        {
            foreach (WorksheetCell ri in this)
            {
                List<Worksheet4.CellKey> lrk = new List<Worksheet4.CellKey>();
                // Keys are collected first and removed after the scan, so MergedRanges is not
                // changed while it is being enumerated.
                foreach (System.Collections.Generic.KeyValuePair<Worksheet4.CellKey, Worksheet4.CellRange> kvp in this.Worksheet.MergedRanges)
                {
                    Worksheet4.CellRange MR = kvp.Value;
                    if (MR.FirstColumn <= ri.Column && MR.LastColumn >= ri.Column && MR.FirstRow <= ri.Row && MR.LastRow >= ri.Row) {
                        lrk.Add(kvp.Key);
                    }
                }
                for (int i = 0; i < lrk.Count; i++)
                {
                    this.Worksheet.MergedRanges.Remove(lrk[i]);
                }
                // Removes the cell's own merge state and format flag as well as the
                // worksheet-level range entries.
                ri.ClearMerged();
                ri.Format.MergeCells = false;
            }
        }


        public override IEnumerator GetEnumerator() { return new RangeEnumerator(this); }

        /// <summary>
        /// Walks RowCellGroups in group order, then each group's SortedList values in key order.
        /// </summary>
        sealed class RangeEnumerator : System.Collections.Generic.IEnumerator<WorksheetCell>
        {
            private readonly Worksheet4 _Worksheet;
            System.Collections.IEnumerator sorted;
            System.Collections.IEnumerator unsorted;

            public RangeEnumerator(WorksheetRange2 range)
            {
                this._Worksheet = range.Worksheet;
                this.Reset();
            }

            WorksheetCell System.Collections.Generic.IEnumerator<WorksheetCell>.Current { 
                get { return (WorksheetCell)this.unsorted.Current; } }

            object IEnumerator.Current { get { return unsorted.Current; } }

            /// <summary>
            /// A null sorted means there is nothing to walk. A null unsorted means no group has
            /// been opened since Reset.
            /// </summary>
            public bool MoveNext()
            {
                if (sorted == null) return false;
                if (unsorted == null)
                {
                    sorted.Reset();
                    if (!sorted.MoveNext()) return false;
                    unsorted = ((SortedList<int,WorksheetCell>)sorted.Current).Values.GetEnumerator();
                    unsorted.Reset();
                    // When the first group is empty, the recursive call finds unsorted set and
                    // continues through the later groups.
                    return unsorted.MoveNext() || MoveNext();
                }
                else
                {
                    if (!unsorted.MoveNext())
                    {
                        // Skips groups that have no cells and stops with false when the last group
                        // is passed.
                        while (sorted.MoveNext())
                        {
                            unsorted = ((SortedList<int,WorksheetCell>)sorted.Current).Values.GetEnumerator();
                            unsorted.Reset();
                            if (unsorted.MoveNext()) return true;
                        }
                        return false;
                    }
                    else return true;
                }
            }

            /// <summary>
            /// Takes a new enumerator over the row groups and clears the inner one, so the next
            /// MoveNext starts from the first group.
            /// </summary>
            public void Reset()
            {
                sorted = _Worksheet.RowCellGroups.GetEnumerator();
                unsorted = null;
            }

            public void Dispose()
            {
            }
        }

        public override int Column
        {
            get { return 0; }
        }

        public override int Row
        {
            get { return 0; }
        }

        public override int Count
        {
            // Reports the full grid size, not the number of stored cells that enumeration yields.
            get { return WorksheetLimits.MaxRowsCount * WorksheetLimits.MaxColumnsCount; }
        }
    }
}
