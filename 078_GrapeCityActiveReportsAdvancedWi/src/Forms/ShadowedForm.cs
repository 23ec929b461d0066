/*
 * Turns a WinForms form into a frameless window that paints its own border, clips itself with a
 * window region and answers hit tests for the caption, system-menu area, top edge and a
 * bottom-right resize square. On WM_CREATE it builds a companion ShadowWindowForm owned by this
 * form. It hides that shadow when the window is sized, maximized or the app is deactivated. After
 * moves, size changes and reactivation it asks the shadow to follow, show and redraw. A flag
 * strips the caption and thick-frame styles from CreateParams only while base code handles
 * WM_WINDOWPOSCHANGED or sets the client size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;

namespace GrapeCity.ActiveReports.Advanced.Win.Forms
{
    using WindowMessage = GrapeCity.ActiveReports.Design.WindowMessage;
    using ShadowBitmapRenderMode = GrapeCity.ActiveReports.Design.ShadowBitmapRenderMode;
    using WindowHelper = GrapeCity.ActiveReports.Viewer.Win.WindowHelper;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ShadowedForm : Form
    {
        protected const int SysMenuWidth = 15;
        private ShadowWindowForm _shadowForm;
        /// <summary>
        /// ShadowWindowForm.MoveFocusToMainWindow posts this value to its owner, and WndProc
        /// answers it by calling Focus().
        /// </summary>
        private const int WM_SETFOCUS = 0x0402;
        /// <summary>
        /// Side in pixels of the square at the bottom-right of the client area that NCHITTEST
        /// reports with a dedicated code while the form is resizable.
        /// </summary>
        private const int RESIZE_HANDLE_SIZE = 24;
        private const int SC_CLOSE = 0xF060;
        private const int MF_ENABLED = 0x0000;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const int SWP_STATECHANGED = 0x8000;
        private const int WS_CAPTION = 0x00C00000;
        private const int WS_THICKFRAME = 0x00040000;
        private const int WS_SYSMENU = 0x00080000;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;
        /// <summary>
        /// Invoked from the WM_SIZE handler after MaximizedBounds has been recomputed.
        /// </summary>
        internal Action MaximizeChanged;
        /// <summary>
        /// Activated and Deactivated are invoked from WM_ACTIVATEAPP, after the frame has been
        /// redrawn in the active or the grey colour.
        /// </summary>
        internal Action Activated;
        internal Action Deactivated;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal int CaptionHeight { get; set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool IsResizable { get; private set; } = true;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal Color FrameColor { get; set; } = Color.FromArgb(0x33, 0x66, 0x99);
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal Size SysMenuSize { get; set; } = Size.Empty;
        internal ShadowedForm()
        {
            Paint += OnPaint;
            // Each time the form raises MenuStart, the Close item of the system menu is enabled
            // again.
            MenuStart += (_, __) => SetSysMenuCommands();

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A null position makes _SetRegion read the current placement and rectangle, so the
            // first region matches the loaded size.
            _SetRegion(null);
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // The frame is drawn on top after every paint, so painting the client area never
            // covers it.
            DrawThinFrame(FrameColor);
        }

        /// <summary>
        /// Set by WM_SIZE with wParam 0 and consumed by the next WM_PAINT. WM_EXITSIZEMOVE clears
        /// it after drawing the shadow itself, so a single change does not trigger two redraws.
        /// </summary>
        private bool _schedulePostShadow;

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            // The shadow window is created on WM_CREATE. A move before the handle exists has no
            // shadow to move.
            _shadowForm?.FollowMainWindow();
        }

        private void DrawThinFrame(Color color)
        {
            // Draws straight onto the window handle with a 2-pixel pen along the client edges.
            // NCCALCSIZE makes the client area fill the whole window, so this rectangle is the
            // visible border.
            using (var g = Graphics.FromHwnd(Handle))
            using (var pen = new Pen(color, 2))
                g.DrawRectangle(pen, 0, 0, this.ClientRectangle.Width, this.ClientSize.Height);
        }

        private void UpdateMaximizedBounds()
        {
            var screen = Screen.FromControl(this);
            var workingArea = screen.WorkingArea;
            // Example: a screen with bounds at (1920,0) and a working area of (1920,0,1920,1040)
            // gives (0,0,1920,1040).
            var rect = new Rectangle(workingArea.X - screen.Bounds.X, workingArea.Y - screen.Bounds.Y, workingArea.Width, workingArea.Height);
            // The origin is the working area's offset within the monitor. Maximizing then fills
            // the working area of the current screen.
            MaximizedBounds = rect;
        }

        protected void SetSysMenuCommands()
        {
            // GetSystemMenu is called with false, so this works on the menu the window already
            // has. If there is none, nothing is done.
            IntPtr sysMenu = NativeMethods.GetSystemMenu(Handle, false);
            if (sysMenu != IntPtr.Zero)
                NativeMethods.EnableMenuItem(sysMenu, SC_CLOSE, MF_ENABLED);
        }

#region Hacks

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override Size MaximumSize
        {
            get { return base.MaximumSize; }
            set { base.MaximumSize = value; CheckResizable(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; CheckResizable(); }
        }

        /// <summary>
        /// Both limits must equal the current Size when either one is set. For example, with Size
        /// 400x300 and both limits set to 400x300, the second assignment clears IsResizable.
        /// </summary>
        private void CheckResizable()
        {
            if (Size == MaximumSize)
                if (Size == MinimumSize)
                    IsResizable = false;
        }
       
        private static IntPtr CreateRectRgn(Rectangle region)
        {
            return NativeMethods.CreateRectRgn(region.Left, region.Top, region.Right, region.Bottom);
        }

        private void _HandleWindowPosChanged(WindowMessage uMsg, IntPtr wParam, IntPtr lParam)
        {
            // WINDOWPOS arrives through lParam. The region is rebuilt only when the size part of
            // the move is not flagged as unchanged.
            var wp = (NativeMethods.NativeWindowPos)Marshal.PtrToStructure(lParam, typeof(NativeMethods.NativeWindowPos));
            if ((wp.flags & SWP_NOSIZE) == 0)
                _SetRegion(wp);
        }

        /// <summary>
        /// WindowState as of the last non-maximized region update. It lets a size-less position
        /// change skip work when the state has not changed.
        /// </summary>
        private FormWindowState _lastState;
        /// <summary>
        /// Gives the window a region. When maximized, the region is the monitor's work area in
        /// window coordinates, so any part hanging past the work area is clipped. Otherwise it is
        /// the full window rectangle. A WINDOWPOS uses its own position and size, and a null one
        /// reads them from the live window.
        /// </summary>
        private void _SetRegion(NativeMethods.NativeWindowPos? wp)
        {
            var wpl = NativeMethods.GetWindowPlacement(Handle);
            if (wpl.showCmd == NativeMethods.ShowWindowCommand.SHOWMAXIMIZED)
            {
                int x, y;
                if (wp != null)
                {
                    x = wp.Value.x;
                    y = wp.Value.y;
                }
                else
                {
                    var r = WindowHelper.GetWindowRectangle(Handle);
                    x = r.Left;
                    y = r.Top;
                }
                var mi = NativeMethods.GetMonitorInfo(NativeMethods.MonitorFromWindow(Handle, 2));
                var rc = mi.rcWork;
                // Converts the work area from screen to window coordinates. A window at (-8,-8)
                // with work area (0,0)-(1920,1040) gets a region of (8,8)-(1928,1048).
                rc.Offset(-x, -y);
                IntPtr hrgn = IntPtr.Zero;
                try
                {
                    hrgn = NativeMethods.CreateRectRgnIndirect(rc);
                    NativeMethods.SetWindowRgn(Handle, hrgn, NativeMethods.IsWindowVisible(Handle));
                    // After SetWindowRgn the system owns the region, so the handle is zeroed.
                    // SafeDeleteObject then frees it only if the call threw before this line.
                    hrgn = IntPtr.Zero;
                }
                finally
                {
                    NativeMethods.SafeDeleteObject(ref hrgn);
                }
            }
            else
            {
                Size windowSize;
                if (wp != null && (wp.Value.flags & SWP_NOSIZE) == 0)
                    windowSize = new Size(wp.Value.cx, wp.Value.cy);
                else
                {
                    // With a WINDOWPOS whose size is flagged unchanged and no state change since
                    // the last update, the existing region still fits.
                    if (wp != null && _lastState == WindowState)
                        return;
                    windowSize = WindowHelper.GetWindowRectangle(Handle).Size;
                }
                _lastState = WindowState;
                IntPtr hrgn = IntPtr.Zero;
                try
                {
                    // Region from (0,0) to the window's width and height, in window coordinates.
                    hrgn = CreateRectRgn(new Rectangle(0, 0, windowSize.Width, windowSize.Height));
                    NativeMethods.SetWindowRgn(Handle, hrgn, NativeMethods.IsWindowVisible(Handle));
                    hrgn = IntPtr.Zero;
                }
                finally
                {
                    NativeMethods.SafeDeleteObject(ref hrgn);
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            var uMsg = (WindowMessage)m.Msg;
            var mWParam = m.WParam.ToInt64();
            switch (uMsg)
            {
                case WindowMessage.ACTIVATEAPP:
                    // A visible form that cannot take focus leaves this message to the default
                    // processing of the message loop.
                    if (this.Visible && !this.CanFocus)
                    {
                        return;
                    }
                    // Active and inactive states differ in frame colour and callback. The shadow
                    // is shown only on activation, and only when the form is visible.
                    if (mWParam == 1)
                    {
                        DrawThinFrame(FrameColor);
                        Activated?.Invoke();
                        if (Visible)
                        {
                            _shadowForm.ShowShadowWindow();
                        }
                    }
                    else
                    {
                        DrawThinFrame(Color.FromArgb(131, 131, 131));
                        Deactivated?.Invoke();
                        _shadowForm.HideShadowWindow();
                    }
                    // Handled messages return here without calling base.WndProc.
                    return;
                case (WindowMessage)WM_SETFOCUS:
                    Focus();
                    break;
			    case WindowMessage.CREATE:
                    // The shadow window is created hidden and owned by this form as soon as the
                    // native window exists, before any other handler here uses it.
                    _shadowForm = new ShadowWindowForm()
                    {
                        Owner = this,
                        Visible = false
                    };
                    break;
                case WindowMessage.PAINT:
                    // A shadow redraw scheduled by WM_SIZE runs once the window repaints after the
                    // change.
                    if (_schedulePostShadow)
                    {
                        _shadowForm.PostDrawShadow();
                        _schedulePostShadow = false;
                    }
                    break;
                case WindowMessage.SIZE:
                    // Both wParam 0 and wParam 2 recompute MaximizedBounds and raise
                    // MaximizeChanged. Only 0 also schedules a shadow redraw and invalidates the
                    // form and its children. Every WM_SIZE returns before base.WndProc.
                    if (m.WParam == new IntPtr(0))
                    {
                        UpdateMaximizedBounds();
                        MaximizeChanged?.Invoke();
                        _schedulePostShadow = true;
                        Invalidate(true);
                    }
                    if (m.WParam == new IntPtr(2))
                    {
                        UpdateMaximizedBounds();
                        MaximizeChanged?.Invoke();
                    }
                    return;
                // Entering the size/move loop is swallowed and never reaches the base handler.
                case WindowMessage.ENTERSIZEMOVE:
                    return;
                case WindowMessage.EXITSIZEMOVE:
                    // When the user finishes a drag, the shadow is told to follow and redraw, and
                    // any pending paint-time redraw is dropped.
                    _shadowForm.PostDrawShadow();
                    _schedulePostShadow = false;
                    return;
                case WindowMessage.SIZING:
                    // While the user drags an edge, the shadow bitmap is cleared and its window
                    // hidden; the message then goes on to the base handler.
                    _shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
                    _shadowForm.HideShadowWindow();
                    break;
                case WindowMessage.NCCALCSIZE:
                    // Returning zero without base processing leaves no non-client area, so the
                    // client area is the whole window.
                    m.Result = IntPtr.Zero;
                    return;
                case WindowMessage.WINDOWPOSCHANGING:
                    // Acts only when the frame or the show state changes. Both coordinates
                    // negative, or a size close to the screen in both dimensions, is taken as
                    // maximizing, and the shadow is erased and hidden.
                    var wp = (NativeMethods.NativeWindowPos)m.GetLParam(typeof(NativeMethods.NativeWindowPos));
                    if ((wp.flags & SWP_FRAMECHANGED) == SWP_FRAMECHANGED || (wp.flags & SWP_STATECHANGED) == SWP_STATECHANGED)
                    {
                        // when maximizing, Windows doesnt send a WM_SIZING
                        if (wp.x < 0 && wp.y < 0)
                        {
                            _shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
                            _shadowForm.HideShadowWindow();
                        }
                        else
                        {
                            // Example: on a 1920x1080 screen, a proposed 1900x1050 window is
                            // within 50 pixels in both dimensions, so the shadow is hidden.
                            var screen = Screen.FromControl(this);
                            if (Math.Abs(wp.cx - screen.Bounds.Width) < 50)
                            {
                                if (Math.Abs(wp.cy - screen.Bounds.Height) < 50)
                                {
                                    _shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
                                    _shadowForm.HideShadowWindow();
                                }
                            }
                        }
                    }
                    break;
                case WindowMessage.WINDOWPOSCHANGED:
                    // The region is updated first. The base handler then runs with
                    // createParamsHack set, so any CreateParams it reads lacks the caption and
                    // thick frame.
                    _HandleWindowPosChanged(uMsg, m.WParam, m.LParam);
                    createParamsHack = true;
                    base.WndProc(ref m);
                    createParamsHack = false;
                    return;
                case WindowMessage.NCACTIVATE:
                    // Handled directly by DefWindowProc with lParam -1 instead of going through
                    // base.WndProc.
                    m.Result = NativeMethods.DefWindowProc(this.Handle, WindowMessage.NCACTIVATE, m.WParam, new IntPtr(-1));
                    return;
                case WindowMessage.NCHITTEST:
                    // lParam packs the screen point. The unchecked cast keeps the low 32 bits,
                    // which Point(int) splits into X (low word) and Y (high word).
                    var p = new Point(unchecked((int)m.LParam.ToInt64()));
                    var clientP = PointToClient(p);
                    var windowRect = WindowHelper.GetWindowRectangle(Handle);
                    // The rules are tried in order: resize corner, system-menu rectangle, top
                    // edge, caption, client. With ClientSize 800x600, client point (790,590) lies
                    // past (776,576) and gets the corner code.
                    if (IsResizable)
                        if (clientP.X >= this.ClientSize.Width - RESIZE_HANDLE_SIZE)
                            if (clientP.Y >= this.ClientSize.Height - RESIZE_HANDLE_SIZE)
                            {
                                m.Result = new IntPtr(17);
                                return;
                            }
                    // Uses screen coordinates relative to the window rectangle, so the area stays
                    // at the top-left corner wherever the window is.
                    if (!SysMenuSize.IsEmpty)
                        if (p.X >= windowRect.Left)
                            if (p.X < windowRect.Left + SysMenuSize.Width)
                                if (p.Y >= windowRect.Top)
                                    if (p.Y < windowRect.Top + SysMenuSize.Height)
                                    {
                                        m.Result = new IntPtr(3);
                                        return;
                                    }
                    // Only the single pixel row at Bounds.Top gets this code, and only for a
                    // resizable form.
                    if (IsResizable)
                        if (p.Y == Bounds.Top)
                        {
                            m.Result = new IntPtr(12);
                            return;
                        }
                    // HTCAPTION (2) lets the area be dragged. Points that match no rule report
                    // HTCLIENT (1) and skip the base handler.
                    if (CaptionHeight > 0 && p.Y >= windowRect.Top && p.Y < windowRect.Top + CaptionHeight)
                        m.Result = new IntPtr(2);
                    else
                        m.Result = new IntPtr(1);
                    return;
            }
            base.WndProc(ref m);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // While maximized, a requested size larger than the working area is clamped. For
            // example, 1936x1056 on a 1920x1040 working area becomes 1920x1040. Position and the
            // specified flags pass through unchanged.
            if (width > Screen.FromControl(this).WorkingArea.Width && WindowState == FormWindowState.Maximized)
                width = Screen.FromControl(this).WorkingArea.Width;
            if (height > Screen.FromControl(this).WorkingArea.Height && WindowState == FormWindowState.Maximized)
                height = Screen.FromControl(this).WorkingArea.Height;
               
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// True only around base.WndProc for WM_WINDOWPOSCHANGED and around base.SetClientSizeCore,
        /// and reset right after each call.
        /// </summary>
        private bool createParamsHack;
        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                if (createParamsHack)
                {
                    // Drops the caption and thick-frame bits only while the flag is set, so base
                    // calculations see a borderless style.
                    cp.Style &= ~(WS_CAPTION | WS_THICKFRAME);
                } 
                // Every read adds the system-menu style. A non-resizable form also loses its
                // maximize and minimize boxes.
                cp.Style |= WS_SYSMENU;
                if(!IsResizable)
                {
                    cp.Style &= ~WS_MAXIMIZEBOX;
                    cp.Style &= ~WS_MINIMIZEBOX;
                }
                return cp;
            }
        }

        protected override void SetClientSizeCore(int x, int y)
        {
            // base.SetClientSizeCore runs with the flag set, so CreateParams reports no caption or
            // thick frame while the client size is applied.
            createParamsHack = true;
            base.SetClientSizeCore(x, y);
            createParamsHack = false;
        }
    }

    #endregion

}
