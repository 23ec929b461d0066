/*
 * Keeps a text box at FixedSingle and hides BorderStyle from the designer behind a setter that
 * ignores every value. WndProc draws over the window DC after the native non-client and client
 * painting: a back-colored rectangle and a one-pixel border whose color reflects focus. Focus
 * changes invalidate so that color is swapped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	[ToolboxBitmap(typeof(TextBox))]
	internal class FlatTextBox : TextBox
	{
		public FlatTextBox()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
			base.BorderStyle = BorderStyle.FixedSingle;
		}

		[Browsable(false)]
		public new BorderStyle BorderStyle
		{
			get
			{
				return base.BorderStyle;
			}
			set
			{
				//// do nothing
			}
		}

		protected override void WndProc(ref Message m)
		{
			// A window DC is taken and released for every message, including ones that draw
			// nothing.
			IntPtr dc = NativeMethods2.GetWindowDC(this.Handle);
			Graphics g = Graphics.FromHdc(dc);
			switch (m.Msg)
			{
				case 0x0085:		// WM_NCPAINT
					base.WndProc(ref m);
					PaintFlatControlBorder(this, g);
					m.Result = new System.IntPtr(1);
					break;
				case 0x000f:		// WM_PAINT
					base.WndProc(ref m);
					using (Pen pen = new Pen(this.Enabled ? this.BackColor : SystemColors.Control))
					{
						// Drawn after the base paint, from (1,1) with size Width-3 by Height-3, in
						// BackColor, or Control when disabled.
						g.DrawRectangle(pen, new Rectangle(1, 1, this.Width - 3, this.Height - 3));
					}
					PaintFlatControlBorder(this, g);
					break;
				default:
					base.WndProc(ref m);
					break;
			}
			g.Dispose();
			NativeMethods2.ReleaseDC(m.HWnd, dc);
		}

		private void PaintFlatControlBorder(Control ctrl, Graphics g)
		{
			Rectangle rect = new Rectangle(Point.Empty, ctrl.Size);
			if (ctrl.Focused && ctrl.Enabled)
				ControlPaint.DrawBorder(g, rect, ChartColors.BorderColor, ButtonBorderStyle.Solid);
			else
				ControlPaint.DrawBorder(g, rect, ChartColors.NormalStartColor, ButtonBorderStyle.Solid);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}
	}
}
