using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	using WindowPos = GrapeCity.ActiveReports.Advanced.Win.Internal.NativeMethods.NativeWindowPos;

	/// <summary>
	/// Represents a Windows dialog box or an ordinary window with an elegant shadow.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class ShadowedForm : Form
	{
		/// <summary>
		/// System Menu width
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible")]
		protected const int SysMenuWidth = 15;

		#region fSize
		#region fIsResizable
		/// <summary>
		/// Gets a value that specifies whether this form is resizable
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		internal bool IsResizable { get; private set; } = true;
		#endregion
		#region fCaptionHeight
		/// <summary>
		/// Gets or sets the height above which a dragging of the form can occur.
		/// </summary>
		/// <remarks>
		/// If CaptionHeight &lt;= 0, the form cannot be dragged. 
		/// Use this value to specify the topmost region of the form where the form can be dragged.
		/// </remarks>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		internal int CaptionHeight { get; set; }
		#endregion
		#region fFrameColor
		/// <summary>
		/// Gets or sets the color of the form frame.
		/// </summary>
		/// <value><see cref="Color"/> instance</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Color FrameColor { get; set; } = Color.FromArgb( 51, 102, 153 );
		#endregion
		#region fSysMenuSize
		/// <summary>
		/// Gets or sets the borders of the system menu rectangle within the form.
		/// </summary>
		/// <value>The <see cref="System.Drawing.Size"/> object.</value>
		/// <remarks>
		/// When the mouse enters this rectangle, the HTSYSMENU value is generated.
		/// This value is provided to stop redrawing of the control when it is clicked.
		/// </remarks>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		internal Size SysMenuSize { get; set; } = Size.Empty;
		#endregion
		#endregion fSize
		#region fConstructor
		/// <summary>
		/// The form installs its own paint handler and refreshes the system menu each time a menu
		/// loop starts, because the system menu exists only once the window handle has been
		/// created.
		/// </summary>
		internal ShadowedForm()
		{
			Paint += OnPaint;
			MenuStart += (sender, args) =>
			{
				// first time set commands after the window created
				SetSysMenuCommands();
			};
		}
		#endregion fConstructor
		#region fEvents for registration
		internal Action MaximizeChanged;
		internal Action Activated;
		internal Action Deactivated;
		#endregion
		#region fLoad
		/// <inheritdoc />
		/// <summary>
		/// Handles the form being loaded.
		/// </summary>
		/// <param name="e">Event parameters.</param>
		protected override void OnLoad( System.EventArgs e )
		{
			base.OnLoad(e);
			_SetRegion();
		}
		#endregion fLoad
		#region fOnPaint

		private void OnPaint(object sender, PaintEventArgs e)
		{
			DrawThinFrame(FrameColor);
		}
		#endregion fOnPaint
		#region fOnMove
		/// <inheritdoc />
		/// <summary>
		///   Handles the window being moved.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			_shadowForm?.FollowMainWindow();
		}
		#endregion fOnMove

		#region fFrame
		/// <summary>
		/// Draws this Form's thin frame.
		/// </summary>
		private void DrawThinFrame(Color color)
		{
			// Draws straight onto the window handle, outside the paint Graphics, so the frame can
			// be repainted on activation changes without any Paint event.
			using (System.Drawing.Graphics desktop = System.Drawing.Graphics.FromHwnd(Handle))
			using (Pen pen = new Pen( color, 2 ))
				desktop.DrawRectangle( pen, 0, 0, ClientRectangle.Width, ClientRectangle.Height );
		}
		#endregion fFrame
		#region fMaximized bounds related
		private void UpdateMaximizedBounds()
		{
			// Prepare the rectangle defining the form's maximized size and position. 
			// Height and width is determined by the current screen working area,
			// while position is the working area's top left corner relative to the screen.
			Screen screen = Screen.FromControl(this);
			Rectangle screenRect = screen.WorkingArea;
			// The origin follows the work area's offset within the monitor, so a taskbar at the
			// top or left of the screen is not overlapped.
			Rectangle maxRect = new Rectangle(screenRect.X - screen.Bounds.X, screenRect.Y - screen.Bounds.Y, screenRect.Width, screenRect.Height);
			this.MaximizedBounds = maxRect;
		}

		/// <summary>
		/// Sets colors of system commands.
		/// </summary>
		protected void SetSysMenuCommands()
		{
			var systemMenu = NativeMethods2.GetSystemMenu(Handle, false);
			if (systemMenu != IntPtr.Zero)
			{
				NativeMethods2.EnableMenuItem(systemMenu, SC_RESTORE, MF_ENABLED);
			}
		}
		#endregion

		#region fProperties
		/// <summary>
		/// Gets or sets the maximum size of the form.
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public override Size MaximumSize
		{
			get { return base.MaximumSize; }
			set
			{
				base.MaximumSize = value;
				CheckResizable();
			}
		}

		/// <summary>
		/// Gets or sets the minimum size of the form.
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public override Size MinimumSize
		{
			get
			{
				return base.MinimumSize;
			}
			set
			{
				base.MinimumSize = value;
				CheckResizable();
			}
		}

		private void CheckResizable()
		{
			// The form becomes fixed-size only when the minimum, maximum and current sizes are all
			// equal. Nothing sets IsResizable back to true afterwards.
			if( this.Size == this.MaximumSize && this.Size == this.MinimumSize )
				this.IsResizable = false;
		}
		#endregion fProperties

		#region fHelpers
		private static IntPtr CreateRectRgn(Rectangle r)
		{
			return NativeMethods2.CreateRectRgn(r.Left, r.Top, r.Right, r.Bottom);
		}

		private ShadowWindow _shadowForm;
		private const int WM_SETFOCUS = 1026;
		private bool _schedulePostShadow;
		private const int RESIZE_HANDLE_SIZE = 24;

		private const int SC_RESTORE = 0xF120;
		private const int MF_ENABLED = 0;
		private const int SWP_NOSIZE = 0x0001;
		private const int SWP_FRAMECHANGED = 0x0020;
		private const int SWP_STATECHANGED = 0x8000;
		private const int SIZE_RESTORED = 0;
		private const int SIZE_MAXIMIZED = 2;
		private const uint MONITOR_DEFAULTTONEAREST = 2;
		private const int HTCLIENT = 1;
		private const int HTCAPTION = 2;
		private const int HTSYSMENU = 3;
		private const int HTTOP = 12;
		private const int HTBOTTOMRIGHT = 17;
		#endregion fHelpers

		#region fWndProc
		private void _HandleWindowPosChanged(WindowMessage message, IntPtr wParam, IntPtr lParam)
		{
			var d = (WindowPos)Marshal.PtrToStructure(lParam, typeof(WindowPos));
			if ((d.flags & SWP_NOSIZE) == 0)
				_SetRegion(d);
		}

		private FormWindowState _lastState;

		/// <summary>
		/// Clips the window to a region. When maximized, the region is the monitor work area moved
		/// into window coordinates, so any part of the window lying outside the work area is cut
		/// away. Otherwise the region is the whole window rectangle, starting at 0,0.
		/// </summary>
		private void _SetRegion(WindowPos? windowPos = null)
		{
			if (NativeMethods2.GetWindowPlacement(Handle).showCmd == NativeMethods2.ShowWindowCommand.SHOWMAXIMIZED)
			{
				int s, t;
				if (windowPos != null)
				{
					s = windowPos.Value.x;
					t = windowPos.Value.y;
				}
				else
				{
					var rect = WindowGeometry.GetWindowRectangle(Handle);
					s = rect.Left;
					t = rect.Top;
				}

				var monworkrect = NativeMethods2.GetMonitorInfo(NativeMethods2.MonitorFromWindow(Handle, MONITOR_DEFAULTTONEAREST)).rcWork;
				// The work rectangle is in screen coordinates and the region needs window
				// coordinates. For example, with the window at -8,-8 and a work area of
				// 0,0,1920,1040, the region becomes 8,8,1928,1048.
				monworkrect.Offset(-s, -t);

				var hrgn = IntPtr.Zero;
				try
				{
					hrgn = NativeMethods2.CreateRectRgnIndirect(monworkrect);
					NativeMethods2.SetWindowRgn(Handle, hrgn, NativeMethods2.IsWindowVisible(Handle));
					// The handle is cleared so the finally block does not delete a region that
					// SetWindowRgn has already taken over. If SetWindowRgn throws, the handle is
					// still set and the region gets deleted.
					hrgn = IntPtr.Zero; // The system now "owns" the region; see documentation.
				}
				finally
				{
					NativeMethods2.SafeDeleteObject(ref hrgn);
				}
				return;
			}

			Size size;
			if (windowPos != null && (windowPos.Value.flags & SWP_NOSIZE) == 0)
				size = new Size(windowPos.Value.cx, windowPos.Value.cy);
			else
			{
				// A position change without a size change that leaves the window state as it was
				// has nothing to update. Returning here keeps the region from being reapplied.
				if (windowPos != null && _lastState == WindowState) // Already updated, avoid drawing artifacts.
					return;

				size = WindowGeometry.GetWindowRectangle(Handle).Size;
			}
			// The state is recorded only when a region is actually applied, so the check above
			// compares against the last applied state.
			_lastState = WindowState;

			var hrgn2 = IntPtr.Zero;
			try
			{
				hrgn2 = CreateRectRgn(new Rectangle(0, 0, size.Width, size.Height));
				NativeMethods2.SetWindowRgn(Handle, hrgn2, NativeMethods2.IsWindowVisible(Handle));
				hrgn2 = IntPtr.Zero; // The system now "owns" the region; see documentation.
			}
			finally
			{
				NativeMethods2.SafeDeleteObject(ref hrgn2);
			}
		}

		/// <inheritdoc />
		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		/// <param name="m">The Windows <see cref="T:System.Windows.Forms.Message" /> to process. </param>
		protected override void WndProc(ref Message m)
		{
			// Messages that end in return are never passed to the base form procedure. Messages
			// that end in break are passed to it after the custom handling.
			var msg = (WindowMessage)m.Msg;
			switch (msg)
			{
			case WindowMessage.ACTIVATEAPP:
			{
				// A form that is visible but cannot take focus ignores activation changes, so its
				// frame colour and its shadow stay as they are.
				if (this.Visible && !this.CanFocus)
					return;
				// A wParam of 1 means the application is being activated. The active frame uses
				// FrameColor and the inactive frame uses grey.
				if (m.WParam.ToInt64() == 1) // that window became active
				{
					DrawThinFrame(this.FrameColor);
					this.Activated?.Invoke();
					if (this.Visible)
						this._shadowForm.ShowShadowWindow();
				}
				else // form lost the focus
				{
					DrawThinFrame(Color.FromArgb(131, 131, 131));
					this.Deactivated?.Invoke();
					this._shadowForm.HideShadowWindow();
				}
			}
			return;

			case (WindowMessage)WM_SETFOCUS:
				this.Focus();
				break;
			case WindowMessage.CREATE:
				// The shadow window is created together with the handle. Any message that uses
				// _shadowForm before CREATE would hit a null field.
				this._shadowForm = new ShadowWindow { Owner = this, Visible = false };
				break;
			case WindowMessage.PAINT:
				// A restore asks for the shadow to be redrawn on the next paint, after the
				// restored layout has been painted.
				if (this._schedulePostShadow)
				{
					this._shadowForm.PostDrawShadow();
					this._schedulePostShadow = false;
				}
				break;
			case WindowMessage.SIZE:
				if (m.WParam == (IntPtr)SIZE_RESTORED)
				{
					UpdateMaximizedBounds();
					MaximizeChanged?.Invoke();

					this._schedulePostShadow = true;
					Invalidate(true);
				}
				if (m.WParam == (IntPtr)SIZE_MAXIMIZED)
				{
					UpdateMaximizedBounds();
					MaximizeChanged?.Invoke();
				}
				// WM_SIZE never reaches the base form. Minimize and other size types are dropped
				// without any handling.
				return;
			case WindowMessage.ENTERSIZEMOVE:
				return;
			case WindowMessage.EXITSIZEMOVE:
				this._shadowForm.PostDrawShadow();
				this._schedulePostShadow = false;
				return;
			case WindowMessage.SIZING:
				this._shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
				this._shadowForm.HideShadowWindow();
				break;
			case WindowMessage.NCCALCSIZE:
				// Returning zero with no further processing makes the whole window the client
				// area, so no standard non-client frame is drawn.
				m.Result = IntPtr.Zero;
				return;
			case WindowMessage.WINDOWPOSCHANGING:
				var wp = (WindowPos)m.GetLParam(typeof(WindowPos));
				if ((wp.flags & SWP_FRAMECHANGED) == SWP_FRAMECHANGED ||
					(wp.flags & SWP_STATECHANGED) == SWP_STATECHANGED) // check if minimizing or maximizing
				{
					// Both coordinates being negative is taken to mean minimizing, and the shadow
					// is removed.
					if (wp.x < 0 && wp.y < 0)
					{
						this._shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
						this._shadowForm.HideShadowWindow();
					}
					else // maximized
					{
						var s = Screen.FromControl(this);
						// A size within 50 pixels of the full screen bounds in both directions is
						// treated as maximizing, and the shadow is hidden.
						if (Math.Abs(wp.cx - s.Bounds.Width) < 50 &&
							Math.Abs(wp.cy - s.Bounds.Height) < 50)
						{
							this._shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
							this._shadowForm.HideShadowWindow();
						}
					}
				}
				break;
			case WindowMessage.WINDOWPOSCHANGED:
				_HandleWindowPosChanged(msg, m.WParam, m.LParam);

				// While the base form handles the position change, CreateParams leaves out the
				// caption and the sizing frame.
				createParamsHack = true;
				base.WndProc(ref m);
				createParamsHack = false;
				return;
			case WindowMessage.NCACTIVATE:
				// Change default processing. Prevents NC painting in response to
				// WM_NCACTIVATE.
				m.Result = NativeMethods2.DefWindowProc(Handle, WindowMessage.NCACTIVATE, m.WParam, new IntPtr(-1));
				return;
			case WindowMessage.NCHITTEST:
				// lParam holds screen coordinates packed as two 16-bit values. Point(int) unpacks
				// them and keeps the sign, so monitors placed to the left of or above the primary
				// screen still work.
				var mouseOn = new Point(unchecked((int)m.LParam.ToInt64()));
				var cursorPosition = PointToClient(mouseOn);
				var windowRect = WindowGeometry.GetWindowRectangle(Handle);

				// The checks run in priority order: the bottom-right grip first, then the system
				// menu rectangle, then the single top edge row, then the caption band. A point
				// that matches none of them is client area.
				if (IsResizable)
				{
					// The grip is the bottom-right square of the client area, 24 by 24 pixels.
					if (cursorPosition.X >= ClientSize.Width - RESIZE_HANDLE_SIZE &&
						cursorPosition.Y >= ClientSize.Height - RESIZE_HANDLE_SIZE)
					{
						m.Result = (IntPtr)HTBOTTOMRIGHT;
						return;
					}
				}

				if (!this.SysMenuSize.IsEmpty &&
					mouseOn.X >= windowRect.Left &&
					mouseOn.X < windowRect.Left + this.SysMenuSize.Width &&
					mouseOn.Y >= windowRect.Top &&
					mouseOn.Y < windowRect.Top + this.SysMenuSize.Height)
				{
					m.Result = (IntPtr)HTSYSMENU;
					return;
				}

				if (IsResizable && mouseOn.Y == Bounds.Top)
				{
					m.Result = (IntPtr)HTTOP;
					return;
				}

				if( this.CaptionHeight > 0 &&
				    mouseOn.Y >= windowRect.Top &&
				    mouseOn.Y < windowRect.Top + this.CaptionHeight )
				{
					m.Result = (IntPtr)HTCAPTION;
				}
				else
				{
					m.Result = (IntPtr)HTCLIENT;
				}

				return; // do not use base's wndproc for these messages
			}
			base.WndProc(ref m);
		}

		/// <summary>
		///   Performs the work of setting the specified bounds of this window.
		/// </summary>
		/// <param name="x">The new Left property value/new Window size in. pixel.</param>
		/// <param name="y">The new Top property value/new Window size in. pixel.</param>
		/// <param name="width">The new Width property value/new Window size in. pixel.</param>
		/// <param name="height">The new Height property value/new Window size in. pixel.</param>
		/// <param name="specified">The bounds that are being specified.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// While maximized, width and height are capped at the size of the current screen's
			// work area. Position is not changed here.
			if (width > Screen.FromControl(this).WorkingArea.Width && this.WindowState == FormWindowState.Maximized)
			{
				width = Screen.FromControl(this).WorkingArea.Width;
			}

			if (height > Screen.FromControl(this).WorkingArea.Height && this.WindowState == FormWindowState.Maximized)
			{
				height = Screen.FromControl(this).WorkingArea.Height;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}
		#endregion fWndProc

		#region createParamsHack
		private bool createParamsHack;

		/// <inheritdoc />
		/// <summary>
		/// Provides extended initialization parameters used when creating a handle for the control.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				var cp = base.CreateParams;

				// Removes the caption and the sizing frame while the window position or client size is being changed.
				if (createParamsHack)
				{
					// 0xC40000 clears WS_CAPTION and WS_THICKFRAME, so the base sizing code works
					// out the bounds without a frame.
					cp.Style &= ~0xC40000; // Remove WS_CAPTION, WS_THICKFRAME
				}

				cp.Style |= 0x80000; // WS_SYSMENU

				if (!IsResizable)
				{
					cp.Style &= ~0x10000; // Remove WS_MAXIMIZEBOX
					cp.Style &= ~0x20000; // Remove WS_MINIMIZEBOX
				}

				return cp;
			}
		}

		/// <inheritdoc />
		/// <summary>
		/// Changes the size of the drawable area for the control.
		/// </summary>
		/// <param name="x">The new <see cref="P:System.Windows.Forms.Control.ClientSize" /> of the control.</param>
		/// <param name="y">The new <see cref="P:System.Windows.Forms.Control.ClientSize" /> of the control.</param>
		protected override void SetClientSizeCore(int x, int y)
		{
			createParamsHack = true;
			base.SetClientSizeCore(x, y);
			createParamsHack = false;
		}
		#endregion createParamsHack
	}
}
