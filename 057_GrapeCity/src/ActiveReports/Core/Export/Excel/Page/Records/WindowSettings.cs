/*
 * Holds plain view state for a workbook window and for a single sheet's view, as mutable values
 * with defaults set up front. WindowSettings exposes public fields that its constructor
 * initialises, while SheetViewSettings wraps private fields in properties and creates its pane
 * object only on first request. Neither class checks the values it is given.
 */
using GrapeCity.SharpCells.Implementation;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal class WindowSettings
    {
        public ushort X;
        public ushort Y;

        public ushort Width;
        public ushort Height;

        public Window1Options Options;

        public ushort SelectedTabIndex;
        public ushort DisplayedTabIndex;

        public short SelectedTabsCount;
        public short TabRatio;

        /// <summary>
        /// Starts at the origin with a 100 by 100 size, the first tab both selected and displayed,
        /// and a selected-tab count of one.
        /// </summary>
        public WindowSettings()
        {
            X = 0;
            Y = 0;
            Width = 100;
            Height = 100;
            // Combines three flags with a bitwise OR, so a later plain assignment of one flag
            // would drop the other two.
            Options = Window1Options.DspHScroll | Window1Options.DspVScroll | Window1Options.BotAdorment;
            SelectedTabIndex = 0;
            DisplayedTabIndex = 0;
            // Starts at 1 to match the single tab selected at SelectedTabIndex 0.
            SelectedTabsCount = 1;
            TabRatio = 600;
        }
    }

    /// <summary>
    /// Gridlines, headings, zeros and guts start on, and every other flag starts off. The visible
    /// origin and both zoom levels start at zero.
    /// </summary>
    internal class SheetViewSettings
    {
        private bool m_displayFormulas;
        private bool m_displayGridlines = true;
        private bool m_displayHeadings = true;
        private bool m_freezePanes;
        private bool m_displayZeros = true;
        private bool m_headersColorNotDefault;
        private bool m_arabic;
        private bool m_displayGuts = true;
        private bool m_frozenNoSplit;
        private bool m_selected;
        private bool m_paged;
        private bool m_savedInPageBreakPreview;
        /// <summary>
        /// Scroll origin of the view, stored as int with no range check.
        /// </summary>
        private int m_topVisibleRow;
        private int m_leftVisibleColumn;
        private int m_headerColorIndex = 64; // $40
        private int m_zoomInPageBreakPreview;
        private int m_zoomInNormalView;
        private SheetPane m_paneData;

        /// <summary>
        /// Created on the first get, so each instance holds at most one SheetPane and returns that
        /// same object on every later call. There is no setter.
        /// </summary>
        public SheetPane PaneData
        {
            get
            {
                if (m_paneData == null)
                    m_paneData = new SheetPane();
                return m_paneData;
            }
        }

        public bool DisplayFormulas
        {
            get { return m_displayFormulas; }
            set { m_displayFormulas = value; }
        }

        public bool DisplayGridlines
        {
            get { return m_displayGridlines; }
            set { m_displayGridlines = value; }
        }

        public bool DisplayHeadings
        {
            get { return m_displayHeadings; }
            set { m_displayHeadings = value; }
        }

        public bool FreezePanes
        {
            get { return m_freezePanes; }
            set { m_freezePanes = value; }
        }

        public bool DisplayZeros
        {
            get { return m_displayZeros; }
            set { m_displayZeros = value; }
        }

        public bool HeadersColorNotDefault
        {
            get { return m_headersColorNotDefault; }
            set { m_headersColorNotDefault = value; }
        }

        public bool Arabic
        {
            get { return m_arabic; }
            set { m_arabic = value; }
        }

        public bool DisplayGuts
        {
            get { return m_displayGuts; }
            set { m_displayGuts = value; }
        }

        public bool FrozenNoSplit
        {
            get { return m_frozenNoSplit; }
            set { m_frozenNoSplit = value; }
        }

        public bool Selected
        {
            get { return m_selected; }
            set { m_selected = value; }
        }

        public bool Paged
        {
            get { return m_paged; }
            set { m_paged = value; }
        }

        public bool SavedInPageBreakPreview
        {
            get { return m_savedInPageBreakPreview; }
            set { m_savedInPageBreakPreview = value; }
        }

        public int TopVisibleRow
        {
            get { return m_topVisibleRow; }
            set { m_topVisibleRow = value; }
        }

        public int LeftVisibleColumn
        {
            get { return m_leftVisibleColumn; }
            set { m_leftVisibleColumn = value; }
        }

        /// <summary>
        /// Stored independently of HeadersColorNotDefault, so setting this index does not change
        /// that flag.
        /// </summary>
        public int HeaderColorIndex
        {
            get { return m_headerColorIndex; }
            set { m_headerColorIndex = value; }
        }

        /// <summary>
        /// Both zoom values default to zero and are stored as given, with no range check.
        /// </summary>
        public int ZoomInPageBreakPreview
        {
            get { return m_zoomInPageBreakPreview; }
            set { m_zoomInPageBreakPreview = value; }
        }

        public int ZoomInNormalView
        {
            get { return m_zoomInNormalView; }
            set { m_zoomInNormalView = value; }
        }
    }
}
