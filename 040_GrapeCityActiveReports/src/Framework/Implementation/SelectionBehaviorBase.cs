/*
 * Lets the user drag out a selection rectangle over a report ScrollViewer. A left button press
 * starts a zero-size frame at the page point under the mouse, and each move stretches the frame
 * between that start and the current point on the same page. Releasing the button or losing mouse
 * capture passes the final frame to OnSelectionFinished and clears it. Points are changed from
 * device-independent pixels to page inches by dividing by zoom and by 96. Subclasses decide when a
 * drag may start (CanActivate) and react to each update. The handlers share _start, IsActive and
 * PaneViewModel.SelectionFrame.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.ActiveReports.Viewer.Wpf.View.MultiPage;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using PointF = System.Drawing.PointF;
using Rect = GrapeCity.Viewer.Common.Rect;
using Frame = GrapeCity.Viewer.Common.Model.Frame;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
    /// <summary>
    /// This class implements common behavior for interactively resizing rectangle area on top of <see cref="ScrollViewer"/> by dragging mouse with left button pressed.
    /// The rectangle size and location are provided through <see cref="IReportPaneModel.SelectionFrame"/>.
    /// </summary>
    public abstract class SelectionBehaviorBase : ScrollBehavior
    {
        /// <summary>
        /// The anchor corner of the drag, in page inches. It is reset to PointF.Empty when the
        /// selection ends.
        /// </summary>
        private PointF _start;

        /// <summary>
        /// Indicates whether selection operation is in progress.
        /// </summary>
        protected bool IsActive;

        /// <summary>
        /// The cursor in use before capture began, restored when the mouse is released.
        /// </summary>
        private Cursor _prevCursor;

        /// <summary>
        /// <see cref="Frame"/> of selected area.
        /// </summary>
        protected abstract void OnSelectionFinished(Frame currentSelectionFrame);

        /// <summary>
        /// When returns <see langword="true"/>, allows user to perform selection.
        /// </summary>
        protected abstract bool CanActivate();

        /// <summary>
        /// Notifies about changed selection frame, which can be read by <see cref="CurrentSelectionFrame"/>
        /// Transaltes given <paramref name="selectionFrame"/> into <see cref="IReportPaneModel.SelectionFrame"/> property.
        /// </summary>
        protected abstract void OnSelectionFrameChanged(Frame selectionFrame, MouseEventArgs mouseEventArgs);


        #region Template pattern methods.

        protected override void Attach(ScrollViewer host)
        {
            base.Attach(host);
            // Preview (tunnelling) events let this behavior see button down and up before the
            // ScrollViewer's content handles them.
            host.PreviewMouseLeftButtonDown += OnMouseDown;
            host.MouseMove += OnMouseMove;
            host.LostMouseCapture += OnLostMouseCapture;
            host.PreviewMouseLeftButtonUp += OnMouseUp;
        }

        protected override void Detach(ScrollViewer host)
        {
            base.Detach(host);
            host.PreviewMouseLeftButtonDown -= OnMouseDown;
            host.MouseMove -= OnMouseMove;
            host.LostMouseCapture -= OnLostMouseCapture;
            host.PreviewMouseLeftButtonUp -= OnMouseUp;
        }

        #endregion

        private void CaptureMouse(Cursor cursor)
        {
            // The original cursor is saved only on first capture, so a repeated call cannot
            // overwrite it with the cross cursor.
            if (!HostObject.IsMouseCaptured)
            {
                _prevCursor = HostObject.Cursor;
            }
            HostObject.Cursor = cursor;
            HostObject.CaptureMouse();
        }

        private bool ReleaseMouse()
        {
            // Without capture, this returns false and OnMouseUp finishes the selection itself.
            // With capture, ReleaseMouseCapture raises LostMouseCapture, and OnLostMouseCapture
            // finishes it. Either way the selection is finished once.
            if (!HostObject.IsMouseCaptured)
            {
                return false;
            }
            HostObject.Cursor = _prevCursor;
            _prevCursor = null;
            HostObject.ReleaseMouseCapture();
            return true;
        }

        /// <summary>
        /// Provides easy access to <see cref="ReportPaneModel.SelectionFrame"/> property.
        /// </summary>
        protected Frame CurrentSelectionFrame
        {
            get { return PaneViewModel.SelectionFrame; }
            set { PaneViewModel.SelectionFrame = value; }
        }


        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press with a pane model can start a selection.
            if (e.ChangedButton != MouseButton.Left || PaneViewModel == null)
            {
                return;
            }

            if (!CanActivate())
            {
                return;
            }

            var pos = HitTest(e);
            // A press that hits no valid page of an interactive document returns here before
            // IsActive is set.
            if (pos.IsEmpty || !CanActivate())
            {
                return;
            }

            IsActive = true;

            _start = pos.Point;
            var p = pos.Point;

            // A zero-size frame at the press point lets consumers see the selection start at once.
            CurrentSelectionFrame = new Frame(pos.PageIndex, new Rect(p.X, p.Y, 0d, 0d));

            OnSelectionFrameChanged(PaneViewModel.SelectionFrame, e);

            // Capturing the mouse keeps move and up events arriving while the pointer is outside
            // the viewer.
            CaptureMouse(Cursors.Cross);

            // Marking the press handled keeps the ScrollViewer and its content from acting on it.
            e.Handled = true;
        }


        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsActive || PaneViewModel == null)
            {
                return;
            }
            var pos = HitTest(e);
            if (pos.IsEmpty)
            {
                return;
            }
            // Moves over a page other than the one where the drag started are ignored, so the
            // frame keeps its last size on the start page.
            if (PaneViewModel.SelectionFrame.PageIndex != pos.PageIndex)
            {
                return;
            }

            var t = pos.Point;
            // Normalizes the corners so the drag can go in any direction. For example, start (2,3)
            // and current point (1,5) give left 1, top 3, right 2, bottom 5, which is the rect
            // X=1, Y=3, W=1, H=2.
            var dx = Math.Min(_start.X, t.X);
            var ex = Math.Max(_start.X, t.X);
            var dy = Math.Min(_start.Y, t.Y);
            var ey = Math.Max(_start.Y, t.Y);

            var rect = RectangleF.FromLTRB(dx, dy, ex, ey);

            Rect r = new Rect(rect.X, rect.Y, rect.Width, rect.Height);

            CurrentSelectionFrame = new Frame(pos.PageIndex, r);
            OnSelectionFrameChanged(PaneViewModel.SelectionFrame, e);
            e.Handled = true;
        }


        private void OnLostMouseCapture(object sender, RoutedEventArgs e)
        {
            // Losing capture while active ends the selection exactly as a release does.
            if (!IsActive || PaneViewModel == null)
            {
                return;
            }
            OnMouseRelease(e);
        }


        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsActive || PaneViewModel == null)
            {
                return;
            }

            if (!ReleaseMouse())
            {
                OnMouseRelease(e);
            }
        }

        private void OnMouseRelease(RoutedEventArgs e)
        {
            // The subclass receives the frame before it is cleared. IsActive becomes false last,
            // so later move events are ignored.
            OnSelectionFinished(CurrentSelectionFrame);
            CurrentSelectionFrame = Frame.Empty;
            _start = PointF.Empty;

            e.Handled = true;
            IsActive = false;
        }

        private HitTestResult HitTest(MouseEventArgs e)
        {
            // page stays -1 unless a branch finds a page, and a result of -1 becomes
            // HitTestResult.Empty below.
            var pos = new System.Windows.Point();
            var page = -1;
            if (Model.ViewType == ViewType.SinglePage)
            {
                var page1 = FindPageUiElement(HostObject);
                if (page1 != null)
                {
                    pos = e.MouseDevice.GetPosition(page1);
                    // Clamping to the page's render size pins a drag past the edge to the border.
                    // For example, x=-10 becomes 0.
                    pos.X = Math.Max(0, pos.X);
                    pos.Y = Math.Max(0, pos.Y);
                    pos.X = Math.Min(page1.RenderSize.Width, pos.X);
                    pos.Y = Math.Min(page1.RenderSize.Height, pos.Y);
                    page = Model.CurrentPageIndex;
                    // Dividing by Zoom gives unzoomed device-independent pixels.
                    pos = new System.Windows.Point(pos.X / Model.Zoom, pos.Y / Model.Zoom);
                }
                else
                {
                    return HitTestResult.Empty;
                }
            }
            else
            {
                var content = HostObject.Content as VirtualViewsControl;
                if (content != null)
                {
                    var pt = e.MouseDevice.GetPosition(content);
                    // In multi-page views, the content control maps the point into page
                    // coordinates and reports which page it falls on.
                    var pF = content.GetLocationInPage(pt, out page);
                    pos = new System.Windows.Point(pF.X / Model.Zoom, pF.Y / Model.Zoom);
                }
            }

            if (Model.Document is IInteractiveDocument && page >= 0 && page < Model.Document.PageCount)
            {
                // Dividing by 96 device-independent pixels per inch converts to inches. For
                // example, zoom 2 and a point at (192, 96) give (96, 48) and then (1.0, 0.5)
                // inches.
                return new HitTestResult(page, new PointF((float)(pos.X / 96.0), (float)(pos.Y / 96.0)));
            }
            return HitTestResult.Empty;
        }

    }
}
