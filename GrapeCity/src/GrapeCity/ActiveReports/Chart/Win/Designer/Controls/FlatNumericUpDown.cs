/*
 * Gives a numeric up-down a flat look. When a child whose type name contains "UpDownButtons" is
 * added, that child is handed to SpinButtonsWindow, which repaints the spin buttons. Meanwhile
 * WndProc here overdraws the edge and border, but only when BorderStyle is Fixed3D; FixedSingle
 * and None go straight to the base. Focus changes call Invalidate so the border color follows
 * focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using Graphics = System.Drawing.Graphics;
	[ToolboxBitmap(typeof(NumericUpDown))]
	internal class FlatNumericUpDown : NumericUpDown
	{
		private SpinButtonsWindow upDownButtons;

		public FlatNumericUpDown()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			// The child is recognized only by its runtime class name. Each match replaces
			// upDownButtons with a new wrapper that hooks that child's window handle.
			if (e.Control.GetType().Name.IndexOf("UpDownButtons") >= 0)
			{
				// find the child control...
				upDownButtons = new SpinButtonsWindow(e.Control, this);
			}
		}
		
		private void PaintFlatControlBorder(Control ctrl, Graphics g)
		{
			int dx = 0;
			int dy = 0;
			int width = ctrl.Width;
			int height = ctrl.Height;
			Rectangle rect = new Rectangle(dx, dy, width, height);
			if (ctrl.Focused && ctrl.Enabled)
				ControlPaint.DrawBorder(g, rect, ChartColors.BorderColor, ButtonBorderStyle.Solid);
			else
				ControlPaint.DrawBorder(g, rect, ChartColors.NormalStartColor, ButtonBorderStyle.Solid);
		}

		protected override void WndProc(ref Message m)
		{
			BorderStyle bs = this.BorderStyle;
			switch (bs)
			{
				case BorderStyle.FixedSingle:
					base.WndProc(ref m);
					return;
				case BorderStyle.Fixed3D:
					{
						IntPtr dc = NativeMethods2.GetWindowDC(this.Handle);
						Graphics g = Graphics.FromHdc(dc);
						switch (m.Msg)
						{
							case 0x0085:		// WM_NCPAINT
								// The base non-client painting runs first, then a back-colored
								// rectangle from (1,1) and the flat border are drawn over it, and
								// the result is set to 1.
								base.WndProc(ref m);
								using (Pen pen = new Pen(this.Enabled ? this.BackColor : SystemColors.Control))
								{
									g.DrawRectangle(pen, new Rectangle(1, 1, this.Width - 2, this.Height - 3));
								}
								PaintFlatControlBorder(this, g);
								m.Result = new System.IntPtr(1);
								break;
							case 0x000f:		// WM_PAINT
								// WM_PAINT repeats the same overdraw so the flat edge survives
								// client repaints.
								base.WndProc(ref m);
								using (Pen pen = new Pen(this.Enabled ? this.BackColor : SystemColors.Control))
								{
									g.DrawRectangle(pen, new Rectangle(1, 1, this.Width - 2, this.Height - 3));
								}
								PaintFlatControlBorder(this, g);
								break;
							default:
								base.WndProc(ref m);
								break;
						}
						g.Dispose();
						NativeMethods2.ReleaseDC(m.HWnd, dc);
						return;
					}
			}
			base.WndProc(ref m);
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
