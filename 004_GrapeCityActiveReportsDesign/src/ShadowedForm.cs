/*
 * Draws a window with no standard frame, a thin painted border and a separate shadow window that
 * follows it. WndProc drives everything: it creates the shadow on CREATE, hides it while sizing or
 * near-fullscreen moves, and redraws it after PAINT or EXITSIZEMOVE. It answers non-client hit
 * tests for the resize grip, system menu box, top edge and caption band. The window region is
 * reset on each position change, clipped to the monitor work area when maximized. createParamsHack
 * is set around base calls so CreateParams drops the caption and thick frame styles.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class ShadowedForm : Form
	{
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Color FrameColor { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Size SysMenuSize { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// A null position makes _SetRegion read the size from the current window rectangle.
			_SetRegion(null);
		}

		private void OnPaint(object sender, PaintEventArgs e)
		{
			DrawThinFrame(FrameColor);
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			// Moving the form also moves the shadow window, so the two stay aligned.
			_shadowForm.FollowMainWindow();
		}

		private void DrawThinFrame(Color color)
		{
			// Drawing goes through a Graphics taken from the handle, so it can be called outside a
			// paint cycle, such as from ACTIVATEAPP.
			using (Graphics graphics = Graphics.FromHwnd(Handle))
			using (Pen pen = new Pen(color, 2f))
			{
				graphics.DrawRectangle(pen, 0, 0, ClientRectangle.Width, ClientRectangle.Height);
			}
		}

		private void UpdateMaximizedBounds()
		{
			// The maximized rectangle starts at 0,0 with the work-area size, so a 1920x1040 work
			// area gives bounds 0,0,1920,1040.
			Rectangle screenRectangle = Screen.FromControl(this).WorkingArea;
			Rectangle bounds = new Rectangle(0, 0, screenRectangle.Width, screenRectangle.Height);
			MaximizedBounds = bounds;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override Size MaximumSize
		{
			get
			{
				return base.MaximumSize;
			}
			set
			{
				base.MaximumSize = value;
				CheckResizable();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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

		/// <summary>
		/// This can only turn resizing off, never back on. For example, Size, MaximumSize and
		/// MinimumSize all equal to 400x300 sets IsResizable to false.
		/// </summary>
		private void CheckResizable()
		{
			if (Size == MaximumSize)
			{
				if (Size == MinimumSize)
				{
					IsResizable = false;
				}
			}
		}

		private static IntPtr CreateRectRgn(Rectangle rectangle)
		{
			return WindowNative.CreateRectRgn(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom);
		}

		private void _HandleWindowPosChanged(WindowMessage message, IntPtr wParam, IntPtr lParam)
		{
			WindowNative.WindowPosition position = (WindowNative.WindowPosition)Marshal.PtrToStructure(lParam, typeof(WindowNative.WindowPosition));
			// The region is recomputed only when this flag bit is clear in the new position.
			if ((position.flags & 0x0001) == 0)
			{
				_SetRegion(position);
			}
		}

		private void _SetRegion(WindowNative.WindowPosition? position)
		{
			// When maximized, the region is the monitor work area moved into window coordinates.
			// For a window at -8,-8 and a work area of 0,0,1920,1040, the offset gives
			// 8,8,1928,1048, which clips off the part hanging past the screen.
			if (WindowNative.GetWindowPlacement(Handle).showCmd == WindowNative.ShowWindowCommand.SHOWMAXIMIZED)
			{
				int left;
				int top;
				if (position.HasValue)
				{
					left = position.Value.x;
					top = position.Value.y;
				}
				else
				{
					Rectangle windowRect = WindowGeometry.GetWindowRectangle(Handle);
					left = windowRect.Left;
					top = windowRect.Top;
				}

				WindowNative.NativeRectangle workArea = WindowNative.GetMonitorInfo(WindowNative.MonitorFromWindow(Handle, 2)).rcWork;
				workArea.Offset(-left, -top);
				IntPtr region = IntPtr.Zero;

				try
				{
					region = WindowNative.CreateRectRgnIndirect(workArea);
					WindowNative.SetWindowRgn(Handle, region, WindowNative.IsWindowVisible(Handle));
					// After SetWindowRgn the system owns the region, so the handle is cleared and
					// the finally block deletes it only if the call was never reached.
					region = IntPtr.Zero;
				}
				finally
				{
					WindowNative.SafeDeleteObject(ref region);
				}
			}
			else
			{
				Size size;
				if (position.HasValue && (position.Value.flags & 0x0001) == 0)
				{
					size = new Size(position.Value.cx, position.Value.cy);
				}
				else
				{
					// A position that carries no new size leaves the region unchanged unless the
					// window state has changed since the last call.
					if (position.HasValue && _lastState == WindowState)
						return;
					size = WindowGeometry.GetWindowRectangle(Handle).Size;
				}

				_lastState = WindowState;
				IntPtr region = IntPtr.Zero;

				try
				{
					region = CreateRectRgn(new Rectangle(0, 0, size.Width, size.Height));
					WindowNative.SetWindowRgn(Handle, region, WindowNative.IsWindowVisible(Handle));
					region = IntPtr.Zero;
				}
				finally
				{
					WindowNative.SafeDeleteObject(ref region);
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			// Cases that return or break without calling base.WndProc stop the message from
			// reaching default handling.
			WindowMessage message = (WindowMessage)(uint)m.Msg;
			long wParamValue = m.WParam.ToInt64();
			switch (message)
			{
				case WindowMessage.SIZING:
				{
					// The shadow is erased and hidden during an interactive resize. It comes back
					// on EXITSIZEMOVE.
					_shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
					_shadowForm.HideShadowWindow();
					base.WndProc(ref m);
					break;
				}

				case WindowMessage.SIZE:
				{
					if (m.WParam == new IntPtr(0))
					{
						UpdateMaximizedBounds();
						MaximizeChanged?.Invoke();
						// The shadow is not drawn here. The flag defers it to the next PAINT
						// message.
						_schedulePostShadow = true;
						Invalidate(true);
					}

					if (m.WParam == new IntPtr(2))
					{
						UpdateMaximizedBounds();
						MaximizeChanged?.Invoke();
					}

					break;
				}

				case WindowMessage.ACTIVATEAPP:
				{
					// The message is dropped without base handling while the form is visible but
					// cannot take focus.
					if ((Visible) && (!CanFocus))
						return;

					if (wParamValue == 1)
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
						// An inactive window gets a fixed gray frame and loses its shadow.
						DrawThinFrame(Color.FromArgb(131, 131, 131));
						Deactivated?.Invoke();
						_shadowForm.HideShadowWindow();
					}

					break;
				}

				case WindowMessage.CREATE:
				{
					// The shadow window must exist before any later message touches _shadowForm,
					// so it is created before base handling.
					_shadowForm = new ShadowWindow { Owner = this, Visible = false };
					base.WndProc(ref m);
					break;
				}

				case WindowMessage.PAINT:
				{
					if (_schedulePostShadow)
					{
						_shadowForm.PostDrawShadow();
						_schedulePostShadow = false;
					}
					base.WndProc(ref m);
					break;
				}

				case WindowMessage.ENTERSIZEMOVE:
					break;

				case WindowMessage.EXITSIZEMOVE:
					_shadowForm.PostDrawShadow();
					_schedulePostShadow = false;
					break;

				case WindowMessage.NCCALCSIZE:
				{
					// Base handling is skipped, so no standard frame is reserved and the client
					// area covers the whole window.
					m.Result = IntPtr.Zero;
					break;
				}

				case WindowMessage.NCACTIVATE:
				{
					// With an lParam of -1, DefWindowProc does not repaint the non-client area.
					m.Result = WindowNative.DefWindowProc(Handle, WindowMessage.NCACTIVATE, m.WParam, new IntPtr(-1));
					break;
				}

				case WindowMessage.NCHITTEST:
				{
					// Base runs first and its result stands unless a later test matches. The tests
					// run in order: bottom-right grip, system menu box, exact top row, then the
					// caption band. lParam packs the screen x and y into low and high words.
					base.WndProc(ref m);
					IntPtr lParam = m.LParam;
					Point screenPoint = new Point(lParam.ToInt32());
					Point clientPoint = PointToClient(screenPoint);
					Rectangle windowRect = WindowGeometry.GetWindowRectangle(Handle);
					if ((IsResizable) && (clientPoint.X >= ClientSize.Width - RESIZE_HANDLE_SIZE) && (clientPoint.Y >= ClientSize.Height - RESIZE_HANDLE_SIZE))
					{
						m.Result = new IntPtr((int)WindowNative.HT.BOTTOMRIGHT);
					}
					else
					{
						if ((!SysMenuSize.IsEmpty) && (screenPoint.X >= windowRect.Left) && (screenPoint.X < windowRect.Left + SysMenuSize.Width) && (screenPoint.Y >= windowRect.Top) && (screenPoint.Y < windowRect.Top + SysMenuSize.Height))
						{
							m.Result = new IntPtr((int)WindowNative.HT.SYSMENU);
						}
						else
						{
							if ((IsResizable) && (screenPoint.Y == Bounds.Top))
							{
								m.Result = new IntPtr((int)WindowNative.HT.TOP);
							}
							else
							{
								if ((CaptionHeight > 0) && (screenPoint.Y >= windowRect.Top) && (screenPoint.Y < windowRect.Top + CaptionHeight))
								{
									m.Result = new IntPtr((int)WindowNative.HT.CAPTION);
								}
							}
						}
					}

					break;
				}

				case WindowMessage.USER + 2:
				{
					this.Focus();
					base.WndProc(ref m);
					break;
				}

				case WindowMessage.WINDOWPOSCHANGING:
				{
					WindowNative.WindowPosition position = (WindowNative.WindowPosition)m.GetLParam(typeof(WindowNative.WindowPosition));
					// With either flag set, the shadow is hidden when both coordinates are
					// negative or when both dimensions are within 50 px of the screen. On a
					// 1920x1080 screen, a 1936x1096 size gives differences of 16 and hides it.
					if (((position.flags & 0x0020) == 0x0020) || ((position.flags & 0x8000) == 0x8000))
					{
						if ((position.x < 0) && (position.y < 0))
						{
							_shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
							_shadowForm.HideShadowWindow();
						}
						else
						{
							Screen screen = Screen.FromControl(this);
							if ((Math.Abs(position.cx - screen.Bounds.Width) < 50) && (Math.Abs(position.cy - screen.Bounds.Height) < 50))
							{
								_shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
								_shadowForm.HideShadowWindow();
							}
						}
					}

					base.WndProc(ref m);
					break;
				}

				case WindowMessage.WINDOWPOSCHANGED:
				{
					_HandleWindowPosChanged(message, m.WParam, m.LParam);
					// The flag is set only while base handles the message, so CreateParams strips
					// caption and thick frame only during that call.
					createParamsHack = true;
					base.WndProc(ref m);
					createParamsHack = false;
					break;
				}

				default:
				{
					base.WndProc(ref m);
					break;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Only a maximized form is clamped, for example a width of 2000 becomes 1920 on a
			// 1920-wide work area.
			if ((width > Screen.FromControl(this).WorkingArea.Width) && (WindowState == FormWindowState.Maximized))
			{
				width = Screen.FromControl(this).WorkingArea.Width;
			}

			if ((height > Screen.FromControl(this).WorkingArea.Height) && (WindowState == FormWindowState.Maximized))
			{
				height = Screen.FromControl(this).WorkingArea.Height;
			}

			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				if (createParamsHack)
				{
					cp.Style = cp.Style & ~(int)(WindowNative.WindowStyleFlags.WS_CAPTION | WindowNative.WindowStyleFlags.WS_THICKFRAME);
				}

				// WS_SYSMENU is always added. Without it the system menu would be unavailable,
				// even though the caption is painted by hand.
				cp.Style = cp.Style | (int)WindowNative.WindowStyleFlags.WS_SYSMENU;
				if (!IsResizable)
				{
					cp.Style = cp.Style & ~(int)WindowNative.WindowStyleFlags.WS_MINIMIZEBOX;
					cp.Style = cp.Style & ~(int)WindowNative.WindowStyleFlags.WS_MAXIMIZEBOX;
				}

				return cp;
			}
		}

		protected override void SetClientSizeCore(int x, int y)
		{
			// Base turns the client size into a window size using CreateParams, so setting the
			// flag keeps caption and frame from being added.
			createParamsHack = true;
			base.SetClientSizeCore(x, y);
			createParamsHack = false;
		}
		private void OnUpdateSysMenu(object sender, EventArgs e)
		{
			// The system menu items are refreshed from SetSysMenuCommands each time this handler
			// runs.
			this.SetSysMenuCommands();
		}
	}
}
