using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Represents a manual page break on a worksheet.
    /// </summary>
    internal sealed class PageBreakItem
    {
        /// <summary>
        /// The page break is held as a VerticalPageBreak, whatever its Extent says.
        /// </summary>
        private VerticalPageBreak pageBreak;

        internal PageBreakItem(VerticalPageBreak pageBreak)
        {
            this.pageBreak = pageBreak;
        }

        /// <summary>
        /// Extent of the page break (i.e column or row)
        /// </summary>
        public GrapeCity.SharpCells.PageBreakExtent Extent
        {
            get
            {
                return pageBreak.Extent;
            }
        }

        /// <summary>
        /// Gets the location of the page break.
        /// </summary>
        public CellRange3 Location
        {
            // Each read wraps the location in a new CellRange3.
            get { return new CellRange3(this.pageBreak.Location); }
        }

        /// <summary>
        /// Gets or sets the Page break type.
        /// </summary>
        public GrapeCity.SharpCells.PageBreak Type
        {
            get
            {
                return pageBreak.Type;
            }
            set
            {
                pageBreak.Type = value;
            }
        }

        /// <summary>
        /// Deletes the page break.
        /// </summary>
        public void Delete()
        {
            // After this call the wrapper still points at the deleted break.
            pageBreak.Delete();
        }
    }
}
