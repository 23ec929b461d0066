/*
 * Wraps one stored page-break record (RowRange3), which belongs to a page-break collection and a
 * worksheet, and presents it as a manual, full-width break. Location builds a range on the break's
 * row from its first to its last column, and setting Location moves only the row. Setting Type to
 * None removes the record from its owner, and any other value is ignored.
 */
using System;
using System.Resources;
using GrapeCity.SharpCells;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class PageBreakAdapter
    {
        private Worksheet4 _sheet;
        private PageBreakCollection2 _owner;
        internal RowRange3 pageBreakData;

        public PageBreakAdapter(RowRange3 impl, PageBreakCollection2 owner, Worksheet4 ws)
        {
            pageBreakData = impl;
            _owner = owner;
            _sheet = ws;
        }

        public PageBreakExtent Extent
        {
            get
            {
                return PageBreakExtent.Full;
            }
        }

        public Range Location
        {
            get
            {
                return Range.GetRange(_sheet, pageBreakData.Row, pageBreakData.FirstColumn, pageBreakData.Row, pageBreakData.LastColumn);
            }
            set
            {
                pageBreakData.Row = value.Row;
            }
        }

        public PageBreak Type
        {
            get
            {
                return PageBreak.Manual;
            }
            set
            {
                if (value == PageBreak.None)
                    Delete();
            }
        }

        public void Delete()
        {
            _owner.Remove(this);
        }
    }
}
