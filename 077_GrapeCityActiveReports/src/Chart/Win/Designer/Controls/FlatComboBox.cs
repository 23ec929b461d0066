using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// Combobox with flat embossment.
	/// </summary>
	[ ToolboxBitmap(typeof(ComboBox)) ]
	internal class FlatComboBox : ComboBox
	{
		public FlatComboBox() : base()
		{
			// Double buffering reduces flicker from the frequent Invalidate calls on hover and
			// focus changes.
			SetStyle( ControlStyles.DoubleBuffer, true );
		}

		protected override void OnSelectedValueChanged( EventArgs e )
		{
			base.OnSelectedValueChanged (e);
			// Repaints so the flat border and drop-down button follow the new selection.
			Invalidate();
		}
		
		/// <summary>
		/// Static and measured once from the first Graphics' DPI, so all instances share a width.
		/// Example: 96 dpi gives 19 px, 144 dpi gives 28 px.
		/// </summary>
		private static int dropDownWidth = -1;

		bool isHovering = false;

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// The Simple style has no drop-down button, so native painting is kept unchanged.
			if( DropDownStyle == ComboBoxStyle.Simple )
			{
				base.WndProc (ref m);
				return;
			}

			// Tricky code, has been rewrited from using CreateGraphics because of
			// there were a lot of blinking
			IntPtr hdc = NativeMethods2.GetWindowDC( this.Handle );
			Graphics g = Graphics.FromHdc( hdc );
			switch( m.Msg )
			{
					// Painting
				case NativeMethods2.WM_PAINT:
					// Native painting runs first; the inner frame, flat button and border are then
					// drawn over it.
					base.WndProc (ref m);
					using( Pen pen = new Pen( Enabled ?BackColor: SystemColors.Control, 2 ) )
					{
						g.DrawRectangle( pen, new Rectangle( 2, 2, Width - 3, Height - 3 ) );
					}
					PaintFlatDropDown( this, g, isHovering );
					PaintFlatControlBorder( this, g );
					break;

				case NativeMethods2.WM_NC_PAINT:
					// Background erase is forced through the window DC, then the flat border is
					// drawn; the non-client message is handled here instead of by the base.
					NativeMethods2.SendMessage( this.Handle, NativeMethods2.WM_ERASEBKGND, hdc, IntPtr.Zero );
					PaintFlatControlBorder( this, g );
					m.Result = (IntPtr)1;
					break;

				default:
					base.WndProc (ref m);
					break;
			}
			
			g.Dispose();
			NativeMethods2.ReleaseDC( m.HWnd, hdc );
		}

		/// <summary>
		/// Paints flat border and focus rectangle with color depending of
		/// focus state.
		/// </summary>
		private void PaintFlatControlBorder( System.Windows.Forms.Control ctrl, Graphics g )
		{
			Rectangle rect = new Rectangle( 0, 0, ctrl.Width, ctrl.Height );
			if( !ctrl.Focused || !ctrl.Enabled )
			{
				ControlPaint.DrawBorder( g, rect, FlatColors.NormalStartColor, ButtonBorderStyle.Solid );
			}
			else
			{
				ControlPaint.DrawBorder( g, rect, FlatColors.BorderColor, ButtonBorderStyle.Solid );
			}
		}
		
		/// <summary>
		/// Paints drop down button for given control.
		/// </summary>
		public static void PaintFlatDropDown( Control ctrl, Graphics g, bool isHot )
		{
			// On initializing calculates dropDown width
			if(dropDownWidth<0)
			{
				// Scales an 18 px button at 96 dpi, plus 1.
				dropDownWidth=(int)(1+g.DpiX/96*18);
				}
			Rectangle rect = new Rectangle( ctrl.Width - dropDownWidth, 0, dropDownWidth, ctrl.Height );
			
			// Painting button backgraound
			DrawBackground( g, ctrl.Enabled ? 
				isHot ? 
				new GradientTypes.GradientColors2( FlatColors.HotStartColor, FlatColors.HotEndColor ) :
				new GradientTypes.GradientColors2( FlatColors.NormalStartColor, FlatColors.NormalEndColor ) :
				new GradientTypes.GradientColors2( SystemColors.ControlLight ),
				rect );
			
			// ... and arrow in it
			Rectangle arrowRect = Rectangle.Inflate( rect, -2, 0 );
			DrawArrow( g, arrowRect, ctrl.Enabled );
		}

		/// <summary>
		/// Draws small rectangle with gradient or flat interior.
		/// </summary>
		private static void DrawBackground( Graphics g, GradientTypes.GradientColors2 colors, Rectangle rect )
		{
			if( rect.Width <= 0 || rect.Height <= 0 )
			{
				return;
			}
			using( Brush brush = colors.Start==colors.End ?
					   (Brush)new SolidBrush( colors.Start ) :
					   new System.Drawing.Drawing2D.LinearGradientBrush( rect,
					   colors.Start, colors.End, System.Drawing.Drawing2D.LinearGradientMode.Vertical ) )
			{
				g.FillRectangle( brush, rect );
			}
		}

		/// <summary>
		/// Draws small arrow for dropdownbutton.
		/// </summary>
		private static void DrawArrow( Graphics g, Rectangle rect, bool enabled )
		{
			int arrowWidth = rect.Width - 6;
			// An odd width gives the triangle a single middle tip pixel. Example: rect width 15
			// gives 9, tip offset 4, height 5.
			if( arrowWidth % 2 == 0 ) arrowWidth++;
			Point upLeft = new Point( rect.X + 3, rect.Y + rect.Height / 2 - 2 );

			using( Brush brush = new SolidBrush( enabled ?
					   SystemColors.ControlText : SystemColors.ControlDark ) )
			{
				g.FillPolygon( brush, new Point[]	{
														upLeft,
														new Point( upLeft.X + arrowWidth, upLeft.Y ),
														new Point( upLeft.X + ( arrowWidth - 1 ) / 2, upLeft.Y + ( arrowWidth + 1 ) / 2 )
													} );
			}
		}

		/// <summary>
		/// Detect, if point with specified coordinates is located over
		/// the control, once the dropdownbutton width is known
		/// </summary>
		private bool isOverButton( int x, int y )
		{
			if( dropDownWidth < 0 )
			{
				return false;
			}
			
			// Tests the whole control bounds, not only the button area, so hovering anywhere
			// highlights the button.
			Rectangle rect = new Rectangle( Point.Empty, Size );
			return rect.Contains( x, y );
		}

		/// <summary>
		/// Response on leaving focus
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
			base.OnLostFocus (e);
			this.Invalidate();
		}
		
		/// <summary>
		/// Response on focus activation
		/// </summary>
		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus (e);
			Invalidate();
		}

		/// <summary>
		/// Response on mouse moving.
		/// </summary>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove (e);
			bool oldState = isHovering;
			bool newState = isOverButton( e.X, e.Y );
			// Invalidates only on state change to avoid repainting on every mouse move.
			if( oldState != newState )
			{
				this.isHovering = newState;
				Invalidate();
			}
		}

		/// <summary>
		/// Response on mouse leave control.
		/// </summary>
		protected override void OnMouseLeave( EventArgs e )
		{
			base.OnMouseLeave (e);
			if( isHovering )
			{
				this.isHovering = false;
				Invalidate();
			}
		}
	}
}
