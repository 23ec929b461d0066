using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ShadowWindow : Form
	{
		/// <summary>
		/// Hit-test codes in a 3x3 grid indexed [vertical, horizontal]. Index 0 means the top or
		/// left edge band, 2 the bottom or right, and 1 the middle.
		/// </summary>
		static ShadowWindow()
		{
			hits = new WindowNative.HitTestValues[,]
			{
				{ WindowNative.HitTestValues.HTTOPLEFT, WindowNative.HitTestValues.HTTOP, WindowNative.HitTestValues.HTTOPRIGHT },
				{ WindowNative.HitTestValues.HTLEFT, WindowNative.HitTestValues.HTCLIENT, WindowNative.HitTestValues.HTRIGHT },
				{ WindowNative.HitTestValues.HTBOTTOMLEFT, WindowNative.HitTestValues.HTBOTTOM, WindowNative.HitTestValues.HTBOTTOMRIGHT }
			};
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Only these two styles are kept, so the base caption and border styles are
				// dropped. The thick frame lets the shadow be dragged to resize, and the layered
				// style lets it be drawn with per-pixel alpha.
				cp.Style = 0x40000; // WS_THICKFRAME
				cp.ExStyle = 0x80000; // WS_EX_LAYERED
				return cp;
			}
		}

		// called from the main window to indicate when it's parent position changes in a way
		// that affects the shadow window.
		public void PostDrawShadow()
		{
			// do nothing if window don't have a handle or we are resizing
			// (don't want to mess with outline of other sizing window).
			if (!IsHandleCreated || _isResizing)
				return;

			// BeginInvoke can cause this to be called multiple times in a row, so invoke synchronously.
			Invoke( new MethodInvoker( EXECUTE_PostDrawShadow ) );
		}

		private void MoveFocusToMainWindow()
		{
			// Post a message to move focus (after processing any currently pending messages).  This
			// moves focus to the main window when our dumb shadow window programmatically gets focus.
			WindowNative.PostMessage( Owner.Handle, WM_SETFOCUS, 0, IntPtr.Zero );
		}

		// this gets called on first mouse click when the shadow window is top-level, 
		// but not active.
		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus( e );
			if( !_isResizing ) MoveFocusToMainWindow();
		}

		protected override void OnLostFocus( EventArgs e )
		{
			base.OnLostFocus( e );
		}

		// resize alters the outline, so don't allow main window to draw 'live' shadow
		protected override void OnResizeBegin( EventArgs e )
		{
			base.OnResizeBegin( e );
			DrawBitmap( ShadowBitmapRenderMode.Erase );
			// This is set after erasing, and it blocks FollowMainWindow and PostDrawShadow until
			// OnResizeEnd.
			_isResizing = true;
			// to correct naturally occuring error in bounds on the first sizing message
			_initialCorrection = true;
		}

		protected override void OnResizeEnd( EventArgs e )
		{
			base.OnResizeEnd( e );
			Rectangle newBounds = Bounds;
			// make sure the owning window ends up at the same bounds, because it isn't going to 
			// get the message in time
			((Form)Owner).Bounds = newBounds;

			// The flag must be cleared before FollowMainWindow, which returns early while it is
			// set.
			_isResizing = false;
			FollowMainWindow();
			MoveFocusToMainWindow();
			DrawBitmap( ShadowBitmapRenderMode.Shadow );
		}

		public void FollowMainWindow()
		{
			if( _isResizing )
				return;
			Rectangle ownerBounds = Owner.Bounds;
			// The shadow extends 8 pixels past each side of the owner. For example, owner
			// (100,100,400,300) gives shadow (92,92,416,316).
			ownerBounds.X -= 8;
			ownerBounds.Y -= 8;
			ownerBounds.Width += 16;
			ownerBounds.Height += 16;
			if( Bounds != ownerBounds )
			{
				// This flag stops OnSizeChanged from pushing these bounds back onto the owner.
				_suppressMainWindowResize = true;
				Bounds = ownerBounds;
				_suppressMainWindowResize = false;
			}
		}

		public void ShowShadowWindow()
		{
			// No shadow is shown while the owner is maximized or minimized, or when the shadow is
			// already visible.
			if( Owner != null && Owner.WindowState != FormWindowState.Maximized && 
				Owner.WindowState != FormWindowState.Minimized && !Visible )
			{
				Show( Owner );
			}
		}

		public void HideShadowWindow()
		{
			Hide();
		}

		public void UpdateBitmap()
		{
			// we can be called during disposal of our window, which creates a new one...but we don't want one of those
			if( IsDisposed )
				return;

			_bitmapBuilder.Size = Bounds.Size;
			SelectBitmap( _bitmapBuilder.Bitmap, 255 );
		}

		public void DrawBitmap( ShadowBitmapRenderMode mode )
		{
			_bitmapBuilder.Mode = mode;
			UpdateBitmap();
		}

		private void OnTimer( object source, EventArgs e )
		{
			// The timer is used as a one-shot and is disabled before the work runs.
			_timer.Enabled = false;
			ShowShadowWindow();
			FollowMainWindow();
			DrawBitmap( ShadowBitmapRenderMode.Shadow );
		}

		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged( e );
		}

		private WindowNative.NativeSize GetMinMaxInfo()
		{
			// The minimum tracking size is 26x26 pixels, which is the 8-pixel margin on each side
			// plus a little room.
			return new WindowNative.NativeSize( 26, 26 );
		}

		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			UpdateBitmap();

			// don't want to resize main window while it's already resizing us!
			if( !_suppressMainWindowResize )
			{
				// Only a user drag of the shadow resizes the owner; programmatic moves are
				// filtered out above.
				if( _isResizing )
				{
					// set owning window's bounds
					Owner.Bounds = Bounds;
				}
			}
		}

		/* --- Messages & Handlers ---- */

		protected override void WndProc( ref Message m )
		{
			switch( (WindowMessage)m.Msg )
			{
				case WindowMessage.GETMINMAXINFO:
				{
					var data = (WindowNative.MinMaxInfo)m.GetLParam( typeof( WindowNative.MinMaxInfo ) );
					WindowNative.NativeSize size = GetMinMaxInfo();
					data.ptMinTrackSize.x = size.cx;
					data.ptMinTrackSize.y = size.cy;
					// The modified structure is written back into the caller's buffer so the
					// system sees the new minimum.
					Marshal.StructureToPtr( data, m.LParam, true );
				}
					return;
				case WindowMessage.NCCALCSIZE:
					// intentionally do not call base as the base sets the region to the window size, 
					// which can cause weird redraw issues because we want smaller client area
					return;
				case WindowMessage.NCHITTEST:
				{
					// a window of fixed size offers no sizing areas
					if( Owner.MinimumSize == Owner.MaximumSize )
						return;
					Point p = Control.MousePosition;
					Rectangle windowBounds = Bounds;
					int vertHit = 1;
					int horizHit = 1;
					// sizing_area is the width of the edge band that reports a resize hit. Points
					// inside the window but outside all bands map to HTCLIENT.
					if( p.Y >= windowBounds.Top && p.Y < windowBounds.Top + sizing_area )
						vertHit = 0;
					else if( p.Y < windowBounds.Bottom && p.Y >= windowBounds.Bottom - sizing_area )
						vertHit = 2;
					if( p.X >= windowBounds.Left && p.X < windowBounds.Left + sizing_area )
						horizHit = 0;
					else if( p.X < windowBounds.Right && p.X >= windowBounds.Right - sizing_area )
						horizHit = 2;
					m.Result = (IntPtr)((int)hits[vertHit,horizHit]);
				}
					return;
				case WindowMessage.NCLBUTTONDBLCLK:
					// send double-click message to main window for toggling minimize/maximize 
					WindowNative.PostMessage( Owner.Handle, m.Msg, (int)m.WParam, m.WParam );
					return;
				case WindowMessage.SIZING:
				{
					var rect = (WindowNative.NativeRectangle)m.GetLParam( typeof( WindowNative.NativeRectangle ) );
					// The first sizing rectangle is shrunk by the 8-pixel margin on every side,
					// correcting the bounds that come with the first sizing message.
					if( _initialCorrection )
					{
						_initialCorrection = false;
						rect.Left += 8;
						rect.Top += 8;
						rect.Right -= 8;
						rect.Bottom -= 8;
					}
					else
					{
						WindowNative.NativeSize res = GetMinMaxInfo();
						int minWidth = res.cx;
						int minHeight = res.cy;
						int width = rect.Right - rect.Left;
						int height = rect.Bottom - rect.Top;
						// The gap is capped so the window cannot go below the minimum size. For
						// example, width 30 with minimum 26 gives a gap of 4 instead of 8.
						int gapHoriz = Math.Min( 8, width - minWidth );
						int gapVert = Math.Min( 8, height - minHeight );
						var sizingSide = (WindowNative.SizingWindowSide)(int)m.WParam;
						switch( sizingSide )
						{
							case WindowNative.SizingWindowSide.WMSZ_LEFT:
								rect.Left += gapHoriz;
								break;
							case WindowNative.SizingWindowSide.WMSZ_RIGHT:
								rect.Right -= gapHoriz;
								break;
							case WindowNative.SizingWindowSide.WMSZ_TOP:
								rect.Top += gapVert;
								break;
							case WindowNative.SizingWindowSide.WMSZ_TOPLEFT:
								rect.Top += gapVert;
								rect.Left += gapHoriz;
								break;
							case WindowNative.SizingWindowSide.WMSZ_TOPRIGHT:
								rect.Top += gapVert;
								rect.Right -= gapHoriz;
								break;
							case WindowNative.SizingWindowSide.WMSZ_BOTTOM:
								rect.Bottom -= gapVert;
								break;
							case WindowNative.SizingWindowSide.WMSZ_BOTTOMLEFT:
								rect.Bottom -= gapVert;
								rect.Left += gapHoriz;
								break;
							case WindowNative.SizingWindowSide.WMSZ_BOTTOMRIGHT:
								rect.Bottom -= gapVert;
								rect.Right -= gapHoriz;
								break;
						}
					}
					Marshal.StructureToPtr( rect, m.LParam, true );
					// Returning TRUE tells the system the rectangle was changed.
					m.Result = (IntPtr)1;
					return;
				}
				default:
					break;
			}
			base.WndProc( ref m );
		}

		private void EXECUTE_PostDrawShadow()
		{
			// The timer path is used only when the owner is top-level; an owned owner is handled
			// at once.
			if( Owner != null && Owner.Owner != null )
			{
				// if owner is top-level, we can't call show with focus
				OnTimer( this, EventArgs.Empty );
			}
			else
			{
				// otherwise, use this approach, because in this way, the main window activate message
				// will get handled and ignored.  In addition, the main window will appear to be active.
				_timer.Enabled = true;
			}
		}
	}
}
