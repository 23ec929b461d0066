/*
 * Wraps one page-break adapter. Extent is read-only and Type can be changed. Location wraps the
 * adapter's location in a new CellRange3 on each read, and Delete passes straight to the adapter.
 */
using GrapeCity.SharpCells;
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal sealed class PageBreak2
    {
        /// <summary>
        /// The adapter behind every member; it is set only by the constructor.
        /// </summary>
        private PageBreakAdapter _pageBreak;

        internal PageBreak2(PageBreakAdapter pageBreak)
        {
            _pageBreak = pageBreak;
        }

        public PageBreakExtent Extent
        {
            get
            {
                return _pageBreak.Extent;
            }
        }

        public CellRange3 Location
        {
            get
            {
                return new CellRange3(_pageBreak.Location);
            }
        }

        public PageBreak Type
        {
            get
            {
                return _pageBreak.Type;
            }
            set
            {
                _pageBreak.Type = value;
            }
        }

        public void Delete()
        {
            _pageBreak.Delete();
        }

    }
}
