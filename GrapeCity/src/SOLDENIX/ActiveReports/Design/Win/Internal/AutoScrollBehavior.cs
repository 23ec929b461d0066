/*
 * Scrolls the design surface while the left button is held and the pointer is outside the visible
 * area, as during a drag or a size/move capture. Mouse-down and drag-enter record the glyph and
 * the topmost designer above it, and switch off auto-scrolling on each SectionDesigner in that
 * chain. Mouse-up, drop and any timer stop switch it back on. Move, drag-over and drag-leave
 * events start a timer when scrolling is allowed, and each tick shifts ScrollPosition by a step
 * that grows with how far the pointer is past the edge.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class AutoScrollBehavior : Behavior
    {
        private bool _active;
        /// <summary>
        /// Non-null exactly while scrolling runs; IsActive tests this.
        /// </summary>
        private Timer _scrollTimer;
        /// <summary>
        /// Set by drag-over, drag-leave and size capture, and cleared on mouse-up, drop and lost
        /// capture; IsAllowed refuses to scroll without it.
        /// </summary>
        private bool _captured;
        private readonly ReportDefinitionDesigner _hostSurface;
        private Glyph _glyph;
        /// <summary>
        /// Topmost designer from ProcessParents, or the host surface on drag-enter; while null,
        /// every event and tick stops the timer.
        /// </summary>
        private Control _parentDesigner;
        /// <summary>
        /// Optional callback that receives each scroll step before ScrollPosition changes.
        /// </summary>
        private readonly Action<Size> _onDelta;

        /// <summary>
        /// Delay in milliseconds before the first tick; after the first scroll step the timer
        /// speeds up to 40 ms.
        /// </summary>
        internal const int Interval = 200;
        /// <summary>
        /// Each step is the pointer's distance past an edge divided by this value, so a pointer 60
        /// px past the right edge scrolls 12 px per tick.
        /// </summary>
        private const int Divisor = 5;

        public AutoScrollBehavior(ReportDefinitionDesigner hostSurface, Action<Size> onDelta)
        {
            _hostSurface = hostSurface;
            _onDelta = onDelta;
        }

        public override bool OnMouseDown(Glyph g, MouseButtons b, Point c)
        {
            _glyph = g;
            _parentDesigner = GetParentDesigner(g);
            // Returning false leaves the mouse-down unhandled, so other behaviors still receive
            // it.
            return false;
        }

        public override bool OnMouseUp(Glyph g, MouseButtons b)
        {
            _captured = false;
            _parentDesigner = null;
            StopTimer();
            if (_glyph != null)
            {
                EnableParentsAutoScrolling(_glyph);
            }
            return false;
        }

        public override bool OnMouseMove(Glyph g, MouseButtons b, Point c)
        {
            if (_hostSurface.IsDisposed || _parentDesigner == null)
            {
                StopTimer();
                return false;
            }
            
            // Returns true only while scrolling is allowed, which marks the move as handled.
            return StartDragDrop();
        }

        public override void OnDragEnter(Glyph g, DragEventArgs b)
        {
            _glyph = g;
            // A drag from outside may have no designer chain, so the host surface itself supplies
            // the bounds.
            _parentDesigner = GetParentDesigner(g) ?? _hostSurface;
        }

        public override void OnDragDrop(Glyph g, DragEventArgs b)
        {
            _captured = false;
            StopTimer();
            if (_glyph != null)
            {
                EnableParentsAutoScrolling(_glyph);
            }
        }

        public override void OnDragOver(Glyph g, DragEventArgs b)
        {
            if (_hostSurface.IsDisposed || _parentDesigner == null)
            {
                StopTimer();
                return;
            }

            _captured = true;
            StartDragDrop();
        }

        public override void OnDragLeave(Glyph g, EventArgs b)
        {
            if (_hostSurface.IsDisposed || _parentDesigner == null)
            {
                StopTimer();
                return;
            }

            _captured = true;
            StartDragDrop();
        }

        internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs a)
        {
            _captured = true;
        }

        public override void OnLoseCapture(Glyph g, EventArgs b)
        {
            _captured = false;
        }

        private ReportComponentDesigner GetParentDesigner(Glyph g)
        {
            return ProcessParents(g, false);
        }

        /// <summary>
        /// Walks from the parent designer up to the root, setting IsAutoScrollingEnabled on each
        /// SectionDesigner it meets, and returns the root. The first designer is skipped when it is
        /// the glyph's own designer.
        /// </summary>
        private ReportComponentDesigner ProcessParents(Glyph g, bool enableAutoScrolling)
        {
            var reportItem = g.Component as ReportItem;
            var host = _hostSurface.DesignerHost;
            ReportComponentDesigner parentDesigner = null;

            if (reportItem != null)
            {
                parentDesigner = host.GetDesigner(reportItem.Parent) as ReportComponentDesigner;
            }

            // Falls back from the report item's parent to the designer tree's parent, then to the
            // glyph's own designer.
            parentDesigner = parentDesigner ??
                             (g.ComponentDesigner.Parent as ReportComponentDesigner) ??
                             (g.ComponentDesigner as ReportComponentDesigner);

            if (parentDesigner == null)
            {
                return null;
            }

            if (parentDesigner != g.ComponentDesigner)
			{
				EnableAutoScrolling(parentDesigner, enableAutoScrolling);
			}

			while (parentDesigner.Parent != null)
			{
				parentDesigner = parentDesigner.Parent;
				EnableAutoScrolling(parentDesigner, enableAutoScrolling);
			}

            return parentDesigner;
        }

        private static void EnableAutoScrolling(ReportComponentDesigner parentDesigner, bool enableAutoScrolling)
        {
            var sectionDesigner = parentDesigner as SectionDesigner;
            if (sectionDesigner != null)
            {
                sectionDesigner.IsAutoScrollingEnabled = enableAutoScrolling;
            }
        }

        private void EnableParentsAutoScrolling(Glyph g)
        {
            ProcessParents(g, true);
        }

        private bool StartDragDrop()
        {
            if (IsAllowed)
            {
                if (!IsActive)
                {
                    StartTimer();
                }
                return true;
            }

            StopTimer();
            return false;
        }

        private Rectangle GetHostBounds()
        {
            var parentBounds = _hostSurface.RectangleToScreen(_hostSurface.DisplayRectangleWithoutScrollBars);
            var bounds = _parentDesigner.RectangleToScreen(_parentDesigner.DisplayRectangle);
            // Both rectangles are in screen coordinates to match Cursor.Position, and their
            // intersection is the area that counts as visible.
            return Rectangle.Intersect(parentBounds, bounds);
        }

        private static Point MouseLocation
        {
            get { return Cursor.Position; }
        }

        private bool IsActive
        {
            get { return _scrollTimer != null; }
        }

        private bool IsAllowed
        {
            get
            {
                var parentBounds = GetHostBounds();
                var location = MouseLocation;
                // Scrolling needs capture, the left button held down, and the pointer outside the
                // visible bounds.
                if (_captured && (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
                {
                    return !(parentBounds.Contains(location));
                }
                else
                {
                    return false;
                }
            }
        }

        private void StartTimer()
        {
            // Stopping first keeps only one timer ticking, and a restarted timer waits the full
            // 200 ms again.
            StopTimer();
            _scrollTimer = new Timer();
            _scrollTimer.Interval = Interval;
            _scrollTimer.Tick += ScrollTimerTick;
            _scrollTimer.Start();
        }

        private void StopTimer()
        {
            if (_scrollTimer != null)
            {
                _scrollTimer.Stop();
                _scrollTimer.Tick -= ScrollTimerTick;
                _scrollTimer.Dispose();
                _scrollTimer = null;
                // Stopping also turns section auto-scrolling back on along the glyph's designer
                // chain.
                if (_glyph != null)
                {
                    EnableParentsAutoScrolling(_glyph);
                }
            }
        }

        private void ScrollTimerTick(object o, EventArgs e)
        {
            if (_hostSurface.IsDisposed || _parentDesigner == null)
            {
                StopTimer();
                return;
            }

            var parentBounds = GetHostBounds();

            if (IsAllowed)
            {
                var delta = Size.Empty;
                // The sign follows the side: with Right at 500 and the pointer at 560 the width is
                // +12, and with Left at 100 and the pointer at 80 it is -4.
                if (parentBounds.Right < MouseLocation.X)
                {
                    delta.Width = (MouseLocation.X - parentBounds.Right) / Divisor;
                }
                else if (parentBounds.Left > MouseLocation.X)
                {
                    delta.Width = (MouseLocation.X - parentBounds.Left) / Divisor;
                }

                if (parentBounds.Bottom < MouseLocation.Y)
                {
                    delta.Height = (MouseLocation.Y - parentBounds.Bottom) / Divisor;
                }
                else if (parentBounds.Top > MouseLocation.Y)
                {
                    delta.Height = (MouseLocation.Y - parentBounds.Top) / Divisor;
                }

                // Integer division turns overshoots of less than 5 px into zero; the tick then
                // does nothing, but the timer keeps running.
                if (delta == Size.Empty)
                {
                    return;
                }
                if (_onDelta != null)
                {
                    _onDelta(delta);
                }
                _hostSurface.ScrollPosition += delta;

                // Only the first step waits 200 ms; later ticks run every 40 ms until the timer is
                // restarted.
                if (_scrollTimer.Interval == Interval)
                {
                    _scrollTimer.Interval = 40;
				}
			}
			else
			{
				StopTimer();
			}

		}
	}
}
