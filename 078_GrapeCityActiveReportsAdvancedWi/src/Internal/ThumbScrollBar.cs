/*
 * Draws a thin, self-hiding scroll thumb for a ScrollableControl and scrolls that control by
 * setting AutoScrollPosition. SetScrolledControl wires everything together. Hovering over the
 * control or any descendant shows the bar, leaving starts a 200 ms timer that collapses it to zero
 * width, and adding, removing or hiding children recomputes the content height. The shared state
 * is _moMaximum (content height), _moThumbTop (thumb top in pixels) and Height (track length), and
 * thumb size and scroll offsets come from their ratios. Dragging, the mouse wheel and resizing of
 * the scrolled control all move the thumb and the scroll offset together.
 */
namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    using ScrollbarSync = GrapeCity.ActiveReports.Design.Win.Internal.WheelRedirectFilter;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;

    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class ThumbScrollBar : UserControl
    {
        private ScrollableControl _scrolledControl;
        /// <summary>
        /// Content height in pixels. The 100 only holds until SetScrolledControl computes the real
        /// value.
        /// </summary>
        private int _moMaximum = 100;
        private int _moThumbTop;
        /// <summary>
        /// Distance from the thumb's top to the point where it was pressed, so a drag keeps the
        /// same spot of the thumb under the cursor.
        /// </summary>
        private int _nClickPoint;
        private bool _moThumbDown;
        private bool _moThumbDragging;
        private Timer _leavingTimer;
        /// <summary>
        /// While hidden, Width is 0 and both painting and wheel scrolling return early.
        /// </summary>
        private bool _hidden = true;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ThumbColor { get; set; } = Color.Red;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int ThumbWidth { get; set; } = 6;

        public ThumbScrollBar()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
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
                ScrollbarSync.Detach(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Thumb length is track² / content, capped at the track length and never below 5. A track
        /// of 200 with content of 800 gives 50. Content of 150 gives 266, which is capped to 200.
        /// </summary>
        private int GetThumbHeight()
        {
            if (_moMaximum==0) return 0;
            var height = (Height * Height) / (_moMaximum);
            if (height > Height) height = Height;
            if (height < 5)
                height = 5;
            return height;
        }

        private int GetScrollableControlHeight()
        {
            // Counts the content as the visible direct children stacked, plus 5. Children 300 and
            // 500 high give 805.
            int height = 0;
            foreach (Control control in _scrolledControl.Controls)
                if (control.Visible)
                    height += control.Height;
            return height + 5;
        }

        /// <summary>
        /// Must be called before the mouse, wheel and resize handlers fire, because they read
        /// _scrolledControl.
        /// </summary>
        public void SetScrolledControl(ScrollableControl scrolledControl)
        {
            _scrolledControl = scrolledControl;
            Height = _scrolledControl.Height;
            // Hooks hover events on the whole control tree, so moving over any nested child shows
            // the bar.
            HandleEvents(_scrolledControl);
            _scrolledControl.ControlAdded += (_, e) => {
                HandleEvents(e.Control);
                _moMaximum = GetScrollableControlHeight();
            };
            _scrolledControl.ControlRemoved += (_, e) =>
            {
                UnHandleEvents(e.Control);
                _moMaximum = GetScrollableControlHeight();
            };
            _scrolledControl.Resize += Control_Resize;
            MouseDown += OnThumbMouseDown;
            MouseMove += OnThumbMouseMove;
            MouseUp += OnThumbMouseUp;
            _moMaximum = GetScrollableControlHeight();
            MouseWheel += ScrollByMouseWheel;
            ScrollbarSync.Attach(this);
        }

        private void HandleEvents(Control control)
        {
            control.MouseEnter += OnMouseEnter;
            control.MouseLeave += OnMouseLeave;
            control.VisibleChanged += Control_VisibleChanged;
            foreach (Control ctrl in control.Controls)
                HandleEvents(ctrl);
        }

        private void UnHandleEvents(Control control)
        {
            control.MouseEnter -= OnMouseEnter;
            control.MouseLeave -= OnMouseLeave;
            control.VisibleChanged -= Control_VisibleChanged;
            foreach (Control ctrl in control.Controls)
                UnHandleEvents(ctrl);
        }

        /// <summary>
        /// Take a height of 200 and content of 800, so the thumb is 50. If the content fits, the
        /// bar hides and the view goes back to the top. If the view would run past the content end,
        /// for example at offset 700, the thumb goes to 150 and the offset to 600. Otherwise the
        /// thumb follows the offset, with 300 giving 75. AutoScrollPosition reads back negative,
        /// hence Math.Abs.
        /// </summary>
        private void Control_Resize(object sender, EventArgs e)
        {
            var thumbHeight = (_scrolledControl.Height * _scrolledControl.Height) / (_moMaximum);
            if (thumbHeight > _scrolledControl.Height) thumbHeight = _scrolledControl.Height;
            
            if(_scrolledControl.Height <= thumbHeight || _moMaximum <= _scrolledControl.Height)
            {
                this.Width = 0;
                _hidden = true;
                _moThumbTop = 0;
                _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, 0);
            }
            else if (_moMaximum - Math.Abs(_scrolledControl.AutoScrollPosition.Y) < _scrolledControl.Height)
            {
                _moThumbTop = _scrolledControl.Height - thumbHeight;
                _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, _moMaximum - _scrolledControl.Height);
            }
            else
            {
                _moThumbTop = Math.Abs(_scrolledControl.AutoScrollPosition.Y) * _scrolledControl.Height / _moMaximum;
            }
        }

        private void Control_VisibleChanged(object sender, EventArgs e)
        {
            _moMaximum = GetScrollableControlHeight();
        }

        /// <summary>
        /// Moving between children raises a leave on one before an enter on the next. So hiding
        /// starts only when the pointer is outside the scrolled control's client area.
        /// </summary>
        private void OnMouseLeave(object sender, EventArgs e)
        {
            if (!_scrolledControl.ClientRectangle.Contains(_scrolledControl.PointToClient(MousePosition)))
            {
                HideScrollbar();
                ScrollbarSync.Active = false;
            }
            base.OnMouseLeave(e);
        }

        private void OnMouseEnter(object sender, EventArgs e)
        {
            _leavingTimer.Enabled = false;
            ShowScrollbar();
            ScrollbarSync.Active = true;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Acts once per start: it turns the timer off, then collapses the bar to zero width unless
        /// the bar is already hidden.
        /// </summary>
        private void LeavingTimerEventHandler(object sender, EventArgs e)
        {
            if (_leavingTimer.Enabled)
            {
                _leavingTimer.Enabled = false;
            }
            if (_hidden)
                return;
            this.Width = 0;
            _hidden = true;
            this.Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _leavingTimer.Enabled = false;
            ShowScrollbar();
            ScrollbarSync.Active = true;
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Leaving the bar starts the delayed hide rather than hiding at once. Re-entering the bar
        /// or the content within 200 ms cancels it.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            HideScrollbar();
            ScrollbarSync.Active = false;
            base.OnMouseLeave(e);
        }

        private void ShowScrollbar()
        {
            if(_leavingTimer.Enabled)
            {
                _leavingTimer.Enabled = false;
            }
            if (_hidden)
            {
                // Shows the bar only when the thumb is shorter than the track, that is, when there
                // is something to scroll.
                if (this.Height > GetThumbHeight())
                {
                    this.Width = ThumbWidth;
                    _hidden = false;
                    this.Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_hidden)
                return;
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            using (var brush = new SolidBrush(this.ThumbColor))
            {
                var thumbHeight = GetThumbHeight();
                if (thumbHeight > 0)
                    e.Graphics.FillRectangle(brush, new Rectangle(0, _moThumbTop, ThumbWidth, thumbHeight));
            }

        }

        private void OnThumbMouseDown(object sender, MouseEventArgs e)
        {
            // Only a press inside the thumb starts a drag; presses elsewhere on the track do
            // nothing.
            var pt = this.PointToClient(Cursor.Position);
            var rect = new Rectangle(new Point(0, _moThumbTop), new Size(Width, GetThumbHeight()));
            if (rect.Contains(pt))
            {
                _nClickPoint = pt.Y - _moThumbTop;
                _moThumbDown = true;
            }
        }
        private void OnThumbMouseUp(object sender, MouseEventArgs e)
        {
            _moThumbDown = false;
            _moThumbDragging = false;
        }

        private void MoveThumb(int y)
        {
            var clickpoint = _nClickPoint;
            // TrackBottom is the lowest thumb top, for example 200 - 50 = 150. The new position is
            // clamped to the range 0 to TrackBottom.
            var TrackBottom = Height - GetThumbHeight();
            if (_moThumbDown)
            {
                if (_moMaximum > 0 && TrackBottom > 0)
                {
                    var newPos = y - clickpoint;
                    if (newPos < 0)
                    {
                        _moThumbTop = newPos = 0;
                    }
                    else if (newPos > TrackBottom)
                    {
                        _moThumbTop = newPos = TrackBottom;
                    }
                    else
                    {
                        _moThumbTop = y - clickpoint;
                    }
                    // Maps thumb top back to a scroll offset, e.g. 75 * 800 / 200 = 300. The
                    // offset is applied while the view still ends before the content end, or
                    // when the thumb sits at the bottom of the track.
                    var pos = (_moThumbTop * _moMaximum) / Height;
                    if (pos + _scrolledControl.Height < _moMaximum || newPos == TrackBottom)
                    {
                        _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X, pos);
                    }
                    // Pumps pending messages so the scrolled content repaints during the drag.
                    Application.DoEvents();
                    Invalidate();
                }
            }
        }
        private void OnThumbMouseMove(object sender, MouseEventArgs e)
        {
            // A drag can only start from a press on the thumb, and it lasts until the button is
            // released.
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
            if (!_hidden)
            {
                if (!_leavingTimer.Enabled)
                    _leavingTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Each wheel event moves the thumb 10 px whatever the delta, downward for a negative
        /// delta, limited to the room left. With a thumb top of 145, a height of 200 and a thumb of
        /// 50, only 5 px remain. That gives a top of 150 and an offset of 150 * 800 / 200 = 600.
        /// </summary>
        private void ScrollByMouseWheel(object sender, MouseEventArgs e)
        {
            if (_hidden)
                return;
            var wheelOffset = e.Delta < 0 ? 10 : -10;
            var thumbHeight = GetThumbHeight();
            var correction = Math.Min(Math.Abs(wheelOffset), Math.Abs(e.Delta < 0 ? Height - _moThumbTop - thumbHeight : _moThumbTop)) * (e.Delta < 0 ? 1 : -1);
            if (_moThumbTop + correction + thumbHeight <= Height)
            {
                _moThumbTop = _moThumbTop + correction;
                _scrolledControl.AutoScrollPosition = new Point(_scrolledControl.AutoScrollPosition.X,
                    _moThumbTop * _moMaximum / Height);
                Application.DoEvents();
                Invalidate();
            }
        }

    }
}
