/*
 * Presents the horizontal page breaks of several sheets as one flat collection. Only Worksheet4
 * entries in the sheet list take part; counting, indexing, adding, removing and enumeration skip
 * the others. Each item is handed out as a new PageBreakAdapter built around the stored RowRange3
 * and its sheet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class PageBreakCollection2 : IEnumerable
    {
        private IList<Worksheet3> sheets;
        public PageBreakCollection2(IList<Worksheet3> sheets)
        {
            this.sheets = sheets;
        }

        public void Remove(PageBreakAdapter hPageBreak)
        {
            // A break is removed only from a sheet that holds it and is also the adapter's
            // location sheet.
            foreach (Worksheet3 range in sheets)
            {
                if (range is Worksheet4)
                {
                    Worksheet4 sheet = (Worksheet4)range;
                    if (sheet.HPageBreaks.Contains(hPageBreak.pageBreakData) && sheet == hPageBreak.Location.Worksheet)
                        sheet.HPageBreaks.Remove(hPageBreak.pageBreakData);
                }
            }
        }

        public int Count
        {
            get
            {
                int count = 0;
                foreach (Worksheet3 range in sheets)
                {
                    if (range is Worksheet4)
                    {
                        Worksheet4 sheet = (Worksheet4)range;
                        count += sheet.HPageBreaks.Count;
                    }
                }

                return count;
            }
        }

        public PageBreakAdapter this[int index]
        {
            get
            {
                foreach (Worksheet3 range in sheets)
                {
                    if (range is Worksheet4)
                    {
                        Worksheet4 sheet = (Worksheet4)range;
                        // The index is reduced by each sheet's count until it falls within one
                        // sheet. With 2 breaks on the first sheet and 3 on the second, index 3
                        // becomes 1 and returns the second sheet's break at position 1.
                        if (sheet.HPageBreaks.Count - 1 >= index)
                            return new PageBreakAdapter((RowRange3)sheet.HPageBreaks[index], this, sheet);
                        index -= sheet.HPageBreaks.Count;

                    }
                }

                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "HPageBreak", index));
            }
        }

        public PageBreakAdapter Add(Range location)
        {
            // One RowRange3 for the location's row is added to every Worksheet4, and the returned
            // adapter refers to the first of those sheets.
            RowRange3 breakRow = new RowRange3(location.Row);
            Worksheet4 sheet = null;

            foreach (Worksheet3 range in sheets)
            {
                if (range is Worksheet4)
                {
                    Worksheet4 current = (Worksheet4)range;
                    if (sheet == null)
                        sheet = current;
                    current.HPageBreaks.Add(breakRow);
                }
            }

            if (sheet != null)
                return new PageBreakAdapter(breakRow, this, sheet);

            // Reached only when the list holds no Worksheet4.
            throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString("NotFound"), "Sheet", location.Worksheet.Name));
        }

        public IEnumerator GetEnumerator()
        {
            return new PageBreakEnumerator(this);
        }

        private class PageBreakEnumerator : IEnumerator
        {
            /// <summary>
            /// enumeratorRange walks the sheet list; enumerator walks the breaks of the current
            /// sheet.
            /// </summary>
            private IEnumerator enumeratorRange;
            private IEnumerator enumerator;
            private PageBreakCollection2 breaks;
            /// <summary>
            /// Stays true until the first MoveNext, which must start on a sheet instead of
            /// advancing an inner enumerator that does not exist yet.
            /// </summary>
            private bool isFirst = true;
            public PageBreakEnumerator(PageBreakCollection2 breaks)
            {
                this.breaks = breaks;
                Reset();
            }

            #region IEnumerator Members

            public bool MoveNext()
            {
                if (!isFirst && enumerator.MoveNext())
                    return true;
                isFirst = false;
                // Moves to the next Worksheet4 that has at least one break; sheets with no breaks
                // are passed over.
                while (enumeratorRange.MoveNext())
                {
                    if (enumeratorRange.Current is Worksheet4)
                    {
                        Worksheet4 sheetCurrent =
                            (Worksheet4)enumeratorRange.Current;
                        enumerator = sheetCurrent.HPageBreaks.GetEnumerator();
                        if (enumerator.MoveNext())
                            return true;
                    }
                }
                return false;
            }

            public void Reset()
            {
                enumeratorRange = breaks.sheets.GetEnumerator();
                // Restarts the sheet walk. The old inner enumerator is ignored because isFirst is
                // set again.
                isFirst = true;
            }

            public object Current
            {
                get
                {
                    // Builds a new adapter on each read, so two reads of Current give distinct
                    // objects for the same break.
                    return new PageBreakAdapter((RowRange3)enumerator.Current, breaks, (Worksheet4)enumeratorRange.Current);
                }
            }

            #endregion
        }
    }
}
