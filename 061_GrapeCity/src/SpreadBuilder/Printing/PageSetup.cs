using System.Drawing.Printing;

namespace GrapeCity.SpreadBuilder.Printing
{
    /// <summary>
    /// Print settings of a sheet. Margins are in points. The writers emit the margin records only
    /// when a margin was set, and the SETUP record only when another setting was; a
    /// FirstPageNumber of short.MinValue means automatic numbering.
    /// </summary>
    public class PageSetup
    {
        /// <summary>
        /// Defaults are in points at 72 per inch: 54 is 0.75 inch for left and right, and 72 is 1
        /// inch for top and bottom.
        /// </summary>
        private float leftMargin = 54f, rightMargin = 54f, topMargin = 72f, bottomMargin = 72f;
        /// <summary>
        /// 36 points is half an inch; these two setters raise the SETUP flag, not the margin flag.
        /// </summary>
        private float headerMargin = 36f, footerMargin = 36f;
        private PaperKind paperSize = PaperKind.Letter;
        /// <summary>
        /// Fit-to defaults to one page wide by one page tall.
        /// </summary>
        private ushort zoom = 100, fitToPagesWide = 1, fitToPagesTall = 1;
        private short firstPageNumber = short.MinValue;
        private PagePrintOrder order = PagePrintOrder.DownThenOver;
        private PagePrintOrientation orientation = PagePrintOrientation.Portrait;
        private bool blackAndWhite, draft, printNotes, fitToPage;
        /// <summary>
        /// Both flags start false, so an untouched PageSetup reports nothing to write; each setter
        /// raises its flag even when it assigns the value already held, e.g. setting LeftMargin to
        /// 54 still marks margins dirty.
        /// </summary>
        private bool marginsDirty, setupDirty;

        /// <summary>
        /// The four page margins share one flag, so after any one of them is set the flag cannot
        /// tell which margin changed.
        /// </summary>
        public float LeftMargin { get { return leftMargin; } set { leftMargin = value; marginsDirty = true; } }
        public float RightMargin { get { return rightMargin; } set { rightMargin = value; marginsDirty = true; } }
        public float TopMargin { get { return topMargin; } set { topMargin = value; marginsDirty = true; } }
        public float BottomMargin { get { return bottomMargin; } set { bottomMargin = value; marginsDirty = true; } }
        public float HeaderMargin { get { return headerMargin; } set { headerMargin = value; setupDirty = true; } }
        public float FooterMargin { get { return footerMargin; } set { footerMargin = value; setupDirty = true; } }
        public PaperKind PaperSize { get { return paperSize; } set { paperSize = value; setupDirty = true; } }
        public ushort Zoom { get { return zoom; } set { zoom = value; setupDirty = true; } }
        public ushort FitToPagesWide { get { return fitToPagesWide; } set { fitToPagesWide = value; setupDirty = true; } }
        public ushort FitToPagesTall { get { return fitToPagesTall; } set { fitToPagesTall = value; setupDirty = true; } }
        public short FirstPageNumber { get { return firstPageNumber; } set { firstPageNumber = value; setupDirty = true; } }
        public PagePrintOrder Order { get { return order; } set { order = value; setupDirty = true; } }
        public PagePrintOrientation Orientation { get { return orientation; } set { orientation = value; setupDirty = true; } }
        public bool BlackAndWhite { get { return blackAndWhite; } set { blackAndWhite = value; setupDirty = true; } }
        public bool Draft { get { return draft; } set { draft = value; setupDirty = true; } }
        public bool PrintNotes { get { return printNotes; } set { printNotes = value; setupDirty = true; } }
        public bool FitToPage { get { return fitToPage; } set { fitToPage = value; setupDirty = true; } }

        /// <summary>
        /// Returns the flag without clearing it; nothing in this class resets it, so once raised it
        /// stays raised for the object's life.
        /// </summary>
        internal bool AreMarginsDirty()
        {
            return marginsDirty;
        }

        /// <summary>
        /// True once any setting other than the four page margins has been assigned, header and
        /// footer margins included; like the margin flag, it is never reset here.
        /// </summary>
        internal bool IsSetupRecordDirty()
        {
            return setupDirty;
        }
    }
}
