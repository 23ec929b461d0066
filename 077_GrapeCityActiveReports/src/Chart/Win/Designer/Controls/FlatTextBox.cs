using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using Graphics = System.Drawing.Graphics;
	/// <summary>
	/// Textbox with flat embossment.
	/// </summary>
	[ ToolboxBitmap(typeof(TextBox)) ]
	internal class FlatTextBox : TextBox
	{
		public FlatTextBox()
		{
			// Double buffering reduces flicker when focus changes trigger Invalidate.
			SetStyle( ControlStyles.DoubleBuffer, true );
			// Always used flat border style
			this.BorderStyle = BorderStyle.FixedSingle;
		}

		/// <summary>
		/// Always hide BorderStyle property from designer.
		/// </summary>
		[Browsable(false)]
		public new BorderStyle BorderStyle
		{
			// The setter ignores every assignment, so the FixedSingle style from the constructor
			// stays fixed.
			get { return base.BorderStyle; }
			set {}
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// Tricky code, has been rewrited from using CreateGraphics because of
			// there were a lot of blinking
			IntPtr hdc = NativeMethods2.GetWindowDC( this.Handle );
			Graphics g = Graphics.FromHdc( hdc );
			switch( m.Msg )
			{
					// Painting
				case NativeMethods2.WM_PAINT:
					// The base paints first; a one-pixel frame in the back color then covers the
					// native edge inside the flat border.
					base.WndProc (ref m);
					using( Pen pen = new Pen( Enabled ?BackColor: SystemColors.Control, 1 ) )
					{
						g.DrawRectangle( pen, new Rectangle( 1, 1, Width - 3, Height - 3 ) );
					}
					PaintFlatControlBorder( this, g );
					break;

				case NativeMethods2.WM_NC_PAINT:
					// Unlike the combo box, native non-client painting runs before the flat border
					// is drawn over it.
					base.WndProc (ref m);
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
		/// Draws border. For focused controls draws by color, defined
		/// by selection mechanism.
		/// </summary>
		private void PaintFlatControlBorder( System.Windows.Forms.Control ctrl, Graphics g )
		{
			Rectangle rect = new Rectangle( Point.Empty, ctrl.Size );
			ControlPaint.DrawBorder( g, rect, ctrl.Focused && ctrl.Enabled ?
				FlatColors.BorderColor : FlatColors.NormalStartColor, ButtonBorderStyle.Solid );
		}

		/// <summary>
		/// Response on leaving focus
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
			// Invalidation repaints the border so its color tracks the focus state.
			base.OnLostFocus( e );
			this.Invalidate();
		}
		
		/// <summary>
		/// Response on focus activation
		/// </summary>
		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus( e );
			this.Invalidate();
		}
	}
}
