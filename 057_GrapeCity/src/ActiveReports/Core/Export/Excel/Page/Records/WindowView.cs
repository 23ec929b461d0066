/*
 * Presents either a whole-workbook window or a single sheet's window options behind one set of
 * properties. The constructor picks a private adapter by the runtime type of the object it is
 * given. Every public property forwards to that adapter and keeps no state of its own. Each
 * adapter passes through the members that apply to its source and throws NotSupportedException
 * with a resource message for the rest. Which properties work therefore depends on how the
 * WindowView was created, not on its declared type.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// The Window object has different implementations depending on the object ("Book", "Sheet", etc.) it represents:
    ///
    /// Worksheet: When you work on a particular worksheet and access it's Window object,
    /// you have access to all its properties except the ones listed below.
    ///
    /// Workbook: When you use a workbook and access its Window object, you only have access
    /// to the properties described below: <see cref="Height"/>, <see cref="Width"/>, <see cref="Left"/>, <see cref="Top"/>
    /// and <see cref="SelectedSheet"/>.
    /// </summary>
    internal class WindowView
    {
        /// <summary>
        /// Chosen once in the constructor and never replaced, so a WindowView stays a book view or
        /// a sheet view for its whole life.
        /// </summary>
        private WindowViewBase view;

        internal WindowView(object window)
        {
            // Only a WorkbookWindow yields a book view. Any other object is cast to WindowOptions,
            // so an argument of some third type fails here with an invalid cast rather than later.
            if (window is WorkbookWindow)
            {
                view = new BookWindowView((WorkbookWindow)window);
            }
            else
            {
                view = new SheetWindowView((WindowOptions)window);
            }
        }

        /// <summary>
        /// Window height.
        /// </summary>
        public double Height
        {
            get
            {
                return view.Height;
            }
            set
            {
                // Unlike the other setters, this one casts the value to ushort first, which drops
                // any fraction. Setting 120.7 stores 120, and the getter then returns 120.0.
                this.view.Height = (ushort)value;
            }
        }

        /// <summary>
        /// Window width
        /// </summary>
        public double Width
        {
            get
            {
                return view.Width;
            }
            set
            {
                // Passed through unchanged as a double; only Height narrows its value.
                this.view.Width = value;
            }
        }

        /// <summary>
        /// Window left position.
        /// </summary>
        public double Left
        {
            get
            {
                // Left and Top are positions of the workbook window; on a sheet view both throw.
                return this.view.Left;
            }
            set
            {
                this.view.Left = value;
            }
        }

        /// <summary>
        /// Window top position.
        /// </summary>
        public double Top
        {
            get
            {
                return this.view.Top;
            }
            set
            {
                this.view.Top = value;
            }
        }

        /// <summary>
        /// Sheet currently selected
        /// </summary>
        public Sheet SelectedSheet
        {
            get
            {
                // On a book view this returns a new Sheet wrapper on each read; on a sheet view
                // both accessors throw.
                return this.view.SelectedSheet;
            }
            set
            {
                this.view.SelectedSheet = value;
            }
        }

        /// <summary>
        /// Displays cell formulas.
        /// </summary>
        public bool DisplayFormulas
        {
            get
            {
                // This property and the display, pane, scroll and zoom properties below work only
                // on a sheet view; a book view throws for every one of them.
                return view.DisplayFormulas;

            }
            set
            {
                view.DisplayFormulas = value;

            }
        }

        /// <summary>
        /// Displays gridlines.
        /// </summary>
        public bool DisplayGridlines
        {
            get
            {
                // Gridline, heading and zero-value display go only to the sheet's WindowOptions.
                return view.DisplayGridlines;
            }
            set
            {
                view.DisplayGridlines = value;
            }
        }

        /// <summary>
        /// Displays row and column headings.
        /// </summary>
        public bool DisplayHeadings
        {
            get
            {
                return view.DisplayHeadings;
            }
            set
            {
                view.DisplayHeadings = value;
            }
        }

        /// <summary>
        /// Displays zero-value cells.
        /// </summary>
        public bool DisplayZeros
        {
            get
            {
                return view.DisplayZeros;
            }
            set
            {
                view.DisplayZeros = value;
            }
        }

        /// <summary>
        /// Specifies whether the current window has frozen panes.
        /// </summary>
        public bool FreezePanes
        {
            get
            {
                return view.FreezePanes;
            }
            set
            {
                // Forwarded as given; no check against SplitRow or SplitColumn happens here.
                view.FreezePanes = value;
            }
        }

        /// <summary>
        /// Horizontal split position.
        /// </summary>
        public int SplitHorizontal
        {
            get
            {
                // SplitHorizontal and SplitVertical are separate values from SplitRow and
                // SplitColumn further down. Each pair is forwarded independently, and nothing here
                // keeps them consistent.
                return view.SplitHorizontal;
            }
            set
            {
                view.SplitHorizontal = value;
            }
        }

        /// <summary>
        /// Vertical Split position.
        /// </summary>
        public int SplitVertical
        {
            get
            {
                return view.SplitVertical;
            }
            set
            {
                this.view.SplitVertical = value;
            }
        }

        /// <summary>
        /// First column visible in the window.
        /// </summary>
        public int ScrollColumn
        {
            get
            {
                return view.ScrollColumn;
            }
            set
            {
                // The value is passed through as given; no range check is made at this level.
                view.ScrollColumn = value;
            }
        }

        /// <summary>
        /// First row visible in the window.
        /// </summary>
        public int ScrollRow
        {
            get
            {
                // Forwarded with no base conversion, so whatever numbering WindowOptions uses is
                // what callers see, unlike the one-based collection indexers.
                return view.ScrollRow;
            }
            set
            {
                view.ScrollRow = value;
            }
        }

        /// <summary>
        /// Document zoom ratio.
        /// </summary>
        public int Zoom
        {
            get
            {
                return view.Zoom;
            }
            set
            {
                // Zoom is an int and is forwarded without clamping.
                view.Zoom = value;
            }
        }

        /// <summary>
        /// Displays the outline symbols, when available.
        /// </summary>
        public bool DisplayOutline
        {
            get
            {
                // Outline display has no workbook-level counterpart in the book adapter and throws
                // there.
                return this.view.DisplayOutline;
            }
            set
            {
                this.view.DisplayOutline = value;
            }
        }

        /// <summary>
        /// Indicates the top pane when panes are split.
        /// </summary>
        public int SplitRow
        {
            get
            {
                return this.view.SplitRow;
            }
            set
            {
                this.view.SplitRow = value;
            }
        }

        /// <summary>
        /// Indicates the left pane when panes are split.
        /// </summary>
        public int SplitColumn
        {
            get
            {
                return this.view.SplitColumn;
            }
            set
            {
                this.view.SplitColumn = value;
            }
        }

        /// <summary>
        /// Contract shared by the two adapters. It declares every public property of WindowView, so
        /// adding one there means overriding it in both adapters below.
        /// </summary>
        private abstract class WindowViewBase
        {
            public abstract double Height { get; set; }
            public abstract double Width { get; set; }
            public abstract double Left { get; set; }
            public abstract double Top { get; set; }
            public abstract Sheet SelectedSheet { get; set; }
            public abstract bool DisplayFormulas { get; set; }
            public abstract bool DisplayGridlines { get; set; }
            public abstract bool DisplayHeadings { get; set; }
            public abstract bool DisplayZeros { get; set; }
            public abstract bool FreezePanes { get; set; }
            public abstract int SplitHorizontal { get; set; }
            public abstract int SplitVertical { get; set; }
            public abstract int ScrollColumn { get; set; }
            public abstract int ScrollRow { get; set; }
            public abstract int Zoom { get; set; }
            public abstract bool DisplayOutline { get; set; }
            public abstract int SplitRow { get; set; }
            public abstract int SplitColumn { get; set; }
        }

        /// <summary>
        /// Adapter over a single sheet's WindowOptions. The display, pane, split, scroll and zoom
        /// members read and write the options directly, while the position, size and selected-sheet
        /// members throw.
        /// </summary>
        private class SheetWindowView : WindowViewBase
        {
            private readonly WindowOptions impl;
            /// <summary>
            /// An instance field, so the resource lookup runs once for every sheet view created;
            /// each throwing member of this class uses the same text.
            /// </summary>
            private string message = ResourceStrings.GetString("SheetStateWindow");

            public SheetWindowView(WindowOptions impl)
            {
                this.impl = impl;
            }

            public override double Height
            {
                get
                {
                    // Reading throws as well as writing, so code that copies Height between views
                    // must first know it holds a book view.
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override double Width
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override double Left
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override double Top
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override Sheet SelectedSheet
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override bool DisplayFormulas
            {
                get
                {
                    // Straight pass-through; this class adds no checks of its own.
                    return this.impl.DisplayFormulas;
                }
                set
                {
                    this.impl.DisplayFormulas = value;
                }
            }

            public override bool DisplayGridlines
            {
                get
                {
                    return this.impl.DisplayGridlines;
                }
                set
                {
                    this.impl.DisplayGridlines = value;
                }
            }

            public override bool DisplayHeadings
            {
                get
                {
                    return this.impl.DisplayHeadings;
                }
                set
                {
                    this.impl.DisplayHeadings = value;
                }
            }

            public override bool DisplayZeros
            {
                get
                {
                    return this.impl.DisplayZeros;
                }
                set
                {
                    this.impl.DisplayZeros = value;
                }
            }

            public override bool FreezePanes
            {
                get
                {
                    // FreezePanes is forwarded alone; it does not set SplitRow or SplitColumn for
                    // the caller.
                    return this.impl.FreezePanes;
                }
                set
                {
                    this.impl.FreezePanes = value;
                }
            }

            public override int SplitHorizontal
            {
                get
                {
                    // Passed to WindowOptions as is; this adapter neither clamps nor converts it.
                    return this.impl.SplitHorizontal;
                }
                set
                {
                    this.impl.SplitHorizontal = value;
                }
            }

            public override int SplitVertical
            {
                get
                {
                    return this.impl.SplitVertical;
                }
                set
                {
                    this.impl.SplitVertical = value;
                }
            }

            public override int ScrollColumn
            {
                get
                {
                    return this.impl.ScrollColumn;
                }
                set
                {
                    this.impl.ScrollColumn = value;
                }
            }

            public override int ScrollRow
            {
                get
                {
                    return this.impl.ScrollRow;
                }
                set
                {
                    this.impl.ScrollRow = value;
                }
            }

            /// <summary>
            /// Forwarded unchanged; any range the zoom must keep is not enforced here.
            /// </summary>
            public override int Zoom
            {
                get
                {
                    return this.impl.Zoom;
                }
                set
                {
                    this.impl.Zoom = value;
                }
            }

            public override bool DisplayOutline
            {
                get
                {
                    return this.impl.DisplayOutline;
                }
                set
                {
                    this.impl.DisplayOutline = value;
                }
            }

            public override int SplitRow
            {
                get
                {
                    return this.impl.SplitRow;
                }
                set
                {
                    this.impl.SplitRow = value;
                }
            }

            public override int SplitColumn
            {
                get
                {
                    return this.impl.SplitColumn;
                }
                set
                {
                    this.impl.SplitColumn = value;
                }
            }
        }

        /// <summary>
        /// Adapter over a WorkbookWindow. Size and position go straight to the window, the selected
        /// sheet is translated between an index and a Sheet wrapper, and every sheet-display member
        /// throws.
        /// </summary>
        private class BookWindowView : WindowViewBase
        {
            /// <summary>
            /// Static, so the resource string is loaded once for the type and shared by all book
            /// views, unlike the per-instance message in the sheet adapter.
            /// </summary>
            private static string message = ResourceStrings.GetString("BookStateWindow");

            private readonly Workbook3 workbook;
            private readonly WorkbookWindow impl;

            public BookWindowView(WorkbookWindow impl)
            {
                this.impl = impl;
                // The owning workbook is captured here because the SelectedSheet getter needs its
                // Sheets list to turn the stored index back into a sheet.
                this.workbook = impl.Workbook;
            }

            public override double Height
            {
                get
                {
                    // Read and written as a double here, but a value arriving through WindowView's
                    // Height setter has already been cut to a whole number.
                    return this.impl.Height;
                }
                set
                {
                    this.impl.Height = value;
                }
            }

            public override double Width
            {
                get
                {
                    return this.impl.Width;
                }
                set
                {
                    // Width, Left and Top keep their fractional part end to end.
                    this.impl.Width = value;
                }
            }

            public override double Left
            {
                get
                {
                    return this.impl.Left;
                }
                set
                {
                    this.impl.Left = value;
                }
            }

            public override double Top
            {
                get
                {
                    // Top, like Left and Width, is stored on the WorkbookWindow exactly as passed.
                    return this.impl.Top;
                }
                set
                {
                    this.impl.Top = value;
                }
            }

            public override Sheet SelectedSheet
            {
                get
                {
                    // Uses the window's SelectedSheetIndex on Sheets without any adjustment,
                    // unlike the one-based public indexers elsewhere, and wraps the result in a
                    // new Sheet.
                    return new Sheet(this.workbook.Sheets[this.impl.SelectedSheetIndex]);
                }
                set
                {
                    // Stores the sheetIndex field of the wrapped Worksheet3, so the getter later
                    // finds the same sheet as long as that field matches its position in Sheets.
                    // Passing null throws NullReferenceException when innerSheet is read.
                    this.impl.SelectedSheetIndex = value.innerSheet.sheetIndex;
                }
            }

            public override bool DisplayFormulas
            {
                get
                {
                    // Every member from here down throws with the shared book message on both get
                    // and set; a book window carries only size, position and selected sheet.
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override bool DisplayGridlines
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override bool DisplayHeadings
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override bool DisplayZeros
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override bool FreezePanes
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override int SplitHorizontal
            {
                get
                {
                    // Split positions apply only to sheet windows, so both accessors throw here.
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override int SplitVertical
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override int ScrollColumn
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override int ScrollRow
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override int Zoom
            {
                get
                {
                    // Zoom is likewise sheet-only.
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override bool DisplayOutline
            {
                get
                {
                    // DisplayOutline is unsupported on a book view, like the other display flags.
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override int SplitRow
            {
                get
                {
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }

            public override int SplitColumn
            {
                get
                {
                    // Last of the sheet-only members; like the others it throws on read, so even a
                    // plain read fails on a book view.
                    throw new NotSupportedException(message);
                }
                set
                {
                    throw new NotSupportedException(message);
                }
            }
        }
    }
}
