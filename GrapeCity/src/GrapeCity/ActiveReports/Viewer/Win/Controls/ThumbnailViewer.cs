/*
 * Lays out page thumbnails in a scrollable grid, paints only the rows in view, and tracks one
 * selected page that is driven by mouse clicks and by arrow and paging keys. RecalcLayout turns
 * the client width, thumbnail size and font height into column and row counts and a scroll area.
 * GetImageRect, IndexFromPoint and OnPaint all rely on those cached counts and on one row pitch:
 * thumbnail height plus label height plus vertical gap. Images are fetched from PageGetter on
 * every paint, so none are cached here. Setting SelectedIndex scrolls the page into view, repaints
 * and raises SelectedPageChanged; once disposed, scrolling, layout and hit tests do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    [ToolboxItem(false)]
    internal class ThumbnailViewer : ScrollableControl, IColorableControl
    {
        /// <summary>
        /// Tells RecalcLayout whether it may scroll to the selection after the layout changes.
        /// SuppressScroll is passed when only the page count changes, so adding pages leaves the
        /// view where it is.
        /// </summary>
        private enum Mode
        {
            None,
            SuppressScroll
        }

        public override Color BackColor { get; set; } = Color.White;
        public Color SelectedBackColor { get; set; } = SystemColors.Highlight;

        public Color BorderColor { get; set; } = Color.Black;

        public Color TextColor { get; set; } = SystemColors.ControlText;
        public Color SelectedTextColor { get; set; } = SystemColors.HighlightText;

        private const int HorizontalGap = 12;

        private const int MinMarginX = 16;

        private const int MarginY = 12;

        public const int MinThumbSize = 16;

        private const int SelectionFrameWeight = 2;

        private const int VerticalGap = 8;

        /// <summary>
        /// Cached by RecalcLayout and kept at least 1 there. It is the divisor in GetImageRect and
        /// the row stride in OnPaint and IndexFromPoint.
        /// </summary>
        private int _colCount;

        private int _rowCount;

        /// <summary>
        /// -1 means no page is selected.
        /// </summary>
        private int _selectedIndex = -1;

        private Size _thumbSize = new Size(32, 48);

        private int _pageCount;

        /// <summary>
        /// Font.Height is cached so layout and painting agree. It is refreshed only in
        /// OnFontChanged, which also redoes the layout.
        /// </summary>
        private int _fontHeight;

        /// <summary>
        /// Set first in Dispose; the scroll, layout and hit-test methods check it and return at
        /// once.
        /// </summary>
        private bool _disposed;

        private IContainer components;

        public ThumbnailViewer()
        {
            InitializeComponent();
            // Double buffering with all painting in WM_PAINT avoids flicker while OnPaint redraws
            // the grid. ResizeRedraw repaints the whole control on resize, because the centering
            // offset moves every thumbnail.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            _fontHeight = Font.Height;
        }

        /// <summary>
        /// Hands the theming code one setter per color. The colors are read only in OnPaint and
        /// nothing here invalidates, so a new color shows on the next repaint.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements()
        {
            return new List<ColorableElement>
            {
                new ColorableElement { ControlType = ControlType.PageThumbnail, ElementType = ElementType.Background, ApplyColor = c => BackColor = c },
                new ColorableElement { ControlType = ControlType.PageThumbnail, ElementType = ElementType.Border, ApplyColor = c => BorderColor = c },
                new ColorableElement { ControlType = ControlType.PageThumbnail, ElementType = ElementType.Text, ApplyColor = c => TextColor = c },
                new ColorableElement { ControlType = ControlType.PageThumbnailSelected, ElementType = ElementType.Background, ApplyColor = c => SelectedBackColor = c },
                new ColorableElement { ControlType = ControlType.PageThumbnailSelected, ElementType = ElementType.Text, ApplyColor = c => SelectedTextColor = c }
            };
        }

        public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

        public Action<IColorableControl> ReApplyColors { get; set; }

        public Func<int, Image> PageGetter { get; set; }

        public int PageCount
        {
            get
            {
                return _pageCount;
            }

            set
            {
                // A negative count throws, and an unchanged count returns before any relayout.
                if (value < 0)
                    throw new ArgumentException();

                if (_pageCount == value)
                    return;
                _pageCount = value;
                RecalcLayout(Mode.SuppressScroll);
            }
        }

        [DefaultValue("32; 48")]
        public Size ThumbSize
        {
            get
            {
                return _thumbSize;
            }

            set
            {
                if (_thumbSize == value)
                    return;
                // Either side below 16 throws. The relayout recomputes the columns before
                // Invalidate repaints with the new grid.
                if (value.Width < MinThumbSize || value.Height < MinThumbSize)
                    throw new ArgumentException(Resources.ThumbnailsPane_SizeIsTooSmall, nameof(value));
                _thumbSize = value;
                RecalcLayout(Mode.None);
                Invalidate();
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                // Only the bottom bound is checked; an index of -1 means nothing is selected. An
                // index past the page count is let through: the viewer's current page is bound
                // here and can be set before the page's thumbnail is added.
                if (value < -1)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "");
                if (_selectedIndex == value)
                    return;
                _selectedIndex = value;
                // Scrolling happens before the event is raised, so handlers see the page already
                // in view.
                ScrollIntoView(value);
                Invalidate();
                OnSelectionChanged(value);
            }
        }

        public class SelectedPageChangeEventArgs : EventArgs
        {
            public SelectedPageChangeEventArgs(int pageIndex)
            {
                PageIndex = pageIndex;
            }

            public int PageIndex { get; private set; }
        }

        protected virtual void OnSelectionChanged(int selectionIndex)
        {
            SelectedPageChanged?.Invoke(this, new SelectedPageChangeEventArgs(selectionIndex));
        }

        public event EventHandler<SelectedPageChangeEventArgs> SelectedPageChanged;

        /// <summary>
        /// Returns null when no PageGetter is set; OnPaint then draws neither the thumbnail nor its
        /// number.
        /// </summary>
        protected virtual Image GetPage(int pageIndex)
        {
            return PageGetter?.Invoke(pageIndex);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            int start, end, end1;
            // AutoScrollPosition.Y is zero or negative, so its negation is the scrolled-down
            // offset. Example with 48-high thumbs, a 13-pixel font and a view scrolled 150 down:
            // (150 - 12) / 69 = 2, so painting starts at row 2, page 2 * columns.
            start = (-AutoScrollPosition.Y - MarginY) / (_thumbSize.Height + _fontHeight + VerticalGap);
            int fromY = -AutoScrollPosition.Y - MarginY;
            end = (fromY + Bounds.Height) / (_thumbSize.Height + _fontHeight + VerticalGap);
            start = Math.Max(0, start);
            end = Math.Max(0, end);
            // end includes the partly visible last row, and end1 caps the stop index at the page
            // count so the loop never asks for a page that doesn't exist.
            end1 = Math.Min((end + 1) * _colCount, _pageCount);
            // With no pages, a centered placeholder text fills the control; the loop below then
            // runs zero times because end1 is 0.
            if (_pageCount == 0)
            {
                var sf = new StringFormat(StringFormatFlags.NoWrap)
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                };
                pe.Graphics.DrawString(Resources.ThumbnailsPane_NoPages, Font, new SolidBrush(TextColor), ClientRectangle, sf);
            }

            for (int ix = start * _colCount; ix < end1; ix++)
            {
                var rect = GetImageRect(ix);
                // GetImageRect works in scrolled-content coordinates; offsetting by the
                // non-positive scroll position moves the rectangle into client coordinates.
                rect.Offset(AutoScrollPosition.X, AutoScrollPosition.Y);

                if (_selectedIndex == ix)
                {
                    // The selection fill is drawn before the image, so the image covers it and
                    // leaves a 2-pixel frame and the label band highlighted.
                    var selRect = GetSelectionRect(rect);
                    pe.Graphics.FillRectangle(new SolidBrush(SelectedBackColor), selRect);
                }
                var img = GetPage(ix);
                if (img != null)
                {
                    // The image keeps its own size. It is centered in the cell on any axis where
                    // it is smaller and drawn from the cell's corner where it is larger. Example:
                    // a 24x40 image in a 32x48 cell shifts 4 right and 4 down.
                    var imgRect = new Rectangle(rect.X, rect.Y, img.Width, img.Height);
                    if (imgRect.Width < rect.Width)
                        imgRect.X += (rect.Width - imgRect.Width) / 2;
                    if (imgRect.Height < rect.Height)
                        imgRect.Y += (rect.Height - imgRect.Height) / 2;
                    rect = imgRect;
                    // The image area is filled with BackColor first, so transparent parts of the
                    // image don't show the selection fill.
                    using (var brush = new SolidBrush(BackColor))
                        pe.Graphics.FillRectangle(brush, imgRect);
                    pe.Graphics.DrawImage(img, rect.Location);
                    using(var pen = new Pen(BorderColor))
                        pe.Graphics.DrawRectangle(pen, imgRect.X, imgRect.Y, imgRect.Width - 1, imgRect.Height - 1);
                    // The 1-based page number sits in a band one font height tall under the image,
                    // in the selected text color for the selected page.
                    Rectangle textRect = new Rectangle(rect.X, rect.Bottom, rect.Width, _fontHeight);
                    StringFormat sf = new StringFormat(StringFormatFlags.NoWrap)
                    {
                        Alignment = StringAlignment.Center,
                        LineAlignment = StringAlignment.Center,
                    };
                    pe.Graphics.DrawString((ix + 1).ToString(), Font, _selectedIndex == ix ? new SolidBrush(SelectedTextColor) : new SolidBrush(TextColor), textRect, sf);
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Layout runs before base.OnResize, so Resize handlers already see the new column
            // count.
            RecalcLayout(Mode.None);
            base.OnResize(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Only a change in height affects the layout; other font changes are left to the base
            // class.
            if (_fontHeight != Font.Height)
            {
                _fontHeight = Font.Height;
                RecalcLayout(Mode.None);
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Clicks in the gaps between thumbnails still hit a page (see IndexFromPoint). A miss
            // gives -1 and keeps the current selection. Focus is taken either way so that keys
            // reach ProcessCmdKey.
            var index = IndexFromPoint(e.X, e.Y);
            if (index >= 0)
                SelectedIndex = index;
            Focus();
        }

        internal void ScrollUpDown(bool up)
        {
            if (_disposed) return;
            // pos is the positive scroll offset. PageUp and PageDown move it by one client height,
            // clamped at the top and at the scroll-area height minus the view height.
            var pos = -AutoScrollPosition.Y;
            var height = ClientRectangle.Height;
            if (up)
            {
                pos -= height;
                if (pos < 0)
                    pos = 0;
            }
            else
                pos = Math.Min(AutoScrollMinSize.Height - height, pos + height);
            SetAutoScrollPosition(new Point(AutoScrollPosition.X, pos));
        }

        private void SetAutoScrollPosition(Point autoScrollPosition)
        {
            Viewer.SafeWin32Call(() =>
            {
                AutoScrollPosition = autoScrollPosition;
            });
        }

        private void SetAutoScrollMinSize(Size autoScrollMinSize)
        {
            Viewer.SafeWin32Call(() =>
            {
                AutoScrollMinSize = autoScrollMinSize;
            });
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // newX starts at the current selection, which is -1 when there is none. With 4
            // columns, Down from no selection gives 3, and Up from no selection clamps to 0.
            // Handled keys return true so the base class never sees them, which stops arrow keys
            // from moving focus away.
            var newX = SelectedIndex;
            switch (keyData)
            {
                case Keys.PageDown:
                    ScrollUpDown(false);
                    break;
                case Keys.PageUp:
                    ScrollUpDown(true);
                    break;
                case Keys.Down:
                    newX += _colCount;
                    // With no pages this clamp gives -1, which clears the selection.
                    if (newX >= _pageCount)
                        newX = _pageCount - 1;
                    SelectedIndex = newX;
                    break;
                case Keys.Up:
                    newX -= _colCount;
                    if (newX < 0)
                        newX = 0;
                    if (_pageCount > 0)
                        SelectedIndex = newX;
                    break;
                case Keys.Right:
                    if (newX < _pageCount - 1)
                        SelectedIndex = newX + 1;
                    break;
                case Keys.Left:
                    if (newX > 0)
                        SelectedIndex = newX - 1;
                    break;
                case Keys.End:
                    if (_pageCount > 0)
                        SelectedIndex = _pageCount - 1;
                    break;
                case Keys.Home:
                    // Home, like End, checks the count, so no page is selected when there are none.
                    if (_pageCount > 0)
                        SelectedIndex = 0;
                    break;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
            return true;
        }

        /// <summary>
        /// Out-of-range indices, including -1, do nothing. Otherwise the whole selection frame,
        /// label included, is brought into view.
        /// </summary>
        private void ScrollIntoView(int itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= _pageCount)
                return;
            if (itemIndex >= 0)
            {
                var rect = GetSelectionRect(GetImageRect(itemIndex));
                ScrollIntoView(rect);
            }
        }

        /// <summary>
        /// rect is in content coordinates, so the client rectangle is shifted into that space
        /// before comparing. The view scrolls the least distance needed: it bottom-aligns a frame
        /// below the view or top-aligns one above it, and resets the horizontal position to 0.
        /// </summary>
        private void ScrollIntoView(Rectangle rect)
        {
            if (_disposed) return;
            var clientRect = ClientRectangle;
            clientRect.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
            int newOffsetY;
            if (clientRect.Bottom < rect.Bottom)
                newOffsetY = rect.Bottom - clientRect.Height;
            else if (clientRect.Top > rect.Top)
                newOffsetY = rect.Top;
            else
                return;
            SetAutoScrollPosition(new Point(0, newOffsetY));
        }

        private Rectangle GetSelectionRect(Rectangle imageRect)
        {
            // Grows the image rectangle by the 2-pixel selection frame on each side, then adds the
            // label height below it.
            Rectangle rect = Rectangle.Inflate(imageRect, 2, 2);
            rect.Height += _fontHeight;
            return rect;
        }

        /// <summary>
        /// Example with 4 columns, a left offset of 18, 32x48 thumbnails and a 13-pixel font: page
        /// 5 is row 1, column 1, at x = 18 + 44 = 62 and y = 69 + 12 = 81. Out-of-range pages
        /// return an empty rectangle.
        /// </summary>
        private Rectangle GetImageRect(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= _pageCount)
                return Rectangle.Empty;
            int row, col;
            row = pageIndex / _colCount;
            col = pageIndex % _colCount;
            return new Rectangle(CalculateLeftOffset() + col * (_thumbSize.Width + HorizontalGap), row * (_thumbSize.Height + _fontHeight + VerticalGap) + MarginY, _thumbSize.Width, _thumbSize.Height);
        }

        private int CalculateLeftOffset()
        {
            // Centers the grid by taking the width of all columns without the trailing gap from
            // the client width and halving the rest, never going below the 16-pixel margin.
            // Example: 200 wide with 4 columns of 44 gives (200 - 176 + 12) / 2 = 18.
            int leftOffset = (ClientSize.Width - _colCount * (_thumbSize.Width + HorizontalGap) + HorizontalGap) / 2;
            return Math.Max(MinMarginX, leftOffset);
        }

        private void RecalcLayout(Mode mode)
        {
            if (_disposed) return;
            // Counts the columns that fit between two minimum margins, each with a trailing gap
            // except the last. A width of 200 with 32-wide thumbs gives (200 - 32 + 12) / 44 =
            // 4.09, so 4. At least one column is kept, so a narrow control still divides safely.
            // Rows round up: 10 pages in 4 columns make 3.
            int colCount = (int)Math.Floor((ClientSize.Width - MinMarginX * 2d + HorizontalGap) / (_thumbSize.Width + HorizontalGap));
            colCount = Math.Max(colCount, 1);
            int rowCount = (_pageCount + colCount - 1) / colCount;
            bool sizeChanged = false;
            // With no pages the scroll area is cleared. Otherwise it spans the grid plus margins;
            // for example, 4 columns by 3 rows give 32 + 176 - 12 = 196 wide and 24 + 207 - 8 =
            // 223 high.
            if (colCount * rowCount == 0)
                SetAutoScrollMinSize(Size.Empty);
            else
            {
                var width = MinMarginX * 2 + colCount * (_thumbSize.Width + HorizontalGap) - HorizontalGap;
                var height = MarginY * 2 + rowCount * (_thumbSize.Height + _fontHeight + VerticalGap) - VerticalGap;
                var size = new Size(width, height);
                if (AutoScrollMinSize != size)
                {
                    SetAutoScrollMinSize(size);
                    sizeChanged = true;
                }
            }
            // A change in column count moves every thumbnail, so it also counts as a size change
            // that may scroll the selection back into view.
            if (_colCount != colCount || _rowCount != rowCount)
            {
                if (_colCount != colCount)
                    sizeChanged = true;
                _colCount = colCount;
                _rowCount = rowCount;
                Invalidate();
            }
            if (sizeChanged && mode != Mode.SuppressScroll)
                ScrollIntoView(SelectedIndex);
        }

        private int IndexFromPoint(int x, int y)
        {
            if (_disposed) return -1;
            // Reverses GetImageRect: the scroll offset is added back, then each axis is divided by
            // its pitch. Gaps right of and below a thumbnail belong to that cell, so they hit too.
            // Points left of or above the grid, columns past the last one, and cells past the last
            // page all give -1.
            float row = (float)(y - AutoScrollPosition.Y - MarginY) / (_thumbSize.Height + _fontHeight + VerticalGap);
            float col = (float)(x - CalculateLeftOffset()) / (_thumbSize.Width + HorizontalGap);
            int pageIndex = -1;
            if (row >= 0 && col >= 0 && col < _colCount)
            {
                pageIndex = (int)Math.Floor(row) * _colCount + (int)Math.Floor(col);
                if (pageIndex >= _pageCount)
                    pageIndex = -1;
            }
            return pageIndex;
        }

        protected override void Dispose(bool disposing)
        {
            // The control is marked disposed before anything else, so every method guarded by
            // _disposed stops at once, including when the method returns early because no handle
            // was created.
            if (_disposed) return;
            _disposed = true;
            if (!IsHandleCreated) return;
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
