/*
 * Gives a native combo box a flat look by intercepting window messages instead of OnPaint. For the
 * DropDown and DropDownList styles it lets the native control paint, then draws over its window
 * DC: a frame in the back color, a gradient drop-down button with a triangle arrow, and a
 * one-pixel border whose color shows focus. The Simple style is passed through untouched. Hover,
 * focus and selection changes update state and call Invalidate, which leads to a new WM_PAINT and
 * so to the overdrawing in WndProc.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using Graphics = System.Drawing.Graphics;
	[ToolboxBitmap (typeof (ComboBox))]
	internal class FlatComboBox : ComboBox
	{
		/// <summary>
		/// Shared by every instance and computed once from the first Graphics passed to
		/// PaintFlatDropDown; -1 means not yet computed.
		/// </summary>
		private static int dropDownWidth = -1;
		private bool isHovering;

		public FlatComboBox()
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		protected override void OnSelectedValueChanged(EventArgs e)
		{
			base.OnSelectedValueChanged(e);
			Invalidate();
		}

		protected override void WndProc(ref Message m)
		{
			switch (DropDownStyle)
			{
				case ComboBoxStyle.Simple:
					base.WndProc(ref m);
					return;  // we can't change this one :(
				case ComboBoxStyle.DropDown:
				case ComboBoxStyle.DropDownList:
					// The window DC covers the non-client area too, so the border can be drawn on
					// the outer edge. It is taken for every message in these two styles and
					// released after the inner switch.
					IntPtr dc = NativeMethods2.GetWindowDC(this.Handle);
					Graphics g = Graphics.FromHdc(dc);
					switch (m.Msg)
					{
						case 0x0085:		// WM_NCPAINT
							// Sends message 20 to the control with the window DC as wParam, then
							// draws the border. Setting the result to 1 without calling the base
							// keeps the native non-client painting from running.
							NativeMethods2.SendMessage(this.Handle, 20, dc, IntPtr.Zero);
							PaintFlatControlBorder(this, g);
							m.Result = new System.IntPtr(1);
							break;
						case 0x000f:		// WM_PAINT
							// The native paint runs first so the frame, button and border drawn
							// next land on top of it.
							base.WndProc(ref m);
							using (Pen pen = new Pen(this.Enabled ? this.BackColor : SystemColors.Control, 2.0f))
							{
								// A 2-pixel pen in the back color (Control when disabled) is drawn
								// from (2,2), overpainting the band just inside the outer border.
								g.DrawRectangle(pen, new Rectangle(2, 2, this.Width - 3, this.Height - 3));
							}
							PaintFlatDropDown(this, g, isHovering);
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
			base.WndProc(ref m);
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

		public static void PaintFlatDropDown(Control ctrl, Graphics g, bool isHot)
		{
			if (dropDownWidth < 0)
			{
				// one-time initialization
				dropDownWidth = (int)(1 + g.DpiX / 96.0f * 18);
			}

			Rectangle rect = new Rectangle(ctrl.Width - dropDownWidth, 0, dropDownWidth, ctrl.Height);
			DrawBackground(g, ctrl.Enabled ? (isHot ? new Internal2.GradientTypes.GradientColors2(ChartColors.HotStartColor, ChartColors.HotEndColor) : new Internal2.GradientTypes.GradientColors2(ChartColors.NormalStartColor, ChartColors.NormalEndColor)) : new Internal2.GradientTypes.GradientColors2(SystemColors.ControlLight), rect);
			// Shrinks the arrow area by two pixels on each side, so a 19-wide button gives a
			// 15-wide arrow rectangle.
			Rectangle arrowRect = Rectangle.Inflate(rect, -2, 0);
			DrawArrow(g, arrowRect, ctrl.Enabled);
		}

		private static void DrawBackground(Graphics g, Internal2.GradientTypes.GradientColors2 colors, Rectangle rect)
		{
			if (rect.Width <= 0 || rect.Height <= 0)
				return;

			Brush brush;
			if (colors.Start == colors.End)
			{
				brush = new SolidBrush(colors.Start);
			}
			else
			{
				brush = new LinearGradientBrush(rect, colors.Start, colors.End, LinearGradientMode.Vertical);
			}
			using (brush)
				g.FillRectangle(brush, rect);
		}

		private static void DrawArrow(Graphics g, Rectangle rect, bool enabled)
		{
			// Forces an odd width so the apex sits on a whole pixel. For a 15-wide rectangle w is
			// 9, giving points (x+3, mid-2) and (x+12, mid-2) with the apex at (x+7, mid+3).
			int w = rect.Width - 6;
			if (w % 2 == 0)
				w += 1;
			Point point = new Point(rect.X + 3, rect.Y + rect.Height / 2 - 2);
			using (Brush brush = new SolidBrush(enabled ? SystemColors.ControlText : SystemColors.ControlDark))
				g.FillPolygon(brush, new Point[] { point, new Point(point.X + w, point.Y), new Point(point.X + (w - 1) / 2, point.Y + (w + 1) / 2) });

		}

		private bool isOverButton(int x, int y)
		{
			// Once dropDownWidth is set, any point within the control's bounds counts, so hovering
			// anywhere over the combo box lights the drop-down button. Before the first paint it
			// returns false.
			if (dropDownWidth >= 0)
			{
				Rectangle rect = new Rectangle(Point.Empty, this.Size);
				return rect.Contains(x, y);
			}

			return false;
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

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			bool wasOverButton = isOverButton(e.X, e.Y);
			// Invalidates only when the hover state flips, so steady movement inside or outside
			// does not repaint.
			if (isHovering != wasOverButton)
			{
				isHovering = wasOverButton;
				Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			if (isHovering)
			{
				isHovering = false;
				Invalidate();
			}
		}
	}
}
