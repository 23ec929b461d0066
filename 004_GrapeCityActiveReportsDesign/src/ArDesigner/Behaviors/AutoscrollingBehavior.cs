/*
 * Scrolls the design surface automatically while the left button is held and the pointer is
 * outside the host control's display rectangle. Mouse moves and drag events decide when to start
 * or stop a timer, and every tick scrolls toward the pointer. Scrolling only runs while this
 * behavior is the active target: it holds a drag capture, or another behavior is pinned.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal sealed partial class AutoscrollingBehavior : SectionBehaviorBase
    {
        public AutoscrollingBehavior(SectionSurface surface)
            : base(surface)
        {
            _getMouseLocation = () => Cursor.Position;
        }
        /// <summary>
        /// The injected function supplies the pointer position in screen coordinates, since
        /// MouseLocation converts it to client coordinates. A null function leaves the
        /// Cursor.Position default in place.
        /// </summary>
        internal AutoscrollingBehavior(SectionSurface surface, Func<System.Drawing.Point> func)
            : this(surface)
        {
            if (func != null)
            {
                _getMouseLocation = func;
            }
        }

        public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
        {
            // Any move without the left button, or with the pointer back inside the display
            // rectangle, falls through to StopTimer.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (IsActiveTargetBihavior() && !HostBounds.Contains(MouseLocation))
                {
                    // start auto scroll
                    if (Active == false)
                    {
                        StartTimer();
                    }
                    return;
                }
            }
            StopTimer();
        }

        public override void OnDragEnter(BehaviorDragEventArgs e)
        {
            _captured = true;
        }

        public override void OnDragDrop(BehaviorDragEventArgs e)
        {
            _captured = false;
        }

        /// <summary>
        /// A drag that leaves the control after OnDragEnter (and before OnDragDrop) starts
        /// scrolling at once, because no further OnMouseMove may arrive.
        /// </summary>
        public override void OnDragLeave(BehaviorEventArgs e)
        {
            if (Active == false)
            {
                if (_captured)
                {
                    StartTimer();
                }
            }
        }

        private System.Drawing.Rectangle HostBounds
        { get { return HostControl.DisplayRectangle; } }
        private System.Drawing.Point MouseLocation
        { get { return HostControl.PointToClient(_getMouseLocation()); } }

        private bool IsActiveTargetBihavior()
        {
            return _captured || SurfaceItem.BehaviorsList.PinnedBehavior != null;
        }

        internal bool Active
        { get { return _scrollTimer != null; } }

        /// <summary>
        /// Detaching, disposing and nulling the timer makes Active false again, so a later start
        /// creates a fresh timer.
        /// </summary>
        private void StopTimer()
        {
            if (_scrollTimer != null)
            {
                _scrollTimer.Stop();
                _scrollTimer.Tick -= ScrollTimerTick;
                _scrollTimer.Dispose();
                _scrollTimer = null;
            }
        }
        private void ScrollTimerTick(object sender, EventArgs e)
        {
            // Every tick checks the start conditions again, including the real left-button state,
            // so releasing the button outside the control ends scrolling.
            if (!HostControl.IsDisposed)
            {
                if (IsActiveTargetBihavior() && !HostBounds.Contains(MouseLocation)
                    && ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left))
                {
                    System.Drawing.Point scrollPos = HostControl.ScrollPosition;

                    // The step is a fifth of the pointer's distance outside the edge, using
                    // integer division. For example, 50 pixels past the right edge changes X by
                    // 10. Under 5 pixels gives no step.
                    if (HostBounds.Right < MouseLocation.X)
                    {
                        scrollPos.X -= (MouseLocation.X - HostBounds.Right) / 5;
                    }
                    else if (HostBounds.Left > MouseLocation.X)
                    {
                        scrollPos.X += (HostBounds.Left - MouseLocation.X) / 5;
                    }

                    if (HostBounds.Bottom < MouseLocation.Y)
                    {
                        scrollPos.Y -= (MouseLocation.Y - HostBounds.Bottom) / 5;
                    }
                    else if (HostBounds.Top > MouseLocation.Y)
                    {
                        scrollPos.Y += (HostBounds.Top - MouseLocation.Y) / 5;
                    }

                    HostControl.ScrollPosition = scrollPos;

                    // After the first tick at the starting interval, the timer switches to 40 once
                    // and keeps that interval.
                    if (_scrollTimer.Interval == Interval)
                    {
                        _scrollTimer.Interval = 40;
                    }
                    return;
                }
            }
            StopTimer();
        }
    }
}
