/*
 * Manages a worksheet's conditional-format groups as seen from one set of cell ranges. On
 * construction and after Delete(), the ranges are compared cell by cell with each group's
 * locations, and the first group that overlaps them sets the access mode. An exact match allows
 * edits, ranges lying inside a larger group make the collection read-only, and a partial overlap
 * or a smaller group inside the ranges blocks access. Count, indexing, enumeration and
 * AddCondition branch on that mode, and AddCondition may create and register a new group. Delete()
 * cuts the ranges out of every group's locations by rectangle subtraction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.SharpCells;


namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class FormatConditionCollection : IEnumerable
    {
        /// <summary>
        /// Set by ResolveAccessMode and by AddCondition when it creates a group; Count, the
        /// indexer, GetEnumerator, Delete(int) and AddCondition check it before they touch
        /// _conditions.
        /// </summary>
        private AccessMode _mode;
        private Worksheet4 _worksheet;
        /// <summary>
        /// The CellRange4 ranges that this collection stands for; used in the comparison with each
        /// group and as the locations of a newly created group.
        /// </summary>
        private ArrayList _range;
        /// <summary>
        /// The matched group, or null when the mode is None or NotCreated.
        /// </summary>
        private ConditionalFormatData _conditions = null;

        public FormatConditionCollection(Worksheet4 worksheet, ArrayList location)
        {
            _range = location;
            _worksheet = worksheet;

            ResolveAccessMode(out _mode, out _conditions, worksheet);
        }

        internal void ResolveAccessMode(out AccessMode result, out ConditionalFormatData conditions, Worksheet4 worksheet)
        {
            // Groups are tried in worksheet order. A NotIntersects result moves on to the next
            // group, and any other result ends the search, so an earlier partial overlap hides a
            // later exact match.
            foreach (ConditionalFormatData item in _worksheet.FormatConditions)
            {
                var mode = CalculateIntersection(_range, item.Locations);

                switch (mode)
                {
                    case IntersectionMode.Contains:
                    case IntersectionMode.Intersects:
                        conditions = null;
                        result = AccessMode.None;
                        return;
                    case IntersectionMode.Equal:
                        conditions = item;
                        result = AccessMode.All;
                        return;
                    case IntersectionMode.Subset:
                        result = AccessMode.ReadOnly;
                        conditions = item;
                        return;
                }
            }
            conditions = null;
            result = AccessMode.NotCreated;
        }

        private IntersectionMode CalculateIntersection(ArrayList range, ArrayList cond)
        {
            // rangeCovered adds up each range's area without removing overlaps, while the set
            // itself holds each cell only once.
            int rangeCovered = 0;
            var colls = new CellSet();

            foreach (CellRange4 cr in range)
            {
                rangeCovered += colls.AddRange(cr);
            }

            var trueCount = 0;
            var falseCount = 0;
            foreach (CellRange4 cr in cond)
            {
                // Counts each cell of the group's locations as inside (trueCount) or outside
                // (falseCount) the collection's cells.
                colls.CellsCount(cr, ref trueCount, ref falseCount);
            }

            // Example with one 2×2 range (rangeCovered 4): a group area that is the same 2×2 gives
            // 4 inside and 0 outside, which is Equal. A 2×3 area around it gives 4 and 2, which is
            // Subset. A 1×2 area inside it gives 2 and 0, which is Contains. A disjoint area gives
            // 0 inside, which is NotIntersects.
            if (falseCount == 0 && trueCount == rangeCovered)
            {
                return IntersectionMode.Equal;
            }

            if (trueCount == 0)
            {
                return IntersectionMode.NotIntersects;
            }

            if (falseCount != 0 && trueCount == rangeCovered)
            {
                return IntersectionMode.Subset;
            }

            if (falseCount == 0 && trueCount < rangeCovered)
            {
                return IntersectionMode.Contains;
            }

            return IntersectionMode.Intersects;
        }

        public AccessMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// Removes the collection's cells from every group on the worksheet. Each location
        /// rectangle is split by subtracting every range in turn, the surviving pieces replace the
        /// group's locations, and groups left with no locations are removed afterwards. The mode
        /// and the matched group are then resolved again.
        /// </summary>
        public void Delete()
        {
            var isEmpty = new ArrayList();

            foreach (ConditionalFormatData cond in _worksheet.FormatConditions)
            {
                var newRanges = new ArrayList();
                foreach (CellRange4 cr in cond.Locations)
                {
                    var pieces = new ArrayList();
                    pieces.Add(cr);
                    foreach (CellRange4 rr in _range)
                    {
                        var next = new ArrayList();
                        foreach (CellRange4 piece in pieces)
                        {
                            // Each range is subtracted from every piece produced so far, so pieces
                            // can only shrink or split.
                            next.AddRange(Minus(rr, piece));
                        }
                        pieces = next;
                    }
                    foreach (CellRange4 newRange in pieces)
                    {
                        newRanges.Add(newRange);
                    }
                }
                cond.Locations.Clear();
                cond.Locations.AddRange(newRanges);
                if (newRanges.Count == 0)
                {
                    isEmpty.Add(cond);
                }
            }

            // Removal waits until the walk over FormatConditions has finished, so that collection
            // is not changed while it is being enumerated.
            foreach (ConditionalFormatData cond in isEmpty)
            {
                _worksheet.FormatConditions.Remove(cond);
            }

            ResolveAccessMode(out _mode, out _conditions, _worksheet);
        }

        public void Delete(int index)
        {
            // Removes only in All mode and only while more than one condition remains; otherwise
            // the call does nothing, so the last condition of a group cannot be removed this way.
            if (Count > 1 && Mode == AccessMode.All)
            {
                _conditions.Conditions.RemoveAt(index);
            }
        }

        internal FormatConditionAdapter this[int index]
        {
            get
            {
                if (Mode == AccessMode.All || Mode == AccessMode.ReadOnly)
                {
                    // A new adapter is built on each read, so wrappers cached by one adapter are
                    // not shared with the next.
                    return new FormatConditionAdapter((FormatCondition2)_conditions.Conditions[index], this);
                }
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "Format Condition", index));
            }
        }

        internal FormatConditionAdapter AddCondition(FormatConditionType fmtCondTypetype, FormatConditionOperator cond, string formula1, string formula2)
        {
            // Both formulas are parsed before the mode is checked, so a parse failure surfaces
            // even when the add would be refused.
            Formula2 f1 = Formula2.Parse(formula1, Worksheet.Workbook, Worksheet, ReferenceStyle.A1, 0, 0);
            Formula2 f2 = Formula2.Parse(formula2, Worksheet.Workbook, Worksheet, ReferenceStyle.A1, 0, 0);

            // A group holds at most three conditions here. With Count at 3 in All mode, or in
            // ReadOnly or None mode, the call falls through to the exception.
            if (_mode == AccessMode.All && Count < 3)
            {
                return AddNew(fmtCondTypetype, cond, f1, f2);
            }
            if (_mode == AccessMode.NotCreated)
            {
                // With no matching group, a new one is created over this collection's ranges and
                // registered on the worksheet, and the mode switches to All, so later calls append
                // to it.
                _conditions = new ConditionalFormatData();
                _conditions.Locations.AddRange(_range);
                _worksheet.FormatConditions.Add(_conditions);
                _mode = AccessMode.All;
                return AddNew(fmtCondTypetype, cond, f1, f2);
            }
            throw new NotSupportedException(ResourceStrings.GetString("FormatConditionReadOnly"));
        }

        private FormatConditionAdapter AddNew(FormatConditionType type, FormatConditionOperator cond, Formula2 f1, Formula2 f2)
        {
            FormatCondition2 impl = new FormatCondition2();
            impl.Type = type;
            impl.CondOperator = cond;
            impl.Formula1 = f1;
            impl.Formula2 = f2;
            _conditions.Conditions.Add(impl);

            return new FormatConditionAdapter(impl, this);
        }

        /// <summary>
        /// Returns the parts of cr outside rr: nothing when they are equal, cr itself when they
        /// do not overlap, and otherwise up to four pieces trimmed to cr.
        /// </summary>
        private static ArrayList Minus(CellRange4 rr, CellRange4 cr)
        {
            var result = new ArrayList();
            // Equal rectangles leave nothing. Otherwise the bounds test keeps cr whole when rr
            // lies entirely above, below, to the left of or to the right of it.
            if (!rr.Equals(cr))
            {
                if (rr.Cell2.Row.Index < cr.Cell1.Row.Index || rr.Cell1.Row.Index > cr.Cell2.Row.Index
                    || rr.Cell2.Col.Index < cr.Cell1.Col.Index || rr.Cell1.Col.Index > cr.Cell2.Col.Index)
                {
                    result.Add(cr);
                }
                else
                {
                    // The four pieces surround rr without overlapping: cr1 to its left, cr2 below,
                    // cr3 to its right and cr4 above. Any piece that fails IsValid is dropped.
                    // Example with cr at rows 0–9, columns 0–9 and rr at rows 3–5, columns 3–5:
                    // cr1 is rows 3–9, columns 0–2 (21 cells); cr2 is rows 6–9, columns 3–9 (28);
                    // cr3 is rows 0–5, columns 6–9 (24); and cr4 is rows 0–2, columns 0–5 (18).
                    // That makes 91, cr's 100 cells minus rr's 9.
                    var cr1 = new CellRange4(new CellRange4.Cell(cr.Cell1.Col.Index, rr.Cell1.Row.Index), new CellRange4.Cell(rr.Cell1.Col.Index - 1, cr.Cell2.Row.Index));
                    var cr2 = new CellRange4(new CellRange4.Cell(rr.Cell1.Col.Index, rr.Cell2.Row.Index + 1), new CellRange4.Cell(cr.Cell2.Col.Index, cr.Cell2.Row.Index));
                    var cr3 = new CellRange4(new CellRange4.Cell(rr.Cell2.Col.Index + 1, cr.Cell1.Row.Index), new CellRange4.Cell(cr.Cell2.Col.Index, rr.Cell2.Row.Index));
                    var cr4 = new CellRange4(new CellRange4.Cell(cr.Cell1.Col.Index, cr.Cell1.Row.Index), new CellRange4.Cell(rr.Cell2.Col.Index, rr.Cell1.Row.Index - 1));

                    RangeShifter.Trunc(cr, ref cr1);
                    RangeShifter.Trunc(cr, ref cr2);
                    RangeShifter.Trunc(cr, ref cr3);
                    RangeShifter.Trunc(cr, ref cr4);

                    if (RangeShifter.IsValid(cr1))
                    {
                        result.Add(cr1);
                    }
                    if (RangeShifter.IsValid(cr2))
                    {
                        result.Add(cr2);
                    }
                    if (RangeShifter.IsValid(cr3))
                    {
                        result.Add(cr3);
                    }
                    if (RangeShifter.IsValid(cr4))
                    {
                        result.Add(cr4);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True when any of b's four corners lies inside a, tested with IntersectsVertex.
        /// Rectangles that cross with no corner inside the other, such as a wide, short range over
        /// a narrow, tall one, give false.
        /// </summary>
        private static bool Contains(CellRange4 a, CellRange4 b)
        {
            if (IntersectsVertex(a, b.Cell1.Row.Index, b.Cell1.Col.Index)
                || IntersectsVertex(a, b.Cell2.Row.Index, b.Cell1.Col.Index)
                || IntersectsVertex(a, b.Cell1.Row.Index, b.Cell2.Col.Index)
                || IntersectsVertex(a, b.Cell2.Row.Index, b.Cell2.Col.Index))
            {
                return true;
            }
            return false;
        }

        private static bool IntersectsVertex(CellRange4 a, int row, int col)
        {
            if ((row >= a.Cell1.Row.Index) && (row <= a.Cell2.Row.Index) && (col >= a.Cell1.Col.Index) && (col <= a.Cell2.Col.Index))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// NotCreated reports 0, ReadOnly and All report the number of conditions in the matched
        /// group, and None throws.
        /// </summary>
        public int Count
        {
            get
            {
                if (Mode == AccessMode.NotCreated)
                    return 0;
                if (Mode != AccessMode.None)
                {
                    return _conditions.Conditions.Count;
                }
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), "property Count. You have more than one different format conditions on this area"));
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Unlike Count, which reports 0 in NotCreated mode, this throws instead of returning
            // an empty sequence.
            if (Mode == AccessMode.All || Mode == AccessMode.ReadOnly)
            {
                return new FormatConditionEnumerator(this);
            }
            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("Unsupported"), "property Count. You have more than one different format conditions on this area"));
        }

        public Worksheet4 Worksheet
        {
            get
            {
                return _worksheet;
            }
        }

        /// <summary>
        /// Holds a set of (row, column) cells as a sorted list of rows, each holding a sorted list
        /// of columns; Add ignores cells already present.
        /// </summary>
        private class CellSet
        {
            private SortedList _rows = new SortedList();

            public bool this[int row, int column]
            {
                get
                {
                    if (!_rows.Contains(row))
                        return false;
                    if (!((SortedList)_rows[row]).Contains(column))
                        return false;
                    return true;
                }
            }

            public void CellsCount(CellRange4 cr, ref int trueCount, ref int falseCount)
            {
                // Bounds are inclusive, hence the + 1; a cell covered by two overlapping group
                // rectangles is counted once for each rectangle.
                for (var i = cr.Cell1.Row.Index; i < cr.Cell2.Row.Index + 1; i++)
                {
                    for (int j = cr.Cell1.Col.Index; j < cr.Cell2.Col.Index + 1; j++)
                    {
                        if (this[i, j])
                        {
                            trueCount = trueCount + 1;
                        }
                        else
                        {
                            falseCount = falseCount + 1;
                        }
                    }
                }
            }

            public void Add(int row, int column)
            {
                if (!_rows.Contains(row))
                    _rows.Add(row, new SortedList());
                var r = (SortedList)_rows[row];
                if (!r.Contains(column))
                    r.Add(column, 1);
            }

            public int AddRange(CellRange4 cr)
            {
                for (var i = cr.Cell1.Row.Index; i < cr.Cell2.Row.Index + 1; i++)
                {
                    for (int j = cr.Cell1.Col.Index; j < cr.Cell2.Col.Index + 1; j++)
                        Add(i, j);
                }
                // Returns the rectangle's full cell count even when some of its cells were already
                // in the set.
                return (cr.Cell2.Row.Index - cr.Cell1.Row.Index + 1) * (cr.Cell2.Col.Index - cr.Cell1.Col.Index + 1);
            }
        }

        /// <summary>
        /// Walks the matched group's conditions and wraps the current one in a new adapter on every
        /// read of Current.
        /// </summary>
        private class FormatConditionEnumerator : IEnumerator
        {
            private IEnumerator _enumerator;
            private FormatConditionCollection _conditions;

            public FormatConditionEnumerator(FormatConditionCollection conditions)
            {
                _enumerator = conditions._conditions.Conditions.GetEnumerator();
                _conditions = conditions;
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            public object Current
            {
                get
                {
                    return new FormatConditionAdapter((FormatCondition2)_enumerator.Current, _conditions);
                }
            }

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }
        }

        /// <summary>
        /// ReadOnly: the ranges lie inside a larger group. All: they match a group exactly. None:
        /// the first overlapping group covers only part of them or lies strictly inside them.
        /// NotCreated: no group overlaps them.
        /// </summary>
        public enum AccessMode
        {
            ReadOnly,
            All,
            None,
            NotCreated,
        }

        private enum IntersectionMode
        {
            Equal,
            Contains,
            Subset,
            Intersects,
            NotIntersects,
        }
    }
}
