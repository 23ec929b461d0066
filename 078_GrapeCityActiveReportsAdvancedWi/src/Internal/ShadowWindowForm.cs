/*
 * Draws a shadow around an owner form and serves as its resize grip. The layered window sits 8
 * pixels outside the owner on every side and shows a ShadowRenderer bitmap through
 * UpdateLayeredWindow. Its hit test turns a 30-pixel border into resize codes. During a user
 * resize, the isResizing flag makes every size change copy its bounds onto the owner. Otherwise
 * FollowMainWindow keeps it 8 pixels outside the owner, with suppressMainWindowResize stopping the
 * owner from being resized back. Focus is always handed back to the owner, and redraws requested
 * through PostDrawShadow are delayed by a one-shot 100 ms timer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    using ShadowBitmapRenderMode = GrapeCity.ActiveReports.Design.ShadowBitmapRenderMode;
    using WindowMessage = GrapeCity.ActiveReports.Design.WindowMessage;
    internal class ShadowWindowForm : Form
    {
        /// <summary>
        /// One-shot timer: OnTimer disables it first, so a burst of PostDrawShadow calls within 100
        /// ms leads to a single redraw.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer;
        private readonly ShadowRenderer _bitmapBuilder = new ShadowRenderer();
        /// <summary>
        /// True from OnResizeBegin to OnResizeEnd. While set, size changes go to the owner,
        /// FollowMainWindow and PostDrawShadow do nothing, and focus stays on this window.
        /// </summary>
        private bool isResizing;
        /// <summary>
        /// Set only while FollowMainWindow assigns Bounds, so the resulting OnSizeChanged does not
        /// push those bounds back onto the owner.
        /// </summary>
        private bool suppressMainWindowResize;
        /// <summary>
        /// Same value that ShadowedForm's WndProc answers by calling Focus().
        /// </summary>
        private const int WM_SETFOCUS = 0x0402;
        private const int WS_THICKFRAME = 0x00040000;
        private const int WS_EX_LAYERED = 0x00080000;

        public ShadowWindowForm()
        {
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += OnTimer;
        }

        #region Form configuration

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Replaces the styles outright instead of adding to them, so only the thick frame
                // and the layered extended style remain. The layered style is what
                // UpdateLayeredWindow needs.
                cp.Style = WS_THICKFRAME;
                cp.ExStyle = WS_EX_LAYERED;
                return cp;
            }
        }
        #endregion

        #region Extensibility
        public void PostDrawShadow()
        {
            // Update shadow window after window has been resized or moved
            if (!this.IsHandleCreated || isResizing)
                return;
            // Runs on the UI thread through Invoke, which needs the handle checked above. If the
            // owner itself has an owner, the shadow is redrawn at once; otherwise the 100 ms timer
            // is restarted.
            Invoke((MethodInvoker)(() =>
            {
                if(this.Owner?.Owner != null)
                {
                    OnTimer(this, EventArgs.Empty);
                    return;
                }
                timer.Enabled = true;
            }));
        }
        #endregion

        #region User input

        private void MoveFocusToMainWindow()
        {
            // PostMessage queues the request instead of sending it, so the owner takes focus after
            // the current focus change has finished.
            NativeMethods.PostMessage(((Control)this.Owner).Handle, WM_SETFOCUS, 0, IntPtr.Zero);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // During a resize the shadow keeps focus, so the drag is not handed to the owner
            // mid-resize.
            if (isResizing)
                return;
            MoveFocusToMainWindow();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }

        #endregion

        #region window handling
        protected override void OnResizeBegin(EventArgs e)
        {
            base.OnResizeBegin(e);
            // The bitmap is erased before the flags are set. initialCorrection makes the first
            // WM_SIZING pull every edge 8 pixels in to the owner's outline.
            DrawBitmap(ShadowBitmapRenderMode.Erase);
            isResizing = true;
            initialCorrection = true;
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            // The final drag bounds become the owner's bounds. FollowMainWindow then restores the
            // 8-pixel margin once isResizing is cleared, and the shadow is redrawn.
            var bounds = Bounds;
            ((Control)Owner).Bounds = bounds;
            isResizing = false;
            FollowMainWindow();
            MoveFocusToMainWindow();
            DrawBitmap(ShadowBitmapRenderMode.Shadow);
        }

        public void FollowMainWindow()
        {
            if (isResizing)
                return;
            // Example: an owner at (100,100) sized 800x600 gives shadow bounds (92,92) sized
            // 816x616.
            var parentBounds = ((Control)Owner).Bounds;
            parentBounds.X -= 8;
            parentBounds.Y -= 8;
            parentBounds.Width += 16;
            parentBounds.Height += 16;
            if (Bounds != parentBounds)
            {
                // Bounds is assigned only when it differs, which avoids extra size events and
                // bitmap updates.
                suppressMainWindowResize = true;
                Bounds = parentBounds;
                suppressMainWindowResize = false;
            }
        }

        public void ShowShadowWindow()
        {
            // Shown with Show(Owner) only when there is an owner, the owner is neither maximized
            // nor minimized, and the shadow is not already visible.
            if (this.Owner != null)
                if (this.Owner.WindowState != FormWindowState.Maximized)
                    if (this.Owner.WindowState != FormWindowState.Minimized)
                        if (!this.Visible)
                            Show(Owner);
        }

        public void HideShadowWindow()
        {
            Hide();
        }

        #endregion
        #region Bitmap

        public void UpdateBitmap()
        {
            if (IsDisposed)
                return;
            // The renderer is resized to the whole window so the bitmap covers it edge to edge,
            // then pushed to the layered window. A disposed form is skipped.
            _bitmapBuilder.Size = Bounds.Size;
            SelectBitmap(_bitmapBuilder.Bitmap);
        }

        public void DrawBitmap(ShadowBitmapRenderMode mode)
        {
            // Setting the mode before UpdateBitmap chooses whether the next bitmap is drawn as a
            // shadow or an erased one.
            _bitmapBuilder.Mode = mode;
            UpdateBitmap();
        }

        #endregion
        private void OnTimer(object sender, EventArgs e)
        {
            // Disabled first so the timer fires once per restart. The window is then shown,
            // aligned with the owner, and drawn.
            timer.Enabled = false;
            ShowShadowWindow();
            FollowMainWindow();
            DrawBitmap(ShadowBitmapRenderMode.Shadow);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        private NativeMethods.NativeSize GetMinMaxInfo()
        {
            // Fixed 26x26 minimum, used for both the GETMINMAXINFO track size and the WM_SIZING
            // clamps.
            return new NativeMethods.NativeSize(26, 26);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateBitmap();
            // Owner bounds change only while the user is resizing and not during
            // FollowMainWindow's own assignment. The bitmap is refreshed for every size change.
            if (suppressMainWindowResize)
                return;
            if (!isResizing)
                return;
            ((Control)Owner).Bounds = Bounds;
        }

        const int sizing_area = 30;
        private bool initialCorrection = false;
        protected override void WndProc(ref Message message)
        {
            var uMsg = (WindowMessage)message.Msg;
            switch (uMsg)
            {
                case WindowMessage.GETMINMAXINFO:
                    // The minimum track size is written back into the caller's MINMAXINFO, and
                    // base processing is skipped.
                    var mmi = (NativeMethods.NativeMinMaxInfo)message.GetLParam(typeof(NativeMethods.NativeMinMaxInfo));
                    var minSize = GetMinMaxInfo();
                    mmi.ptMinTrackSize.x = minSize.cx;
                    mmi.ptMinTrackSize.y = minSize.cy;
                    Marshal.StructureToPtr(mmi, message.LParam, true);
                    return;
                case WindowMessage.NCCALCSIZE:
                    // Returns before base processing, leaving the result at its initial value.
                    return;
                case WindowMessage.NCLBUTTONDBLCLK:
                    // A double-click on the shadow's frame is posted to the owner instead of being
                    // handled here.
                    NativeMethods.PostMessage(((Control)this.Owner).Handle, message.Msg, (Int32)message.WParam, message.WParam);
                    return;
                case WindowMessage.NCHITTEST:
                    // A fixed-size owner (minimum equals maximum) gets no resize codes from the
                    // shadow.
                    if (((Control)Owner).MinimumSize == ((Control)Owner).MaximumSize)
                        return;
                    // Uses the current cursor position rather than lParam, checked against the
                    // window bounds.
                    Point p = Control.MousePosition;
                    Rectangle wr = Bounds;

                    // work out what edge of the form we are in by dividing up the form into a 3x3 grid
                    int row = 1;
                    int col = 1;
                    // The window is split into a 3x3 grid with 30-pixel bands. In a 200x200
                    // window, a point 10 pixels from the left and 100 from the top is row 1,
                    // column 0, which maps to HTLEFT.
                    if ((p.Y >= wr.Top) && (p.Y < wr.Top + sizing_area))
                        row = 0;
                    else if ((p.Y < wr.Bottom) && (p.Y >= wr.Bottom - sizing_area))
                        row = 2;
                    if ((p.X >= wr.Left) && (p.X < wr.Left + sizing_area))
                        col = 0;
                    else if ((p.X < wr.Right) && (p.X >= wr.Right - sizing_area))
                        col = 2;

                    // Indexes hits by vertical band and horizontal band.
                    message.Result = (IntPtr)(int)hits[row, col];
                    return;
                case WindowMessage.SIZING:
                    var r = (NativeMethods.NativeRect)message.GetLParam(typeof(NativeMethods.NativeRect));
                    // The first message after OnResizeBegin shrinks all four edges by 8, so the
                    // dragged rectangle starts at the owner's outline instead of the shadow's.
                    if (initialCorrection)
                    {
                        initialCorrection = false;
                        // Left and Top move in and Right and Bottom move out of the rectangle by 8
                        // each, reducing width and height by 16.
                        r.Left += 8;
                        r.Top += 8;
                        r.Right -= 8;
                        r.Bottom -= 8;
                    }
                    else
                    {
                        var minTrackSize = GetMinMaxInfo();
                        var minWidth = minTrackSize.cx;
                        var minHeight = minTrackSize.cy;
                        var droppedWidth = r.Right - r.Left;
                        var droppedHeight = r.Bottom - r.Top;
                        // The correction is at most 8 and never takes the size past the 26-pixel
                        // minimum. For example, a proposed width of 30 gives min(8,4)=4 and ends
                        // at 26. A width of 20 gives min(8,-6)=-6, so the edge moves outward to
                        // reach 26.
                        var minWidthCorrection = Math.Min(8, droppedWidth - minWidth);
                        var minHeightCorrection = Math.Min(8, droppedHeight - minHeight);
                        // Only the edges being dragged, named by wParam, are adjusted.
                        switch ((NativeMethods.SizingWindowSide)(int)message.WParam)
                        {
                            case NativeMethods.SizingWindowSide.Left:
                                r.Left += minWidthCorrection;
                                break;
                            case NativeMethods.SizingWindowSide.Right:
                                r.Right -= minWidthCorrection;
                                break;
                            case NativeMethods.SizingWindowSide.Top:
                                r.Top += minHeightCorrection;
                                break;
                            case NativeMethods.SizingWindowSide.Bottom:
                                r.Bottom -= minHeightCorrection;
                                break;
                            case NativeMethods.SizingWindowSide.TopLeft:
                                r.Top += minHeightCorrection;
                                r.Left += minWidthCorrection;
                                break;
                            case NativeMethods.SizingWindowSide.TopRight:
                                r.Top += minHeightCorrection;
                                r.Right -= minWidthCorrection;
                                break;
                            case NativeMethods.SizingWindowSide.BottomLeft:
                                r.Bottom -= minHeightCorrection;
                                r.Left += minWidthCorrection;
                                break;
                            case NativeMethods.SizingWindowSide.BottomRight:
                                r.Bottom -= minHeightCorrection;
                                r.Right -= minWidthCorrection;
                                break;
                        }
                    }
                    // The adjusted rectangle is copied back into lParam, and the result of 1 tells
                    // the system the rectangle was changed.
                    Marshal.StructureToPtr(r, message.LParam, true);
                    message.Result = (IntPtr)1; // true
                    return;
            }
            base.WndProc(ref message);
        }
        #region hit values
        /// <summary>
        /// Rows are top, middle and bottom bands; columns are left, middle and right bands. The
        /// centre cell is client area.
        /// </summary>
        private static readonly NativeMethods.HitTestValues[,] hits = new NativeMethods.HitTestValues[,]
        {
            { NativeMethods.HitTestValues.HTTOPLEFT, NativeMethods.HitTestValues.HTTOP, NativeMethods.HitTestValues.HTTOPRIGHT },
            { NativeMethods.HitTestValues.HTLEFT, NativeMethods.HitTestValues.HTCLIENT, NativeMethods.HitTestValues.HTRIGHT },
            { NativeMethods.HitTestValues.HTBOTTOMLEFT, NativeMethods.HitTestValues.HTBOTTOM, NativeMethods.HitTestValues.HTBOTTOMRIGHT },
        };
        #endregion

        public void SelectBitmap(Bitmap bitmap, int opacity = 255)
        {
            // Only 32bpp ARGB is accepted, because UpdateLayeredWindow here blends with per-pixel
            // alpha.
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
                throw new ApplicationException("The bitmap must be 32bpp with alpha-channel.");

            // The size of the image
            var size = new NativeMethods.NativeSize(bitmap.Width, bitmap.Height);
            // Get device context
            IntPtr screenDc = NativeMethods.GetDC(IntPtr.Zero);
            IntPtr memDc = NativeMethods.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr hOldBitmap = IntPtr.Zero;
            try
            {
                // Create new bitmap
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                // The previous object of the memory DC is kept so it can be selected back before
                // the GDI bitmap is deleted.
                hOldBitmap = NativeMethods.SelectObject(memDc, hBitmap);

                var sourceLocation = new NativeMethods.NativePoint(0, 0);
                // The window is placed at its current Left and Top, so each update shows the
                // bitmap where the window already is.
                var topPos = new NativeMethods.NativePoint(Left, Top);

                // Create blend structure
                var blend = new NativeMethods.NativeBlendFunction();
                blend.BlendOp = NativeMethods.AlphaConstants.SRC_OVER;
                blend.BlendFlags = 0;
                // opacity runs from 0 to 255 and scales the whole image. The source alpha flag
                // blends each pixel by its own alpha as well.
                blend.SourceConstantAlpha = (byte)opacity;
                blend.AlphaFormat = NativeMethods.AlphaConstants.SRC_ALPHA;

                // Update window
                NativeMethods.UpdateLayeredWindow(Handle, screenDc, ref topPos, ref size, memDc, ref sourceLocation, 0, ref blend, NativeMethods.LayeredWindowFlags.ALPHA);
            }
            finally
            {
                // The screen DC is always released and the memory DC deleted. The old bitmap is
                // restored and the new one deleted only when GetHbitmap succeeded.
                NativeMethods.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero)
                {
                    NativeMethods.SelectObject(memDc, hOldBitmap);
                    NativeMethods.DeleteObject(hBitmap);
                }
                NativeMethods.DeleteDC(memDc);
            }
        }
    }
}
