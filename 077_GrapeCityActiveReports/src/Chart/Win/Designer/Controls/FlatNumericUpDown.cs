using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// NumericUpDown with flat embossment.
	/// </summary>
	[ ToolboxBitmap(typeof(NumericUpDown)) ]
	internal class FlatNumericUpDown : NumericUpDown
	{
		private UpDownButtonsHook upDownButtons;
		
		public FlatNumericUpDown() : base()
		{
			SetStyle( ControlStyles.DoubleBuffer, true );
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded (e);

			// The inner spin-button child is found by type name because its type is not public.
			if( e.Control.GetType().Name.IndexOf("UpDownButtons")>=0 )
			{
				upDownButtons = new UpDownButtonsHook(e.Control, this);
			}
		}
		
		/// <summary>
		/// Paints internals eboss border around controls.
		/// Only simple rectangle is implemented.
		/// </summary>
		/// <remarks>Currently, only rect is supported, but in the future,
		/// in may be rewrited for taking draw function..</remarks>
		private void PaintFlatControlBorder( System.Windows.Forms.Control ctrl, Graphics g )
		{
			Rectangle rect = new Rectangle( 0, 0, ctrl.Width, ctrl.Height );
			ControlPaint.DrawBorder( g, rect, ctrl.Focused && ctrl.Enabled ?
				FlatColors.BorderColor : FlatColors.NormalStartColor, ButtonBorderStyle.Solid );
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// Custom painting runs only for the Fixed3D border style; other styles keep native
			// painting.
			if( this.BorderStyle != BorderStyle.Fixed3D )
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
				case NativeMethods2.WM_NC_PAINT:
					// Non-client and client painting both cover the native 3D edge with a
					// back-color frame and draw the flat border on top.
					base.WndProc (ref m);
					using( Pen pen = new Pen( Enabled ?BackColor: SystemColors.Control, 1 ) )
					{
						g.DrawRectangle( pen, new Rectangle( 1, 1, Width - 2, Height - 3 ) );
					}
					PaintFlatControlBorder( this, g );
					m.Result = (IntPtr)1;
					break;

				case NativeMethods2.WM_PAINT:
					base.WndProc (ref m);
					using( Pen pen = new Pen( Enabled ?BackColor: SystemColors.Control, 1 ) )
					{
						g.DrawRectangle( pen, new Rectangle( 1, 1, Width - 2, Height - 3 ) );
					}
					PaintFlatControlBorder( this, g );
					break;

				default:
					base.WndProc (ref m);
					break;
			}
			
			g.Dispose();
			NativeMethods2.ReleaseDC( m.HWnd, hdc );
		}

		/// <summary>
		/// Response on leaving focus
		/// </summary>
		protected override void OnLostFocus( EventArgs e )
		{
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
