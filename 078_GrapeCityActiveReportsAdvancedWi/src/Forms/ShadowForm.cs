/*
 * A layered, resizable window that sits 8 pixels outside its owner form on every side and paints a
 * shadow bitmap through UpdateLayeredWindow. Callers show it and draw it through PostDrawShadow,
 * which either draws at once or arms a 100 ms one-shot timer whose tick shows, repositions and
 * redraws. Dragging its border resizes the owner: WM_NCHITTEST maps a 30 pixel band to sizing hit
 * codes, WM_SIZING trims the proposed rectangle, and OnSizeChanged and OnResizeEnd copy the bounds
 * to the owner. The _isResizing and _suppressMainWindowResize flags keep owner-following and
 * owner-resizing from feeding back into each other.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Advanced.Win.Forms
{
    using ShadowBitmapRenderMode = GrapeCity.ActiveReports.Design.ShadowBitmapRenderMode;
	internal class ShadowForm : Form
	{
		readonly ShadowBitmapBuilder _bitmapBuilder = new ShadowBitmapBuilder();
		private readonly Timer _timer;
		/// <summary>
		/// Width in pixels of the border band, measured inward from each edge, that WndProc reports
		/// as a sizing edge or corner.
		/// </summary>
		private const int sizing_area = 30;
		/// <summary>
		/// Set when a resize starts so the first WM_SIZING shrinks the rectangle by 8 on each side,
		/// removing the shadow margin.
		/// </summary>
		private bool _initialCorrection;
		private bool _isResizing;
		/// <summary>
		/// True only while FollowMainWindow assigns Bounds, so OnSizeChanged does not push that
		/// change back onto the owner.
		/// </summary>
		private bool _suppressMainWindowResize;
		const int WM_SETFOCUS = 0x0402;
		const int WS_THICKFRAME = 0x40000;
		const int WS_EX_LAYERED = 0x80000;
		const int MinDefaultWindowSize = 26;

		public ShadowForm()
		{
			// Used as a one-shot timer: OnTimer disables it before doing any work.
			_timer = new Timer { Interval = 100 };
			_timer.Tick += OnTimer;
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Assigning rather than OR-ing replaces the base style bits entirely; the layered
				// extended style is what UpdateLayeredWindow in SelectBitmap needs.
				cp.Style = WS_THICKFRAME;
				cp.ExStyle = WS_EX_LAYERED;
				return cp;
			}
		}



		public void PostDrawShadow()
		{
			// Does nothing before the handle exists or during a drag, since the drag path redraws
			// in OnResizeEnd.
			if (!IsHandleCreated || _isResizing)
				return;
			// Invoke runs the lambda on the UI thread and blocks the caller until it finishes.
			Invoke((MethodInvoker)(() =>
				{
					// When the owner has an owner of its own the shadow is drawn immediately;
					// otherwise the timer delays drawing by 100 ms.
					if (Owner?.Owner != null)
						OnTimer(this, EventArgs.Empty);
					else
					{
						_timer.Enabled = true;
					}
				}));
		}

		private void MoveFocusToMainWindow()
		{
			// Posted, not sent, so the focus change is handled after the current message returns.
			NativeMethods.PostMessage(Owner.Handle, WM_SETFOCUS, 0, IntPtr.Zero);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Focus stays on the shadow while a drag is in progress and is returned to the owner
			// afterwards.
			if (!_isResizing) MoveFocusToMainWindow();

		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
		}
		protected override void OnResizeBegin(EventArgs e)
		{
			base.OnResizeBegin(e);
			// The bitmap is erased before the drag so the old shadow does not show at the wrong
			// size.
			DrawBitmap(ShadowBitmapRenderMode.Erase);
			_isResizing = true;
			_initialCorrection = true;
		}

		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			var newBounds = Bounds;
			// The final shadow bounds are copied to the owner; FollowMainWindow then re-derives
			// the shadow from the owner's new bounds.
			Owner.Bounds = newBounds;
			_isResizing = false;
			FollowMainWindow();
			MoveFocusToMainWindow();
			DrawBitmap(ShadowBitmapRenderMode.Shadow);
		}



		#region methods
		public void FollowMainWindow()
		{
			// Skipped while dragging, because during a drag the shadow drives the owner, not the
			// other way round.
			if (_isResizing)
				return;
			Rectangle r = Owner.Bounds;
			// Inflates the owner rectangle by 8 on each side, so an owner at (100,100) sized
			// 400x300 gives a shadow at (92,92) sized 416x316.
			r.X -= 8;
			r.Y -= 8;
			r.Width += 16;
			r.Height += 16;
			if (Bounds != r)
			{
				_suppressMainWindowResize = true;
				Bounds = r;
				_suppressMainWindowResize = false;
			}
		}

		public void ShowShadowWindow()
		{
			// The shadow is only shown for a normal-state owner, and Show(Owner) keeps it owned by
			// that form.
			if (Owner != null && Owner.WindowState != FormWindowState.Maximized && Owner.WindowState != FormWindowState.Minimized && !Visible)
				Show(Owner);
		}

		public void HideShadowWindow()
		{
			this.Hide();
		}


		public void UpdateBitmap()
		{
			if (IsDisposed)
				return;
			// Resizing the builder before reading Bitmap keeps the layered image the same size as
			// the window.
			_bitmapBuilder.Size = Bounds.Size;
			SelectBitmap(_bitmapBuilder.Bitmap);
		}

		public void DrawBitmap(ShadowBitmapRenderMode mode)
		{
			_bitmapBuilder.Mode = mode;
			UpdateBitmap();
		}

		void OnTimer(Object sender, EventArgs e)
		{
			_timer.Enabled = false;
			ShowShadowWindow();
			FollowMainWindow();
			DrawBitmap(ShadowBitmapRenderMode.Shadow);
		}
		#endregion methods

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
		}


		/// <summary>
		/// Both dimensions come from MinDefaultWindowSize, giving a 26x26 minimum track size.
		/// </summary>
		private NativeMethods.SIZE GetMinMaxInfo()
		{
			return new NativeMethods.SIZE(MinDefaultWindowSize, MinDefaultWindowSize);
		}


		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			UpdateBitmap();
			// During a drag every size change is mirrored to the owner, except changes made by
			// FollowMainWindow itself.
			if (!_suppressMainWindowResize && _isResizing)
				Owner.Bounds = Bounds;
		}

		protected override void WndProc(ref Message message)
		{
			WM messageType = (WM)message.Msg;
			switch (messageType)
			{
				case WM.NCLBUTTONDBLCLK:
					{
						// The double click on the non-client area is posted to the owner, with the
						// WParam value passed in both parameter slots.
						NativeMethods.PostMessage(Owner.Handle, message.Msg, (int)message.WParam, message.WParam);
					}
					break;
				case WM.GETMINMAXINFO:
					NativeMethods.MINMAXINFO minmax = (NativeMethods.MINMAXINFO)message.GetLParam(typeof(NativeMethods.MINMAXINFO));
					var minMaxInfo = GetMinMaxInfo();
					minmax.ptMinTrackSize.x = minMaxInfo.cx;
					minmax.ptMinTrackSize.y = minMaxInfo.cy;
					// The edited structure is written back into the memory the LParam points to,
					// which is how the new minimum size is returned.
					Marshal.StructureToPtr(minmax, message.LParam, true);
					break;
				case WM.NCHITTEST:
					// For an owner whose minimum and maximum size are equal the message returns
					// without calling the base, so no sizing hit codes are set.
					if (Owner.MinimumSize == Owner.MaximumSize)
						return;
					Point position = MousePosition;
					Rectangle r = Bounds;
					int y = 1, x = 1;
					// Rows and columns pick from hits: a cursor 10 px below the top and 5 px right
					// of the left edge gives y=0, x=0, which is HTTOPLEFT; anything away from the
					// bands stays 1, which is HTCLIENT.
					if (position.Y >= r.Top && position.Y < r.Top + sizing_area) y = 0;
					else if (position.Y < r.Bottom && position.Y >= r.Bottom - sizing_area) y = 2;
					if (position.X >= r.Left && position.X < r.Left + sizing_area) x = 0;
					else if (position.X < r.Right && position.X >= r.Right - sizing_area) x = 2;
					message.Result = (IntPtr)(int)hits[y, x];
					break;
				case WM.SIZING:
					NativeMethods.RECT rc = (NativeMethods.RECT)message.GetLParam(typeof(NativeMethods.RECT));
					if (_initialCorrection)
					{
						_initialCorrection = false;
						// The first WM_SIZING of a drag pulls each edge in by 8, matching the
						// margin FollowMainWindow added.
						rc.Left += 8;
						rc.Top += 8;
						rc.Right -= 8;
						rc.Bottom -= 8;
					}
					else
					{
						var minMaxSize = GetMinMaxInfo();
						var minWidth = minMaxSize.cx;
						var minHeight = minMaxSize.cy;
						int w = rc.Right - rc.Left;
						int h = rc.Bottom - rc.Top;
						// The trim is at most 8 and shrinks as the rectangle nears the minimum:
						// with a width of 30 and a minimum of 26, dw is 4.
						int dw = Math.Min(8, w - minWidth);
						int dh = Math.Min(8, h - minHeight);
						// Only the edge or edges being dragged, given by WParam, are moved, so the
						// opposite edges stay where they are.
						switch ((NativeMethods.SizingWindowSide)(int)message.WParam)
						{
							case NativeMethods.SizingWindowSide.Left:
								rc.Left += dw;
								break;
							case NativeMethods.SizingWindowSide.Right:
								rc.Right -= dw;
								break;
							case NativeMethods.SizingWindowSide.Top:
								rc.Top += dh;
								break;
							case NativeMethods.SizingWindowSide.Bottom:
								rc.Bottom -= dh;
								break;
							case NativeMethods.SizingWindowSide.TopLeft:
								rc.Top += dh;
								rc.Left += dw;
								break;
							case NativeMethods.SizingWindowSide.TopRight:
								rc.Top += dh;
								rc.Right -= dw;
								break;
							case NativeMethods.SizingWindowSide.BottomLeft:
								rc.Bottom -= dh;
								rc.Left += dw;
								break;
							case NativeMethods.SizingWindowSide.BottomRight:
								rc.Bottom -= dh;
								rc.Right -= dw;
								break;
						}
					}
					Marshal.StructureToPtr(rc, message.LParam, true);
					// Returning 1 tells Windows the rectangle was changed.
					message.Result = (IntPtr)1;
					break;
				case WM.NCCALCSIZE:
					// Handled without calling the base, so default non-client size calculation is
					// skipped.
					break;
				default:
					base.WndProc(ref message);
					break;
			}
		}

		/// <summary>
		/// Indexed [y, x] with 0 for the top or left band, 1 for the middle and 2 for the bottom or
		/// right band.
		/// </summary>
		static readonly NativeMethods.HitTestValues[,] hits = new[,]
			{
				{
					NativeMethods.HitTestValues.HTTOPLEFT,
					NativeMethods.HitTestValues.HTTOP,
					NativeMethods.HitTestValues.HTTOPRIGHT
				},
				{
					NativeMethods.HitTestValues.HTLEFT,
					NativeMethods.HitTestValues.HTCLIENT,
					NativeMethods.HitTestValues.HTRIGHT
				},
				{
					NativeMethods.HitTestValues.HTBOTTOMLEFT,
					NativeMethods.HitTestValues.HTBOTTOM,
					NativeMethods.HitTestValues.HTBOTTOMRIGHT
				}
			};

		public void SelectBitmap(Bitmap bitmap, int opacity = 255)
		{
			// UpdateLayeredWindow with per-pixel alpha needs premultiplied ARGB data, so any other
			// pixel format is refused.
			if (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb)
				throw new ApplicationException("The bitmap must be 32bpp with alpha-channel.");

			// Get device contexts
			IntPtr screenDc = NativeMethods.GetDC(IntPtr.Zero);
			IntPtr memDc = NativeMethods.CreateCompatibleDC(screenDc);
			IntPtr hBitmap = IntPtr.Zero;
			IntPtr hOldBitmap = IntPtr.Zero;

			try
			{
				// Create a GDI bitmap with our alpha channel values
				hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
				// The previous bitmap is kept so it can be selected back before the GDI bitmap is
				// deleted.
				hOldBitmap = NativeMethods.SelectObject(memDc, hBitmap);

				// Update the window
				NativeMethods.SIZE size = new NativeMethods.SIZE(bitmap.Width, bitmap.Height);
				NativeMethods.POINT pointSource = new NativeMethods.POINT(0, 0);
				NativeMethods.POINT topPos = new NativeMethods.POINT(Left, Top);
				NativeMethods.BLENDFUNCTION blend = new NativeMethods.BLENDFUNCTION { BlendOp = NativeMethods.AC.SRC_OVER, BlendFlags = 0, SourceConstantAlpha = (byte)opacity, AlphaFormat = NativeMethods.AC.SRC_ALPHA };
				// Position, size and image are updated in one call; opacity scales the whole image
				// on top of per-pixel alpha.
				NativeMethods.UpdateLayeredWindow(Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, NativeMethods.ULW.ALPHA);
			}
			finally
			{
				// Release device context
				NativeMethods.ReleaseDC(IntPtr.Zero, screenDc);
				if (hBitmap != IntPtr.Zero)
				{
					// Restoring the old object first means the bitmap is no longer selected into a
					// DC when it is deleted.
					NativeMethods.SelectObject(memDc, hOldBitmap);
					NativeMethods.DeleteObject(hBitmap);
				}
				NativeMethods.DeleteDC(memDc);
			}
		}
	}
}
