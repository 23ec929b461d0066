using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Thin thumb-only scrollbar over the tool list. It is made wide to appear, made zero-wide to
    /// disappear, and dragging the thumb scrolls the list by whole tools.
    /// </summary>
    internal class GroupScrollbar : UserControl
    {
        /// <summary>
        /// Base width before DpiScaling.Scale is applied in OnHandleCreated.
        /// </summary>
        private const int DefaultThumbWidth = 6;
        //----------------------------------------
        // ThumbColor Property
        internal Color ThumbColor
        {
            set;
            get;
        } = Color.LightGray;
        //----------------------------------------
        // ThumbWidth Property
        internal int ThumbWidth
        {
            // Zero until OnHandleCreated sets it, so the constructor's Width assignment leaves the
            // control zero-wide at first.
            set;
            get;
        }

        //----------------------------------------
        // Height of the thumb
        private int GetThumbHeight()
        {
            // Thumb height is visible height over content height times track height. For example,
            // background 300, maximum 900 and Height 300 give 100. With no content it is 0 and
            // nothing is drawn.
            if (moMaximum == 0)
            {
                return 0;
            }
            int nHeight = (int)((float)((float)(_groupListbar.GetBackgroundHeight()) / moMaximum) * this.Height);
            if (nHeight > this.Height)
            {
                nHeight = this.Height;
            }
            // The 5 px floor is applied after the cap, so on a track shorter than 5 px the thumb
            // is taller than the track.
            if (nHeight < 5)
            {
                nHeight = 5;
            }

            return nHeight;
        }

        private GroupListbar _groupListbar;

        /// <summary>
        /// Keeps the grab point inside the thumb so a drag does not jump the thumb's top to the
        /// cursor.
        /// </summary>
        private int nClickPoint;       // offset of the click inside the thumb
        private int moThumbTop;        // top of the thumb
        /// <summary>
        /// Lets OnHandleCreated skip a repeated notification for the same handle; a recreated
        /// handle is scaled again.
        /// </summary>
        private IntPtr _lastHandle = IntPtr.Zero;
        /// <summary>
        /// Content height of the selected group, in the same units as GetTopOffset. It stays 100
        /// until a group is known.
        /// </summary>
        private float moMaximum = 100; // maximum value

        private bool moThumbDown;      // mouse pressed on the thumb
        private bool moThumbDragging;  // thumb is being dragged

        // Timer that hides the scrollbar after the mouse leaves
        private Timer _leavingTimer;
        private bool _hidden = true;   // scrollbar is hidden

        internal GroupScrollbar(GroupListbar groupListbar)
        {
            _groupListbar = groupListbar;

            _leavingTimer = new Timer();
            // Leaving waits 200 ms before hiding; OnMouseEnter or ShowScrollbar within that time
            // cancels it.
            _leavingTimer.Interval = ((int)200);
            _leavingTimer.Tick += new EventHandler(this.LeavingTimerEventHandler);
            _leavingTimer.Enabled = false;

            this.MouseDown += new MouseEventHandler(this.OnThumbMouseDown);
            this.MouseMove += new MouseEventHandler(this.OnThumbMouseMove);
            this.MouseUp   += new MouseEventHandler(this.OnThumbMouseUp);

            this.SizeChanged += new EventHandler(this.OnSizeChanged);

            // Double buffering plus redraw on resize keeps the thumb from flickering while it is
            // repainted during a drag.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            /////////////////////////////////////
            // Size
            this.Width  = ThumbWidth;
            this.Height = _groupListbar.Height;

            // The selected group has changed
            _groupListbar.SelectedGroupChanged += (_, __) =>
            {
                moMaximum = _groupListbar.GetGroupHeight();
                _hidden = true;
            };

            /////////////////////////////////////
            // Initial maximum and thumb position
            if (null == _groupListbar.Selected)
            {
                return;
            }

            moMaximum = (int)(_groupListbar.GetGroupHeight());
            if (moMaximum > 0)
            {
                // Maps the scroll offset proportionally onto the track: offset 150, maximum 900
                // and Height 300 put the thumb top at 50.
                moThumbTop = (int)(_groupListbar.GetTopOffset() / moMaximum * this.Height);
            }
            else
            {
                moThumbTop = 0;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Handle == _lastHandle)
                return;

            _lastHandle = Handle;

            // At design time no scaling happens and ThumbWidth keeps its previous value.
            if (DesignMode)
                return;

            ThumbWidth = DpiScaling.Scale(this, DefaultThumbWidth);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _leavingTimer.Dispose();
                _leavingTimer.Tick -= new EventHandler(this.LeavingTimerEventHandler);
            }
            base.Dispose(disposing);
        }

        //----------------------------------------
        // MouseLeave timer handler
        private void LeavingTimerEventHandler(object sender, EventArgs e)
        {
            if (_leavingTimer.Enabled)
            {
                _leavingTimer.Enabled = false;
            }
            // The timer acts once: it is switched off on its first tick. The bar hides by width
            // and then tells the list bar the mouse has left.
            if( _hidden ) 
                return;
            this.Width = 0;
            _hidden = true;
            _groupListbar.RaiseMouseLeave();
            this.Invalidate();
        }

        //----------------------------------------
        // MouseEnter handler
        protected override void OnMouseEnter(EventArgs e)
        {
            _leavingTimer.Enabled = false;
            base.OnMouseEnter(e);
        }

        //----------------------------------------
        // MouseLeave handler
        protected override void OnMouseLeave(EventArgs e)
        {
            // Calls this class's Hide, which only starts the delayed hide, not Control.Hide.
            Hide();
            base.OnMouseLeave(e);
        }

        //----------------------------------------
        // Show the scrollbar
        internal void ShowScrollbar()
        {
            // Stop a pending hide
            if (_leavingTimer.Enabled)
            {
                _leavingTimer.Enabled = false;
            }

            if (_hidden)
            {
                // No scrollbar when everything is visible
                if (this.Height <= GetThumbHeight())
                {
                    return;
                }
                this.Width = ThumbWidth;
                _hidden = false;
                // Repaint
                this.Invalidate();
            }
        }

        //----------------------------------------
        // Set the thumb position
        internal void SetTopOffset(float offset)
        {
            // The zero check keeps an empty group from dividing by zero.
            if (moMaximum > 0)
            {
                moThumbTop = (int)(offset / moMaximum * this.Height);
            }
            else
            {
                moThumbTop = 0;
            }
            this.Invalidate();
        }

        //----------------------------------------
        // Paint
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_hidden) 
                return;
            e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            using (SolidBrush solidBrush = new SolidBrush(ThumbColor))
            {
                // Draw the thumb
                int nThumbHeight = GetThumbHeight();
                if (nThumbHeight > 0)
                {
                    e.Graphics.FillRectangle(solidBrush, new Rectangle(0, moThumbTop, ThumbWidth, nThumbHeight));
                }
            }
        }

        //----------------------------------------
        // Size changed
        private void OnSizeChanged(object sender, EventArgs e)
        {
            // Without visible tools nothing is recomputed; MoveThumb needs at least one tool to
            // size a scroll step.
            if (null == _groupListbar.Selected || _groupListbar.Selected.VisibleTools.Count == 0)
            {
                return;
            }

            moMaximum = _groupListbar.GetGroupHeight();
            this.SetTopOffset(_groupListbar.GetTopOffset());

            //////////////////////////////////////////
            // Hide when no scrolling is needed
            if (this.Height <= GetThumbHeight() || moMaximum <= this.Height)
            {
                this.Width = 0;
                _hidden = true;
                moThumbTop = 0;
            }
        }

        //----------------------------------------
        // Mouse pressed on the thumb
        private void OnThumbMouseDown(object sender, MouseEventArgs e)
        {
            Point pt;  
            // Reads the cursor directly; in client coordinates this is the same point as the event
            // location.
            pt = this.PointToClient(System.Windows.Forms.Cursor.Position);

            Rectangle rect;  
            rect = new Rectangle(new Point(0, moThumbTop), new Size(this.Width, GetThumbHeight()));

            // Is the mouse on the thumb
            if (rect.Contains(pt))
            {
                nClickPoint = pt.Y - moThumbTop;
                moThumbDown = true;
            }
        }

        //----------------------------------------
        // Mouse released
        private void OnThumbMouseUp(object sender, MouseEventArgs e)
        {
            moThumbDown     = false;
            moThumbDragging = false;
        }

        //////////////////////////////////////////
        // Move the thumb and scroll the tools
        private void MoveThumb(int y)
        {
            //////////////////////////////////
            int itemOffset = nClickPoint;
            // Needs the selected group to have a visible tool. One tool's height is scaled onto
            // the track: a 24 px tool, maximum 900 and Height 300 give 8 px per tool.
            int thumbHeight = GetThumbHeight();
            // Height of one tool on the track
            float height   = _groupListbar.Selected.VisibleTools[0].ToolBounds.Height * this.Height / moMaximum;
            // Current thumb position of the list
            float thumbOffset = (moMaximum > 0) ? (float)(_groupListbar.GetTopOffset()) / moMaximum * this.Height : 0;
            // Lowest thumb top
            int thumbHeightMax = (this.Height - thumbHeight);
            //////////////////////////////////

            if ((true == moThumbDown) && thumbHeightMax > 0)
            {
                // The thumb top is clamped to 0 through Height minus thumb height.
                int nNextPoint = (y - itemOffset);
                if (nNextPoint < 0)
                {
                    moThumbTop = nNextPoint = 0;
                }
                else if (nNextPoint > thumbHeightMax)
                {
                    moThumbTop = nNextPoint = thumbHeightMax;
                }
                else
                {
                    moThumbTop = y - itemOffset;
                }

                // Scrolls by whole tools only. A 20 px move at 8 px per tool scrolls 2 tools, and
                // the leftover 4 px waits for further movement. The next call recomputes
                // thumbOffset from the list's actual offset.
                int nScrollItems = (int)((float)(Math.Abs(thumbOffset - moThumbTop)) / height);
                if (nScrollItems > 0)
                {
                    if (moThumbTop > thumbOffset)
                    {
                        _groupListbar.ScrollDown(nScrollItems);
                    }
                    else
                    {
                        _groupListbar.ScrollUp(nScrollItems);
                    }
                }
                else if (((this.Height - moThumbTop) - thumbHeight) < 1)
                {
                    // At the end of the track
                    if (moThumbTop > thumbOffset && _groupListbar.Selected.VisibleTools[_groupListbar.Selected.VisibleTools.Count - 1].ToolBounds.Bottom > moThumbTop + thumbHeight)
                    {
                        _groupListbar.ScrollDown(1);
                    }
                }

                // Pumps pending messages so the list repaints during the drag; other queued input
                // is handled here too.
                Application.DoEvents();
                this.Invalidate();
            }
        }
    
        //----------------------------------------
        // Mouse moved
        private void OnThumbMouseMove(object sender, MouseEventArgs e)
        {
            // If the thumb is down, then we have started to drag the thumb
            if (moThumbDown == true)
            {
                // Dragging starts only on a move after a press on the thumb; a press on the empty
                // track never drags.
                moThumbDragging = true;
            }

            // If we are dragging the thumb, then keep moving it
            if (moThumbDragging == true)
            {
                MoveThumb(e.Y);
            }
        }
        /// <summary>
        /// Hides Control.Hide for calls made through this type. It only starts the leave timer and
        /// does not hide the control.
        /// </summary>
        internal void Hide()
        {
            if (!_leavingTimer.Enabled)
                _leavingTimer.Enabled = true;
        }
    }
}
