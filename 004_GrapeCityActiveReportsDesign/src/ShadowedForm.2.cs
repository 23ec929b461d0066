/*
 * Form that draws its own non-client area: it reports a zero non-client size so the client fills
 * the window, hit-tests the caption, system menu, top edge and a bottom-right grip itself, and
 * paints a thin frame that turns gray when the application deactivates. A companion ShadowWindow,
 * created on CREATE, follows moves and is erased and hidden while sizing or near full screen, then
 * redrawn after sizing or on the next paint after a restore. The window region is rebuilt from
 * position changes, and createParamsHack is raised around selected base calls so CreateParams
 * drops caption and thick-frame styles.
 */
namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Form that can draw shadow effect.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public partial class ShadowedForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// SWP_* values are tested against WINDOWPOS flags; WS_CAPTION and WS_THICKFRAME are
		/// cleared from CreateParams styles.
		/// </summary>
		const int SWP_NOSIZE = 0x0001;
		const int SWP_FRAMECHANGED = 0x0020;
		const int SWP_STATECHANGED = 0x8000;
		const int WS_CAPTION = 0x00C00000;
		const int WS_THICKFRAME = 0x00040000;

		internal System.Drawing.Color FrameColor
		{
			get;
			set;
		}

		internal System.Drawing.Size SysMenuSize
		{
			get;
			set;
		}

		/// <summary>
		/// Sets the region once the handle exists; a null argument makes _SetRegion read the
		/// current window rectangle instead of a WINDOWPOS.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			_SetRegion(null);
		}

		void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			DrawThinFrame(FrameColor);
		}

		/// <summary>
		/// The shadow window is realigned after every move of the form.
		/// </summary>
		protected override void OnMove(System.EventArgs e)
		{
			base.OnMove(e);
			_shadowForm.FollowMainWindow();
		}

		void DrawThinFrame(System.Drawing.Color c)
		{
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(this.Handle))
			{
				g.DrawRectangle(new System.Drawing.Pen(c, (float)2.0f), 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
			}
		}

		/// <summary>
		/// Uses origin (0,0) with the working-area size of the form's current screen, e.g. a
		/// 1920x1040 working area gives bounds 0,0,1920,1040.
		/// </summary>
		void UpdateMaximizedBounds()
		{
			System.Drawing.Rectangle monitorRect = System.Windows.Forms.Screen.FromControl(this).WorkingArea;
			System.Drawing.Rectangle maximizedBounds = new System.Drawing.Rectangle(0, 0, monitorRect.Width, monitorRect.Height);
			MaximizedBounds = maximizedBounds;
		}

		public override System.Drawing.Size MaximumSize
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

		public override System.Drawing.Size MinimumSize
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
		/// Resizing is switched off only when the current size equals both MaximumSize and
		/// MinimumSize.
		/// </summary>
		void CheckResizable()
		{
			if (this.Size == MaximumSize)
			{
				if (this.Size == MinimumSize)
				{
					IsResizable = false;
				}
			}
		}

		static System.IntPtr CreateRectRgn(System.Drawing.Rectangle r)
		{
			return GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.CreateRectRgn(r.Left, r.Top, r.Right, r.Bottom);
		}

		/// <summary>
		/// The region is rebuilt only when the WINDOWPOS carries a size change, that is, when
		/// SWP_NOSIZE is clear.
		/// </summary>
		void _HandleWindowPosChanged(WindowMessage wm, System.IntPtr wParam, System.IntPtr lParam)
		{
			var m = (GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.WindowPosition)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.WindowPosition));
			if ((m.flags & SWP_NOSIZE) == 0)
			{
				_SetRegion(m);
			}
		}

		/// <summary>
		/// When maximized, the region is the monitor working area shifted into window coordinates,
		/// clipping whatever lies outside it; otherwise it is a rectangle of the window size at the
		/// origin.
		/// </summary>
		void _SetRegion(GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.WindowPosition? m)
		{
			if (GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.GetWindowPlacement(Handle).showCmd == GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.ShowWindowCommand.SHOWMAXIMIZED)
			{
				int left;
				int top;

				if (m.HasValue)
				{
					left = m.Value.x;
					top = m.Value.y;
				}
				else
				{
					var r = GrapeCity.ActiveReports.Design.Win.Internal.WindowGeometry.GetWindowRectangle(Handle);
					left = r.Left;
					top = r.Top;
				}

				GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.NativeRect workingAreaRect = GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.GetMonitorInfo(GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.MonitorFromWindow(Handle, 2u)).rcWork;
				// Example: work area 0,0,1920,1040 with the window at -8,-8 gives the region
				// 8,8,1928,1048 in window coordinates.
				workingAreaRect.Offset(-left, -top);

				System.IntPtr r2 = System.IntPtr.Zero;
				try
				{
					r2 = GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.CreateRectRgnIndirect(workingAreaRect);
					GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.SetWindowRgn(Handle, r2, GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.IsWindowVisible(Handle));
					// After SetWindowRgn the system owns the region, so the handle is zeroed to
					// keep the finally block from deleting it; if an exception occurs earlier, the
					// finally block deletes it.
					r2 = System.IntPtr.Zero;
				}
				finally
				{
					GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.SafeDeleteObject(ref r2);
				}
				return;
			}

			System.Drawing.Size windowSize;

			if (m.HasValue && (m.Value.flags & SWP_NOSIZE) == 0)
			{
				windowSize = new System.Drawing.Size(m.Value.cx, m.Value.cy);
			}
			else
			{
				// A WINDOWPOS without a size change is ignored unless WindowState differs from the
				// state stored at the last region update; a null argument always rebuilds the
				// region.
				if (m.HasValue && _lastState == WindowState)
				{
					return;
				}

				windowSize = GrapeCity.ActiveReports.Design.Win.Internal.WindowGeometry.GetWindowRectangle(Handle).Size;
			}
			_lastState = WindowState;
			System.IntPtr r = System.IntPtr.Zero;
			try
			{
				r = CreateRectRgn(new System.Drawing.Rectangle(0, 0, windowSize.Width, windowSize.Height));
				GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.SetWindowRgn(Handle, r, GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.IsWindowVisible(Handle));
				r = System.IntPtr.Zero;
			}
			finally
			{
				GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.SafeDeleteObject(ref r);
			}
		}

		/// <summary>
		/// Cases that return skip base.WndProc entirely; cases that break continue to it.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			WindowMessage wm = (WindowMessage)m.Msg;
			var wParamLong = m.WParam.ToInt64();
			switch (wm)
			{
				case WindowMessage.CREATE:
					this._shadowForm = new GrapeCity.ActiveReports.Design.Win.Internal.ShadowWindow { Owner = this, Visible = false };
					break;

				case WindowMessage.PAINT:
					if (_schedulePostShadow)
					{
						_shadowForm.PostDrawShadow();
						_schedulePostShadow = false;
					}
					break;

				// Restore and maximize both update MaximizedBounds and raise MaximizeChanged;
				// restore also schedules a shadow redraw for the next PAINT and invalidates. The
				// return skips default SIZE handling.
				case WindowMessage.SIZE:
					if (m.WParam == System.IntPtr.Zero) // restored
					{
						UpdateMaximizedBounds();
						MaximizeChanged?.Invoke();
						_schedulePostShadow = true;
						this.Invalidate(true);
					}
					if (m.WParam == new System.IntPtr(2)) // maximized
					{
						UpdateMaximizedBounds();
						MaximizeChanged?.Invoke();
					}
					return;

				case WindowMessage.ENTERSIZEMOVE:
					return;

				// The shadow is erased and hidden during an interactive resize and redrawn on
				// EXITSIZEMOVE.
				case WindowMessage.SIZING:
					_shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
					_shadowForm.HideShadowWindow();
					break;

				case WindowMessage.EXITSIZEMOVE:
					_shadowForm.PostDrawShadow();
					_schedulePostShadow = false;
					return;

				// Returning zero makes the client area cover the whole window, so no standard
				// frame or caption is drawn.
				case WindowMessage.NCCALCSIZE:
					m.Result = System.IntPtr.Zero;
					return;

				case WindowMessage.WINDOWPOSCHANGING:
					{
						var r = (GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.WindowPosition)m.GetLParam(typeof(GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.WindowPosition));
						// On a frame or state change, the shadow is hidden when both coordinates
						// are negative, or when both dimensions are within 50 pixels of the screen
						// size, e.g. 1910x1075 on a 1920x1080 screen.
						if ((r.flags & SWP_FRAMECHANGED) == SWP_FRAMECHANGED
							|| (r.flags & SWP_STATECHANGED) == SWP_STATECHANGED)
						{
							if (r.x < 0 && r.y < 0)
							{
								_shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
								_shadowForm.HideShadowWindow();
							}
							else
							{
								var s = System.Windows.Forms.Screen.FromControl(this);
								if (System.Math.Abs(r.cx - s.Bounds.Width) < 50 && System.Math.Abs(r.cy - s.Bounds.Height) < 50)
								{
									_shadowForm.DrawBitmap(ShadowBitmapRenderMode.Erase);
									_shadowForm.HideShadowWindow();
								}
							}
						}
					}
					break;

				case WindowMessage.WINDOWPOSCHANGED:
					_HandleWindowPosChanged(wm, m.WParam, m.LParam);
					// Any CreateParams read during base processing therefore drops WS_CAPTION and
					// WS_THICKFRAME.
					createParamsHack = true;       //workaround for CreateParams.WS_CAPTION problem
					base.WndProc(ref m);
					createParamsHack = false;
					return;

				case WindowMessage.NCACTIVATE:
					// An lParam of -1 tells DefWindowProc not to repaint the non-client area while
					// it updates the activation state.
					m.Result = GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.DefWindowProc(Handle, WindowMessage.NCACTIVATE, m.WParam, new System.IntPtr(-1));
					return;

				case WindowMessage.ACTIVATEAPP: //happens when se switch between aplications even if the window is not showing
					// A visible form that cannot take focus ignores the message. wParam 1 draws
					// the frame in FrameColor, raises Activated and shows the shadow when visible;
					// any other value draws a fixed gray frame, raises Deactivated and hides the
					// shadow.
					if (Visible && !CanFocus)
						return;
					if (wParamLong == 1) //active window
					{
						DrawThinFrame(FrameColor);

						Activated?.Invoke();
						if (Visible) //prevent shodow to be shown if owner window is minimised or closed
							_shadowForm.ShowShadowWindow();
					}
					else //inactive window
					{
						DrawThinFrame(System.Drawing.Color.FromArgb(131, 131, 131));
						Deactivated?.Invoke();
						_shadowForm.HideShadowWindow();
					}
					return;

				case WindowMessage.NCACTIVATERECVD:
					base.Focus();
					break;

				case WindowMessage.NCHITTEST:
					// LParam packs screen x in its low and y in its high 16 bits, which Point(int)
					// splits back, e.g. 0x00C80064 gives (100,200).
					var pointVal = unchecked((int)m.LParam.ToInt64());
					var p = new System.Drawing.Point(pointVal);
					var cp = this.PointToClient(p);

					var winRect = GrapeCity.ActiveReports.Design.Win.Internal.WindowGeometry.GetWindowRectangle(Handle);

					// Checked in order: a bottom-right grip of RESIZE_HANDLE_SIZE pixels in client
					// coordinates, a SysMenuSize box at the window's top-left, the top edge row,
					// then a band of CaptionHeight pixels; if none matches, Result is left as it
					// was and base processing is still skipped.
					if (IsResizable && cp.X >= ClientSize.Width - RESIZE_HANDLE_SIZE && cp.Y >= ClientSize.Height - RESIZE_HANDLE_SIZE)
					{
						m.Result = new System.IntPtr((int)GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.HT.BOTTOMRIGHT);
					}
					else if (!SysMenuSize.IsEmpty && p.X >= winRect.Left && p.X < winRect.Left + SysMenuSize.Width && p.Y >= winRect.Top && p.Y < winRect.Top + SysMenuSize.Height)
					{
						m.Result = new System.IntPtr((int)GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.HT.SYSMENU);
					}
					else if (IsResizable && p.Y == Bounds.Top)
					{
						m.Result = new System.IntPtr((int)GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.HT.TOP);
					}
					else if (CaptionHeight > 0 && p.Y >= winRect.Top && p.Y < winRect.Top + CaptionHeight)
					{
						m.Result = new System.IntPtr((int)GrapeCity.ActiveReports.Design.Win.Internal.NativeMethods2.HT.CAPTION);
					}
					return;
			}

			base.WndProc(ref m);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
		{
			// While maximized, width and height are clamped to the working area of the form's
			// screen.
			if (width > System.Windows.Forms.Screen.FromControl(this).WorkingArea.Width && WindowState == System.Windows.Forms.FormWindowState.Maximized)
			{
				width = System.Windows.Forms.Screen.FromControl(this).WorkingArea.Width;
			}
			if (height > System.Windows.Forms.Screen.FromControl(this).WorkingArea.Height && WindowState == System.Windows.Forms.FormWindowState.Maximized)
			{
				height = System.Windows.Forms.Screen.FromControl(this).WorkingArea.Height;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				var cp = base.CreateParams;

				// createParamsHack is true only during base WINDOWPOSCHANGED handling and
				// SetClientSizeCore, so only styles computed then lose the caption and thick
				// frame.
				if (createParamsHack)
				{
					cp.Style &= ~(WS_CAPTION | WS_THICKFRAME);
				}
				cp.Style |= 524288;

				if (!IsResizable)
				{ //the only way how to disable resize form, but it still can be resized by code
					cp.Style &= ~0x10000;     // WS_MAXIMIZEBOX = 0x10000;
					cp.Style &= ~0x20000;     // WS_MINIMIZEBOX = 0x20000;
				}

				return cp;
			}
		}

		/// <summary>
		/// Any style read while converting the client size to a window size excludes the caption
		/// and thick frame.
		/// </summary>
		protected override void SetClientSizeCore(int x, int y)
		{
			createParamsHack = true;
			base.SetClientSizeCore(x, y);
			createParamsHack = false;
		}

		void UpdateSysMenuCommands(object sender, System.EventArgs e)
		{
			SetSysMenuCommands();
		}
	}
}
