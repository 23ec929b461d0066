/*
 * Runs a borderless top-level window that handles its own frame, sizing, caption dragging and
 * system menu instead of using the standard non-client area. WndProc is the centre of it: it
 * removes the non-client area and maps mouse positions to hit-test codes. On each size change it
 * resets the window region, clipping it to the window rectangle or, when maximized, to the
 * monitor's work area. A companion shadow window is created on WM_CREATE and shown or hidden as
 * the application gains or loses activation; it is erased while sizing and redrawn when a move or
 * size ends, or on the first paint after a restore. The createParamsHack flag strips the border
 * styles from CreateParams only while base WINDOWPOSCHANGED handling and SetClientSizeCore run.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using WindowHelper2 = GrapeCity.ActiveReports.Viewer.Win.WindowHelper;
using ShadowWindow = GrapeCity.ActiveReports.Advanced.Win.Internal.ShadowWindowForm;

namespace GrapeCity.ActiveReports.Design
{
  /// <summary>Borderless form that draws a thin frame and shows a drop shadow behind it.</summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ShadowedForm : Form
  {
    protected const int SysMenuWidth = 15;

    /// <summary>
    /// This form will show the shadow behind it
    /// </summary>
    private ShadowWindow _shadowForm;
    /// <summary>
    /// Handled in WndProc by calling Focus() before the base processing.
    /// </summary>
    private const int WM_SETFOCUS = 0x0402;
    /// <summary>
    /// Set when the window is restored. The next WM_PAINT redraws the shadow and clears it, and the
    /// end of a move or size clears it as well.
    /// </summary>
    private bool _schedulePostShadow;
    /// <summary>
    /// Window state at the last region update in the non-maximized branch of _SetRegion. While the
    /// state is unchanged, a position without a new size leaves the region alone.
    /// </summary>
    private FormWindowState _lastState;

    /// <summary>
    /// Height in pixels, measured from the window's top edge, that hit-tests as caption so it drags
    /// the window; zero turns the caption area off.
    /// </summary>
    internal int CaptionHeight { get; set; }
    /// <summary>
    /// Starts true and is only ever set false, by CheckResizable. When false, the bottom-right grip
    /// and the top edge stop resizing, and CreateParams drops the minimize and maximize boxes.
    /// </summary>
    internal bool IsResizable { get; private set; } = true;

    /// <summary>
    /// Frame colour while the application is active; on deactivation the frame is redrawn in a
    /// fixed colour instead.
    /// </summary>
    internal Color FrameColor {get; set;} = Color.FromArgb(51, 102, 153);
    
    /// <summary>
    /// Side in pixels of the square at the client area's bottom-right corner that hit-tests as a
    /// bottom-right sizing border.
    /// </summary>
    private const int RESIZE_HANDLE_SIZE = 24;

    /// <summary>
    /// Area at the window's top-left corner, in screen pixels, that hit-tests as the system menu;
    /// while it is empty, no point does.
    /// </summary>
    internal Size SysMenuSize { get; set; } = Size.Empty;

    /// <summary>
    /// Invoked on WM_SIZE when the window is restored or maximized, after MaximizedBounds has been
    /// updated.
    /// </summary>
    internal Action MaximizeChanged;
    internal Action Activated;
    internal Action Deactivated;

    /// <summary>
    /// The frame is redrawn on every Paint, and the Close command is re-enabled each time the menu
    /// loop starts.
    /// </summary>
    internal ShadowedForm()
    {
      Paint += OnPaint;
      MenuStart += delegate { SetSysMenuCommands(); };
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // The first region comes from the current window rectangle, since no WINDOWPOS is at hand
      // here.
      _SetRegion(null);
    }

    private void OnPaint(object sender, PaintEventArgs e)
    {
      DrawThinFrame(FrameColor);
    }

    protected override void OnMove(EventArgs e)
    {
      base.OnMove(e);
      // The shadow window is created on WM_CREATE, so a move before then has no shadow to move.
      _shadowForm?.FollowMainWindow();
    }

    /// <summary>
    /// Draws with a 2-pixel pen around the full client rectangle. With no non-client area, this
    /// traces the window's own edge.
    /// </summary>
    private void DrawThinFrame( Color color )
    {
      // Draws on the window DC outside the paint cycle. The Graphics and the Pen are disposed
      // after drawing.
      using (var g = Graphics.FromHwnd(Handle))
      using (var pen = new Pen(color, 2))
        g.DrawRectangle(pen, 0, 0, ClientRectangle.Width, ClientRectangle.Height);
    }

    private void UpdateMaximizedBounds()
    {
      // Example: a monitor at (1920, 0) with working area (1920, 40, 1920, 1040) yields
      // MaximizedBounds (0, 40, 1920, 1040).
      var screen = Screen.FromControl( this );
      var workingArea = screen.WorkingArea;
      // The origin is the working area's offset within the monitor, so the maximized window fills
      // the working area and leaves a taskbar at the top or left uncovered.
      Rectangle maximized = new Rectangle( workingArea.X - screen.Bounds.X, workingArea.Y - screen.Bounds.Y, workingArea.Width, workingArea.Height );
      this.MaximizedBounds = maximized;
    }

    /// <summary>
    /// Re-enables the Close item of the window's system menu; nothing happens if the menu handle is
    /// zero.
    /// </summary>
    protected void SetSysMenuCommands()
    {
      IntPtr hMenu = NativeMethods3.GetSystemMenu( Handle, false );
      if ( hMenu != IntPtr.Zero )
        NativeMethods3.EnableMenuItem( hMenu, NativeMethods3.SC.CLOSE, ( int )NativeMethods3.MF.ENABLED );
    }

    public override Size MaximumSize
    {
      get { return base.MaximumSize; }
      set
      {
        base.MaximumSize = value;
        CheckResizable();
      }
    }

    public override Size MinimumSize
    {
      get { return base.MinimumSize; }
      set
      {
        base.MinimumSize = value;
        CheckResizable();
      }
    }

    private void CheckResizable()
    {
      // True only when size, minimum and maximum all match, e.g. all 400x300. A later change of
      // the limits does not make the window resizable again.
      if ( Size == MaximumSize && Size == MinimumSize )
      {
        IsResizable = false;
      }
    }

    private static IntPtr CreateRectRgn(Rectangle r)
        => NativeMethods3.CreateRectRgn(r.Left,r.Top, r.Right, r.Bottom);

    private void _HandleWindowPosChanged(WindowMessage msg, IntPtr wParam, IntPtr lParam)
    {
      // lParam points to a WINDOWPOS. The region is rebuilt only when the size may have changed.
      var wp = Marshal.PtrToStructure<NativeMethods3.WindowPosition>(lParam);

      if ((wp.flags & NativeMethods3.SWP.NOSIZE) == 0)
      {
        _SetRegion(wp);
      }
    }

    /// <summary>
    /// Region coordinates are relative to the window's top-left corner. When maximized, the work
    /// area is shifted by the window position, so a window at (-8, -8) on work area (0, 0)-(1920,
    /// 1040) gets the region (8, 8)-(1928, 1048). Otherwise the region is the whole window
    /// rectangle, sized from the WINDOWPOS or from the current window.
    /// </summary>
    private void _SetRegion(NativeMethods3.WindowPosition? wp)
    {
      var wpl = NativeMethods3.GetWindowPlacement(Handle);
      if (wpl.showCmd == NativeMethods3.ShowWindowCommand.SHOWMAXIMIZED)
      {
        int left, top;
        if (wp.HasValue)
        {
          left = wp.Value.x;
          top = wp.Value.y;
        }
        else
        {
          var rc = WindowHelper2.GetWindowRectangle(Handle);
          left = rc.Left;
          top = rc.Top;
        }
        // we maximize the window at the full desktop workarea, but with the
        // default maximized size which extends over the invisible border
        // on Windows 10, we need to clip the extra part
        var monitor = NativeMethods3.MonitorFromWindow(Handle, NativeMethods3.MONITOR_DEFAULTTONEAREST);
        var monInfo = NativeMethods3.GetMonitorInfo(monitor);
        var wa = monInfo.rcWork;
        wa.Offset(-left, -top);
        var hRgn = IntPtr.Zero;
        // If anything throws before SetWindowRgn takes the region, the finally block deletes it.
        // Once the handle is zeroed, the delete does nothing.
        try
        {
          hRgn = NativeMethods3.CreateRectRgnIndirect(wa);
          NativeMethods3.SetWindowRgn(Handle, hRgn, NativeMethods3.IsWindowVisible(Handle));
          hRgn = IntPtr.Zero; // region is now owned by OS
        }
        finally
        {
          NativeMethods3.SafeDeleteObject(ref hRgn);
        }
      }
      else
      {
        Size size;
        if (wp.HasValue && (wp.Value.flags & NativeMethods3.SWP.NOSIZE) == 0)
        {
          size = new Size(wp.Value.cx, wp.Value.cy);
        }
        else
        {
          // A position change with an unchanged state keeps the current region.
          if (wp != null && _lastState == WindowState)
            return;
          size = WindowHelper2.GetWindowRectangle(Handle).Size;
        }
        _lastState = WindowState;

        IntPtr hRgn = IntPtr.Zero;
        try
        {
          hRgn = CreateRectRgn(new Rectangle(0, 0, size.Width, size.Height));
          NativeMethods3.SetWindowRgn(Handle, hRgn, NativeMethods3.IsWindowVisible(Handle));
          hRgn = IntPtr.Zero; // region is now owned by OS
        }
        finally
        {
          NativeMethods3.SafeDeleteObject(ref hRgn);
        }
      }
    }

    protected override void WndProc(ref Message m)
    {
      // Cases that return skip base.WndProc; the others fall through to it at the end.
      WindowMessage msg = ( WindowMessage )m.Msg;
      long wParam = m.WParam.ToInt64();

      switch ( msg )
      {
        case WindowMessage.ACTIVATEAPP:
        {
          // While the window is visible but not focusable, activation changes neither the frame
          // nor the shadow, and the base never sees the message.
          if ( Visible && !CanFocus )
            return;

          // wParam is 1 when the application is activated and 0 when it is deactivated.
          if ( wParam == 1 )
          {
            DrawThinFrame( FrameColor );

            Activated?.Invoke();

            if ( Visible )
              _shadowForm.ShowShadowWindow();
          }
          else
          {
            DrawThinFrame( Color.FromArgb( 131, 131, 131 ) );

            Deactivated?.Invoke();

            _shadowForm.HideShadowWindow();
          }
          return;
        }
        case ( WindowMessage )WM_SETFOCUS:
        {
          Focus();
          break;
        }
        case WindowMessage.CREATE:
        {
          // Created before base processing of WM_CREATE, hidden and owned by this form, so that
          // later handlers can reach it.
          _shadowForm = new ShadowWindow { Owner = this, Visible = false };
          break;
        }
        case WindowMessage.PAINT:
        {
          // Deferred from WM_SIZE so that the shadow is drawn once the restored window repaints.
          if ( _schedulePostShadow )
          {
            _shadowForm.PostDrawShadow();
            _schedulePostShadow = false;
          }
          break;
        }
        case WindowMessage.SIZE:
        {
          // Restoring schedules a shadow redraw and invalidates the form and its children, forcing
          // the WM_PAINT that performs it. Maximizing only updates the bounds and notifies. The
          // base never sees WM_SIZE.
          if ( m.WParam == (IntPtr) NativeMethods3.SIZE_RESTORED )
          {
            UpdateMaximizedBounds();
            MaximizeChanged?.Invoke();

            _schedulePostShadow = true;
            Invalidate( true );
          }
          if ( m.WParam == (IntPtr) NativeMethods3.SIZE_MAXIMIZED )
          {
            UpdateMaximizedBounds();
            MaximizeChanged?.Invoke();
          }

          return;
        }
        case WindowMessage.ENTERSIZEMOVE:
          return;
        case WindowMessage.EXITSIZEMOVE:
        {
          // At the end of an interactive move or size, the shadow is drawn for the final bounds
          // right away, so any pending paint-time redraw is dropped.
          _shadowForm.PostDrawShadow();
          _schedulePostShadow = false;
          return;
        }
        case WindowMessage.SIZING:
        {
          // The shadow is erased and hidden while the user drags a border; base processing still
          // runs.
          _shadowForm.DrawBitmap( ShadowBitmapRenderMode.Erase );
          _shadowForm.HideShadowWindow();
          break;
        }
        case WindowMessage.NCCALCSIZE:
        {
          // Returning zero without calling the base leaves no non-client area, so the client area
          // covers the whole window.
          m.Result = IntPtr.Zero;
          return;
        }
        case WindowMessage.WINDOWPOSCHANGING:
        {
          var wp = (NativeMethods3.WindowPosition)m.GetLParam(typeof(NativeMethods3.WindowPosition));
          // On a frame or state change, the shadow is hidden when the window moves to negative x
          // and y. It is also hidden when the size is within 50 pixels of the monitor in both
          // dimensions, e.g. 1936x1056 on a 1920x1080 monitor.
          if ((wp.flags & NativeMethods3.SWP.FRAMECHANGED) == NativeMethods3.SWP.FRAMECHANGED ||
              (wp.flags & NativeMethods3.SWP.STATECHANGED) == NativeMethods3.SWP.STATECHANGED)
          {
              if (wp.x < 0 && wp.y < 0)
              {
                  _shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
                  _shadowForm.HideShadowWindow();
              }
              else
              {
                  var screen = Screen.FromControl(this);
                    if (Math.Abs(wp.cx - screen.Bounds.Width) < 50 && Math.Abs(wp.cy - screen.Bounds.Height) < 50)
                  {
                      _shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
                      _shadowForm.HideShadowWindow();
                  }
              }
          }
          break;
        }
        case WindowMessage.WINDOWPOSCHANGED:
          // The region is updated before the base runs, and during the base call CreateParams
          // omits the border styles.
          _HandleWindowPosChanged(msg, m.WParam, m.LParam);
          createParamsHack = true;
          base.WndProc(ref m);
          createParamsHack = false;
          return;
        case WindowMessage.NCACTIVATE:
        {
          // An lParam of -1 makes DefWindowProc skip repainting the non-client area.
          m.Result = NativeMethods3.DefWindowProc( Handle, WindowMessage.NCACTIVATE, m.WParam, new IntPtr(-1) );
          return;
        }
        case WindowMessage.NCHITTEST:
        {
          // lParam holds the screen coordinates packed into one 32-bit value, which this Point
          // constructor splits into x and y.
          var pt = new Point( unchecked( ( int )m.LParam.ToInt64() ) );
          var pClient = PointToClient( pt );
          var rcWindow = WindowHelper2.GetWindowRectangle( Handle );

          // Tests run in order: grip, system menu, top edge, caption, client. With the window top
          // at 100 and CaptionHeight 30, y = 100 gives TOP when resizable, 101 to 129 give
          // CAPTION, and 130 gives CLIENT, unless an earlier test matched.
          if ( IsResizable && pClient.X >= ClientSize.Width - RESIZE_HANDLE_SIZE && pClient.Y >= ClientSize.Height - RESIZE_HANDLE_SIZE )
          {
            m.Result = ( IntPtr )NativeMethods3.HT.BOTTOMRIGHT;
            return;
          }
          if ( !SysMenuSize.IsEmpty && pt.X >= rcWindow.Left && pt.X < rcWindow.Left + SysMenuSize.Width && pt.Y >= rcWindow.Top && pt.Y < rcWindow.Top + SysMenuSize.Height )
          {
            m.Result = ( IntPtr )NativeMethods3.HT.SYSMENU;
            return;
          }
          if ( IsResizable && pt.Y == Bounds.Top )
          {
            m.Result = ( IntPtr )NativeMethods3.HT.TOP;
            return;
          }
          if ( CaptionHeight > 0 && pt.Y >= rcWindow.Top && pt.Y < rcWindow.Top + CaptionHeight )
          {
            m.Result = ( IntPtr )NativeMethods3.HT.CAPTION;
            return;
          }
          // All other points are client area; the base is not called for hit testing there.
          m.Result = ( IntPtr )NativeMethods3.HT.CLIENT;
          return;
        }
      }
      base.WndProc( ref m );
    }

    [EditorBrowsable( EditorBrowsableState.Advanced )]
    protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified specified )
    {
      // Only while maximized, width and height are clamped to the working area; the position
      // passes through unchanged. Requesting 1936x1056 on a 1920x1040 working area gives
      // 1920x1040.
      if ( width > Screen.FromControl( this ).WorkingArea.Width && WindowState == FormWindowState.Maximized )
        width = Screen.FromControl( this ).WorkingArea.Width;
      if ( height > Screen.FromControl( this ).WorkingArea.Height && WindowState == FormWindowState.Maximized )
        height = Screen.FromControl( this ).WorkingArea.Height;
      base.SetBoundsCore( x, y, width, height, specified );
    }

    /// <summary>
    /// True only while base WINDOWPOSCHANGED handling or SetClientSizeCore runs.
    /// </summary>
    private bool createParamsHack;
    protected override CreateParams CreateParams
    {
      get
      {
        // SYSMENU is always added. Border styles are removed only while createParamsHack is set,
        // and a fixed-size window loses its minimize and maximize boxes.
        var result = base.CreateParams;
        if ( createParamsHack )
        {
          result.Style &= ~( (int)NativeMethods3.WS.BORDER
                          | (int)NativeMethods3.WS.DLGFRAME
                          | (int)NativeMethods3.WS.THICKFRAME );
        }
        result.Style |= (int)NativeMethods3.WS.SYSMENU;
        if (!IsResizable)
        {
            result.Style &= ~(int)NativeMethods3.WS.MINIMIZEBOX;
            result.Style &= ~(int)NativeMethods3.WS.MAXIMIZEBOX;
        }
        return result;
      }
    }

    protected override void SetClientSizeCore( int x, int y )
    {
      // Any window size derived from the style bits during the base call counts no border.
      createParamsHack = true;
      base.SetClientSizeCore( x, y );
      createParamsHack = false;
    }
  }

}
