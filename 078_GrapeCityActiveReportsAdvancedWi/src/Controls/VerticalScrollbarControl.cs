/*
 * Draws a thin, thumb-only vertical scrollbar beside a ScrollableControl and drives its
 * AutoScrollPosition. _moMaximum holds the content height, and the thumb top and the scroll offset
 * are converted into each other by the ratio of that height to the bar's Height. Hovering the
 * scrolled control, any descendant or the bar widens the bar to ThumbWidth; leaving starts a 200
 * ms timer that collapses it. SetScrolledControl must run first, since it subscribes the drag,
 * wheel and resize handlers, which use the scrolled control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Timer = System.Windows.Forms.Timer;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    using MouseWheelRedirector = GrapeCity.ActiveReports.Design.Win.Internal.WheelRedirectFilter;
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class VerticalScrollbarControl : UserControl
    {
        private ScrollableControl _scrolledControl;
        /// <summary>
        /// Content height in pixels; stays 100 until SetScrolledControl measures the children.
        /// </summary>
        private int _moMaximum = 100;
        private int _moThumbTop;
        /// <summary>
        /// Offset from the thumb top to the press point, so a drag does not jump the thumb top to
        /// the cursor.
        /// </summary>
        private int _nClickPoint;
        private bool _moThumbDown;
        private bool _moThumbDragging;
        /// <summary>
        /// True while the bar counts as collapsed; painting and wheel scrolling stop until
        /// ShowScrollbar restores the width.
        /// </summary>
        private bool _hidden = true;
        /// <summary>
        /// Delays hiding after a leave, so that crossing between controls does not collapse the
        /// bar.
        /// </summary>
        private Timer _leavingTimer;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]        
        public Color ThumbColor { get; set; } = Color.Red;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ThumbWidth { get; set; } = 6;

        public VerticalScrollbarControl()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            _leavingTimer = new Timer();
            _leavingTimer.Interval = 200;
            _leavingTimer.Tick += LeavingTimerEventHandler;
            _leavingTimer.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _leavingTimer.Tick -= LeavingTimerEventHandler;
                _leavingTimer.Dispose();
                MouseWheelRedirector.Detach(this);
            }
            base.Dispose(disposing);
        }

        private int GetThumbHeight()
        {
            if (_moMaximum == 0) return 0;
            // Thumb length is the visible share of the track: Height 200 with content 800 gives
            // 200*200/800 = 50. The result is then clamped to at most Height and at least 5
            // pixels.
            int height = Height * Height / _moMaximum;
            if (height > Height)
            {
                height = Height;
            }
            if (height < 5)
            {
                height = 5;
            }
            return height;
        }

        private int GetScrollableControlHeight()
        {
            var height = 0;
            // Only direct children are summed, as if they were stacked vertically. Hidden children
            // add nothing, and the extra 5 pixels keep the result above zero.
            foreach (Control item in _scrolledControl.Controls)
            {
                if (item.Visible)
                    height += item.Height;
            }
            return height + 5;
        }

        public void SetScrolledControl(ScrollableControl scrolledControl)
        {
            _scrolledControl = scrolledControl;
            Height = _scrolledControl.Height;
            HandleEvents(_scrolledControl);
            // Added children are hooked recursively like the existing ones, and the content height
            // is remeasured.
            _scrolledControl.ControlAdded += (_, e) => { HandleEvents(e.Control); _moMaximum = GetScrollableControlHeight(); };
            _scrolledControl.ControlRemoved += (_, e) => { UnHandleEvents(e.Control); _moMaximum = GetScrollableControlHeight(); };
            _scrolledControl.Resize += Control_Resize;
            MouseDown += OnThumbMouseDown;
            MouseMove += OnThumbMouseMove;
            MouseUp += OnThumbMouseUp;
            _moMaximum = GetScrollableControlHeight();
            MouseWheel += ScrollByMouseWheel;
            MouseWheelRedirector.Attach(this);
        }

        private void HandleEvents(Control control)
        {
            control.MouseEnter += OnMouseEnter;
            control.MouseLeave += OnMouseLeave;
            control.VisibleChanged += Control_VisibleChanged;
            // Hooking every descendant makes a hover anywhere inside the scrolled control count,
            // since each child raises its own enter and leave events.
            foreach (Control c in control.Controls)
            {
                HandleEvents(c);
            }
        }

        private void UnHandleEvents(Control control)
        {
            control.MouseEnter -= OnMouseEnter;
            control.MouseLeave -= OnMouseLeave;
            control.VisibleChanged -= Control_VisibleChanged;
            foreach (Control c in control.Controls)
            {
                UnHandleEvents(c);
            }
        }

        private void Control_Resize(object sender, EventArgs e)
        {
            // Same visible-share ratio as GetThumbHeight, but on the scrolled control's height;
            // _moMaximum is at least 5 here, so the divisor is never zero.
            int height = _scrolledControl.Height * _scrolledControl.Height / _moMaximum;
            if (height > _scrolledControl.Height)
            {
                height = _scrolledControl.Height;
            }
            // When the content is no taller than the view, the bar collapses and the view scrolls
            // back to the top.
            if (_scrolledControl.Height <= height || _moMaximum <= _scrolledControl.Height)
            {
                Width = 0;
                _hidden = true;
                _moThumbTop = 0;
                _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, 0);
            }
            else
            {
                // AutoScrollPosition reads back negative. If the view now reaches past the content
                // end, the offset is pinned to the last page: content 800, view 200 and offset 700
                // give thumb top 150 and offset 600.
                if (_moMaximum - Math.Abs(_scrolledControl.AutoScrollPosition.Y) < _scrolledControl.Height)
                {
                    _moThumbTop = _scrolledControl.Height - height;
                    _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, _moMaximum - _scrolledControl.Height);
                }
                else
                {
                    _moThumbTop = Math.Abs(_scrolledControl.AutoScrollPosition.Y) * _scrolledControl.Height / _moMaximum;
                }
            }
        }

        private void Control_VisibleChanged(object sender, EventArgs e)
        {

            // Showing or hiding a child changes the content height; the thumb itself is not moved
            // here.
            _moMaximum = GetScrollableControlHeight();
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            // Moving between children raises a leave while the cursor is still inside, so the hide
            // is scheduled only when the cursor is really outside the scrolled control.
            if (!_scrolledControl.ClientRectangle.Contains(_scrolledControl.PointToClient(Control.MousePosition)))
            {
                HideScrollbar();
                MouseWheelRedirector.Active = false;
            }
            base.OnMouseLeave(e);
        }

        private void OnMouseEnter(object sender, EventArgs e)
        {
            _leavingTimer.Enabled = false;
            ShowScrollbar();
            MouseWheelRedirector.Active = true;
            base.OnMouseEnter(e);
        }

        private void LeavingTimerEventHandler(object sender, EventArgs e)
        {
            // The timer fires once per leave: it stops itself, then collapses the bar unless it is
            // already hidden.
            if (_leavingTimer.Enabled) { _leavingTimer.Enabled = false; }
            if (_hidden) return;
            Width = 0;
            _hidden = true;
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _leavingTimer.Enabled = false;
            ShowScrollbar();
            MouseWheelRedirector.Active = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the bar itself schedules the hide without checking the cursor; an enter on
            // the scrolled control before the tick cancels it.
            HideScrollbar();
            MouseWheelRedirector.Active = false;
            base.OnMouseLeave(e);
        }

        private void ShowScrollbar()
        {
            if (_leavingTimer.Enabled) { _leavingTimer.Enabled = false; }
            // The bar widens only when the thumb is shorter than the track: Height 200 with
            // content 150 gives a thumb clamped to 200, so the bar stays hidden.
            if (_hidden && Height > GetThumbHeight())
            {
                Width = ThumbWidth;
                _hidden = false;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_hidden) return;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            using (SolidBrush brush = new SolidBrush(ThumbColor))
            {
                int height = GetThumbHeight();
                if (height > 0)
                    e.Graphics.FillRectangle(brush, new Rectangle(0, _moThumbTop, ThumbWidth, height));
            }
        }

        private void OnThumbMouseDown(object sender, MouseEventArgs e)
        {
            // A press outside the thumb does nothing, so clicking the track does not page.
            Point pos = PointToClient(Cursor.Position);
            Rectangle rect = new Rectangle(new Point(0, _moThumbTop), new Size(Width, GetThumbHeight()));
            if (rect.Contains(pos))
            {
                _nClickPoint = pos.Y - _moThumbTop;
                _moThumbDown = true;
            }
        }

        private void OnThumbMouseUp(object sender, MouseEventArgs e)
        {
            _moThumbDown = false;
            _moThumbDragging = false;
        }

        /// <summary>
        /// Clamps the thumb to the range 0 to Height minus the thumb height, then scrolls and
        /// repaints.
        /// </summary>
        private void MoveThumb(int y)
        {
            int htDiff = _nClickPoint;
            int hgt = Height - GetThumbHeight();
            // Acts only during a press that started on the thumb, and only while there is track
            // left to move along.
            if (_moThumbDown && _moMaximum > 0 && hgt > 0)
            {
                int diff = y - htDiff;
                if (diff < 0)
                {
                    diff = 0;
                    _moThumbTop = diff;
                }
                else if (diff > hgt)
                {
                    diff = hgt;
                    _moThumbTop = diff;
                }
                else
                {
                    _moThumbTop = y - htDiff;
                }
                // Thumb top scaled to content, e.g. top 50 with content 800 and height 200 gives
                // offset 200. Offsets past the content end apply only with the thumb at the bottom.
                int scrollAmount = _moThumbTop * _moMaximum / Height;
                if (scrollAmount + _scrolledControl.Height < _moMaximum || diff == hgt)
                {
                    _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, scrollAmount);
                }
                Application.DoEvents();

                Invalidate();
            }
        }

        private void OnThumbMouseMove(object sender, MouseEventArgs e)
        {
            if (_moThumbDown)
            {
                _moThumbDragging = true;
            }
            if (_moThumbDragging)
            {
                MoveThumb(e.Y);
            }
        }

        private void HideScrollbar()
        {
            if (!_hidden && !_leavingTimer.Enabled)
            {
                _leavingTimer.Enabled = true;
            }
        }

        private void ScrollByMouseWheel(object sender, MouseEventArgs e)
        {
            if (_hidden) return;

            var scrollUnit = 10;
            // Each wheel event moves the thumb 10 pixels, whatever the size of the delta; a
            // negative delta moves it down.
            var newScrollDelta = e.Delta < 0 ? scrollUnit : -scrollUnit;
            var thumbHeight = GetThumbHeight();
            // The step is cut to the track left in that direction: Height 200, thumb 50 and top
            // 145 scrolling down allow min(10, 5) = 5, giving top 150 and, with content 800,
            // offset 600.
            var maxScrollDelta = Math.Min(Math.Abs(newScrollDelta), Math.Abs(e.Delta < 0 ? Height - _moThumbTop - thumbHeight : _moThumbTop));
            var scrollDelta = maxScrollDelta * (e.Delta < 0 ? 1 : -1);
            if ((_moThumbTop + scrollDelta + thumbHeight) <= Height)
            {
                _moThumbTop += scrollDelta;
                _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, (_moThumbTop * _moMaximum / Height));
                Application.DoEvents();
                Invalidate();
            }
        }
    }
}
