/*
 * Presents several rectangular areas as one range. The areas are copied into a list at
 * construction. Size, position, worksheet and conditional formats come from the first area alone,
 * while visibility, merging and row and column settings are read from or pushed to every area.
 * Getters that combine areas return a shared value when all areas agree and a marker (null or NaN)
 * when they differ. Enumeration walks the cells of each area in list order through a nested
 * enumerator that chains the per-area enumerators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.SharpCells;


namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class CompositeRange : Range
    {
        /// <summary>
        /// A copy of the caller's list, made by the ArrayList constructor, so later changes to that
        /// list do not change the areas; Areas exposes this copy directly.
        /// </summary>
        private ArrayList _areas;
        /// <summary>
        /// The first area, kept so that Width, Height, Row, Column and FormatConditions can answer
        /// from it without looking up the list.
        /// </summary>
        private Range _firstRange;

        public CompositeRange(IList ranges)
        {
            // An empty list is refused because the first-area lookups need at least one area to
            // exist.
            if (ranges.Count == 0)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("InternalError"), 161, "Composite range can't contain 0 areas"));
            }

            _areas = new ArrayList(ranges);
            _firstRange = (Range)ranges[0];
        }

        public override int Width
        {
            get
            {
                return _firstRange.Width;
            }
        }

        public override int Height
        {
            get
            {
                return _firstRange.Height;
            }
        }

        public override string Address(bool rowAbsolute, bool columnAbsolute, ReferenceStyle ReferenceStyle, bool External, Range RelativeTo)
        {
            var address = string.Empty;
            var addresses = new ArrayList();

            for (int i = 0; i < Areas.Count; i++)
            {
                addresses.Add(((Range)Areas[i]).Address(rowAbsolute, columnAbsolute, ReferenceStyle, External, RelativeTo));
            }

            // Joins the areas' addresses with commas in area order, each built with the same
            // arguments; for example, areas whose addresses are A1:B2 and D4 give "A1:B2,D4".
            address = (string)addresses[0];
            for (int i = 1; i < addresses.Count; i++)
            {
                address += "," + addresses[i];
            }
            return address;
        }

        /// <summary>
        /// Reads as hidden only when every area is hidden; the first visible area ends the scan
        /// with false.
        /// </summary>
        public override NullableBool Hidden
        {
            get
            {
                foreach (Range range in _areas)
                {
                    if (!(bool)range.Hidden)
                        return false;
                }
                return true;
            }
            set
            {
                foreach (Range range in _areas)
                {
                    range.Hidden = value;
                }
            }
        }

        public override FormatConditionCollection FormatConditions
        {
            get
            {
                return _firstRange.FormatConditions;
            }
        }

        /// <summary>
        /// Each area is merged on its own, so separate areas are not joined into one merged block.
        /// </summary>
        public override void Merge(bool across)
        {
            foreach (Range range in _areas)
            {
                range.Merge(across);
            }
        }

        public override void Unmerge()
        {
            foreach (Range range in _areas)
            {
                range.Unmerge();
            }
        }

        public override IEnumerator GetEnumerator()
        {
            return new CompositeRangeEnumerator(this);
        }

        public override IList Areas
        {
            get { return _areas; }
        }

        /// <summary>
        /// Sums the counts of the areas, so a cell that lies in two overlapping areas is counted
        /// twice.
        /// </summary>
        public override int Count
        {
            get
            {
                int retval = 0;
                foreach (Range range in _areas)
                {
                    retval += range.Count;
                }
                return retval;
            }
        }

        public override int Column
        {
            get
            {
                return _firstRange.Column;
            }
        }

        public override int Row
        {
            get
            {
                return _firstRange.Row;
            }
        }

        public override NullableBool UseStandardWidth
        {
            get
            {
                // Starts as null and takes the first area's value; any later area that disagrees
                // makes the result null, meaning mixed. For example, areas reporting true, true,
                // false give null, and true, true give true.
                NullableBool sum = null;
                foreach (Range range in _areas)
                {
                    if (sum == null)
                    {
                        sum = range.UseStandardWidth;
                    }
                    if ((bool)sum != (bool)range.UseStandardWidth)
                    {
                        return null;
                    }
                }
                return sum;
            }
            set
            {
                foreach (Range range in _areas)
                {
                    range.UseStandardWidth = value;
                }
            }
        }

        public override NullableBool UseStandardHeight
        {
            get
            {
                NullableBool sum = null;
                foreach (Range range in _areas)
                {
                    if (sum == null)
                    {
                        sum = range.UseStandardHeight;
                    }
                    if ((bool)sum != (bool)range.UseStandardHeight)
                    {
                        return null;
                    }
                }
                return sum;
            }
            set
            {
                foreach (Range range in _areas)
                {
                    range.UseStandardHeight = value;
                }
            }
        }

        public override double RowHeight
        {
            get
            {
                // NaN stands for mixed: the first area sets the value and any area that differs
                // returns NaN. Because NaN never equals itself, an area that reports NaN also
                // makes the result NaN.
                double sum = double.NaN;
                bool first = false;
                foreach (Range range in _areas)
                {
                    if (!first)
                    {
                        sum = range.RowHeight;
                        first = true;
                    }
                    if (sum != range.RowHeight)
                    {
                        return double.NaN;
                    }
                }
                return sum;
            }
            set
            {
                foreach (Range range in _areas)
                {
                    range.RowHeight = value;
                }
            }
        }

        public override double ColumnWidth
        {
            get
            {
                // Uses the same agreement check as RowHeight, applied to column widths.
                bool first = false;
                double sum = double.NaN;
                foreach (Range range in _areas)
                {
                    if (!first)
                    {
                        sum = range.ColumnWidth;
                        first = true;
                    }
                    if (sum != range.ColumnWidth)
                    {
                        return double.NaN;
                    }
                }
                return sum;
            }
            set
            {
                foreach (Range range in _areas)
                {
                    range.ColumnWidth = value;
                }
            }
        }

        public override Worksheet4 Worksheet
        {
            get
            {
                // Returns the worksheet of the same area as _firstRange, reached through Areas.
                return ((Range)Areas[0]).Worksheet;
            }
        }

        /// <summary>
        /// Flattens the areas into one sequence of cells: _enumerator steps through the areas and
        /// _cellEnumerator steps through the cells of the current area.
        /// </summary>
        private sealed class CompositeRangeEnumerator : IEnumerator<WorksheetCell>
        {
            private readonly IEnumerator _enumerator;
            private IEnumerator<WorksheetCell> _cellEnumerator;

            public CompositeRangeEnumerator(CompositeRange range)
            {
                _enumerator = range._areas.GetEnumerator();
            }

            WorksheetCell IEnumerator<WorksheetCell>.Current
            {
                get { return _cellEnumerator.Current; }
            }

            object IEnumerator.Current
            {
                get { return _cellEnumerator.Current; }
            }

            /// <summary>
            /// Advances through the current area's cells. When they run out, it moves to the next
            /// area and tries that area's first cell, skipping areas that yield no cells, and
            /// returns false once no areas remain.
            /// </summary>
            private bool InternalMoveNext()
            {
                bool result = _cellEnumerator.MoveNext();
                while (!result)
                {
                    if (_enumerator.MoveNext())
                    {
                        // The area's enumerator must implement IEnumerator<WorksheetCell>, or this
                        // cast throws InvalidCastException.
                        _cellEnumerator = (IEnumerator<WorksheetCell>)((Range)_enumerator.Current).GetEnumerator();
                        result = _cellEnumerator.MoveNext();
                    }
                    else
                        return false;
                }
                return true;
            }

            public bool MoveNext()
            {
                // A null inner enumerator means enumeration has not started or was Reset, so the
                // first area is loaded here; with no area the sequence is empty.
                if (_cellEnumerator == null)
                {
                    if (_enumerator.MoveNext())
                    {
                        _cellEnumerator = (IEnumerator<WorksheetCell>)((Range)_enumerator.Current).GetEnumerator();
                    }
                    else
                        return false;
                }
                return InternalMoveNext();
            }

            public void Reset()
            {
                // Clearing the inner enumerator makes the next MoveNext start again from the first
                // area.
                _enumerator.Reset();
                _cellEnumerator = null;
            }

            public void Dispose()
            {
            }
        }
    }
}
