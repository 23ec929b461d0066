/*
 * Draws a proportional scroll thumb for a GroupListbar and turns thumb drags into whole-row
 * ScrollUp/ScrollDown calls on the bar. moMaximum holds the selected group's full content height.
 * The thumb's height and top are the bar's visible height and scroll offset scaled into this
 * control's Height. Show widens the control to ThumbWidth at once, but Hide only starts
 * _leavingTimer. Its tick collapses Width to 0 and raises the bar's mouse-leave, and entering the
 * control again cancels that pending hide.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Defines a scroll bar for a GroupListbar
    /// </summary>
    internal partial class ScrollThumb : UserControl
    {
        internal Color ThumbColor
        {
            get;
            set;
        }

        private int GetThumbHeight()
        {
            if (moMaximum == 0)
            {
                return 0; // can't divide by 0, but can go lower than 5 because there are no
                          // tools to be displayed - scroll bar will be hidden and thumb not
                          // visible anyway
            }
            // Example: background height 200, moMaximum 800, Height 200 gives 200/800*200 = 50 px;
            // the result is then clamped to the range 5..Height.
            int nRetVal = ((int)((float)((float)(_groupListbar.GetBackgroundHeight()) / (float)(moMaximum)) * Height));
            if (nRetVal > Height)
            {
                nRetVal = Height;
            }
            if (nRetVal < 5)
            {
                nRetVal = 5;
            }
            return nRetVal;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _leavingTimer.Tick -= new EventHandler(LeavingTimerEventHandler);
                _leavingTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void LeavingTimerEventHandler(object sender, EventArgs e)
        {
            // Acts once per hide: the timer turns itself off, and the _hidden guard makes a
            // repeated tick a no-op.
            if (_leavingTimer.Enabled)
                _leavingTimer.Enabled = false;
            if (_hidden) return;
            Width = 0;
            _hidden = true;
            _groupListbar.RaiseMouseLeave();
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _leavingTimer.Enabled = false;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Hide();
            base.OnMouseLeave(e);
        }

        internal void Show()
        {
            if (_leavingTimer.Enabled)
                _leavingTimer.Enabled = false;
            if (!_hidden) return;
            // Stays collapsed when the thumb would fill the whole track, meaning all content
            // already fits.
            if (Height <= GetThumbHeight()) return;
            Width = ThumbWidth;
            _hidden = false;
            Invalidate();
        }

        internal void SetTopOffset(float fOffset)
        {
            // Example: offset 300, moMaximum 800, Height 200 gives a thumb top of 75 px.
            this.moThumbTop = moMaximum > 0 ? (int)((fOffset / moMaximum) * Height) : 0;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_hidden) return;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            using (SolidBrush bru = new SolidBrush(ThumbColor))
            {
                int h = GetThumbHeight();
                if (h > 0)
                    e.Graphics.FillRectangle(bru, new Rectangle(0, moThumbTop, ThumbWidth, h));
            }
        }

        /// <summary>
        /// Does nothing until a group is selected and has visible tools, so moMaximum keeps its
        /// last value meanwhile.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            if (_groupListbar.Selected == null ||
                _groupListbar.Selected.VisibleTools.Count == 0)
            {
                return;
            }

            this.moMaximum = _groupListbar.GetGroupHeight();

            SetTopOffset(_groupListbar.GetTopOffset());

            // Collapses the thumb when content is no taller than the track.
            if (Height <= GetThumbHeight() || moMaximum <= Height)
            {
                Width = 0;
                _hidden = true;
                this.moThumbTop = 0;
            }
        }

        private void OnThumbMouseDown(object sender, MouseEventArgs e)
        {
            // Reads the cursor position directly instead of e, then starts a drag only if the
            // press lands inside the thumb.
            Point pConv = PointToClient(Cursor.Position);
            Rectangle rcConv = new Rectangle(new Point(0, moThumbTop), new Size(Width, GetThumbHeight()));
            if (!rcConv.Contains(pConv)) return;
            // Keeps the grab offset within the thumb, so the thumb does not jump to the pointer.
            nClickPoint = pConv.Y - moThumbTop;
            moThumbDown = true;
        }

        private void OnThumbMouseUp(object sender, MouseEventArgs e)
        {
            moThumbDown = false;
            moThumbDragging = false;
        }

        private void MoveThumb(int newPos)
        {
            int nPress = this.nClickPoint;
            int moThumb = GetThumbHeight();
            // One row's height scaled into track pixels, taken from the first visible tool, so at
            // least one visible tool is required.
            float toolHeightConv = _groupListbar.Selected.VisibleTools[0].ToolBounds.Height * Height / moMaximum;
            float curPosConv = moMaximum > 0 ? (float)_groupListbar.GetTopOffset() * Height / moMaximum : 0;

            int moDiffHeight = Height - moThumb;
            if (moThumbDown
                && moDiffHeight > 0)
            {
                // The new top is clamped to 0..(Height - thumb height).
                int moThumbTopConv = (newPos - nPress);
                if (moThumbTopConv < 0)
                {
                    moThumbTop = moThumbTopConv = 0;
                }
                else if (moThumbTopConv > moDiffHeight)
                {
                    moThumbTop = moThumbTopConv = moDiffHeight;
                }
                else
                {
                    moThumbTop = newPos - nPress;
                }
                // Example: tool 40 px, moMaximum 800, Height 200 gives 10 px per row; with offset
                // 0 and a thumb top of 25, nFullRow is 2 and the list scrolls down 2 rows.
                int nFullRow = (int)(Math.Abs(curPosConv - moThumbTop) / toolHeightConv);
                if (nFullRow > 0)
                {
                    if (moThumbTop > curPosConv)
                    {
                        _groupListbar.ScrollDown(nFullRow);
                    }
                    else
                    {
                        _groupListbar.ScrollUp(nFullRow);
                    }
                }
                else
                {
                    // When less than a row has moved but the thumb touches the bottom, this
                    // scrolls one more row if the last tool's bottom exceeds the thumb bottom.
                    if ((Height - moThumbTop - moThumb) < 1) // when scrolling to the end
                    {
                        if ((moThumbTop > curPosConv) &&
                            (_groupListbar.Selected.VisibleTools[_groupListbar.Selected.VisibleTools.Count - 1].ToolBounds.Bottom > (moThumbTop + moThumb)))
                        {
                            _groupListbar.ScrollDown(1);
                        }
                    }
                }
                // Processes pending messages so the list repaints during the drag.
                Application.DoEvents();
                Invalidate();
            } //end if
        }

        private void OnThumbMouseMove(object sender, MouseEventArgs e)
        {
            if (moThumbDown)
            {
                // A drag begins on the first move after a press inside the thumb; mouse up clears
                // both flags.
                this.moThumbDragging = true;
            }
            if (moThumbDragging)
            {
                MoveThumb(e.Y);
            }
        }

        internal void Hide()
        {
            // A running timer is not restarted, so repeated calls don't postpone the hide.
            if (_leavingTimer.Enabled)
                return;
            _leavingTimer.Enabled = true;
        }

        private void OnThumbLoad(object sender, System.EventArgs e)
        {
            moMaximum = _groupListbar.GetGroupHeight();
            _hidden = true;
        }
    }
}
