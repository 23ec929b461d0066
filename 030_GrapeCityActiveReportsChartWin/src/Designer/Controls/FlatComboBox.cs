/*
 * A ComboBox that paints over its native look with a flat border and a gradient drop-down button.
 * WndProc lets the base control paint, then draws on the window DC it obtains for each message. On
 * WM_PAINT it draws an inner frame, the button and the border. On WM_NC_PAINT it erases the
 * background and draws only the border. Focus, value and hover changes call Invalidate so the
 * border and button colours refresh, and Simple-style boxes skip all custom drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	[System.Drawing.ToolboxBitmap(typeof(ComboBox))]
	internal class FlatComboBox : ComboBox
	{
		/// <summary>
		/// Button width in pixels, computed once from the DPI of the first Graphics painted and
		/// shared by all instances; -1 means not yet computed.
		/// </summary>
		private static int dropDownWidth = -1;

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
			if (DropDownStyle == ComboBoxStyle.Simple)
			{
				base.WndProc(ref m);
				return;
			}
			// The window DC also covers the non-client area, so the border can be drawn at the
			// outer edge; both it and the Graphics are released after every message.
			IntPtr hdc = NativeMethods.GetWindowDC(Handle);
			Graphics g = Graphics.FromHdc(hdc);
			switch (m.Msg)
			{
				case NativeMethods.WM_PAINT:
					{
						base.WndProc(ref m);
						// A 2-pixel frame in the back colour, or in the system control colour when
						// disabled, paints over the area just inside the border before the button
						// and border are drawn.
						using (Pen pen = new Pen(Enabled ? BackColor : SystemColors.Control, 2))
						{
							g.DrawRectangle(pen, new Rectangle(2, 2, Width - 3, Height - 3));
						}
						FlatComboBox.PaintFlatDropDown(this, g, isHovering);
						PaintFlatControlBorder(this, g);
						break;
					}
				case NativeMethods.WM_NC_PAINT:
					{
						NativeMethods.SendMessage(Handle, NativeMethods.WM_ERASEBKGND, hdc, IntPtr.Zero);
						PaintFlatControlBorder(this, g);
						// Result 1 marks the message handled; base.WndProc is not called here.
						m.Result = (IntPtr) 1;
						break;
					}
				default:
					base.WndProc(ref m);
					break;
			}
			g.Dispose();
			NativeMethods.ReleaseDC(m.HWnd, hdc);
		}

		/// <summary>
		/// Uses the normal theme colour unless the control is both focused and enabled, in which
		/// case the theme border colour marks focus.
		/// </summary>
		private void PaintFlatControlBorder(Control ctrl, Graphics g)
		{
			Rectangle rect = new Rectangle(0, 0, ctrl.Width, ctrl.Height);
			if (!ctrl.Focused || !ctrl.Enabled)
			{
				ControlPaint.DrawBorder(g, rect, ChartColorTheme.NormalStartColor, ButtonBorderStyle.Solid);
				return;
			}
			ControlPaint.DrawBorder(g, rect, ChartColorTheme.BorderColor, ButtonBorderStyle.Solid);
		}

		public static void PaintFlatDropDown(Control ctrl, Graphics g, bool isHot)
		{
			if (dropDownWidth < 0)
			{
				// Example: at 96 DPI this gives 1 + 1*18 = 19 pixels; at 144 DPI it gives 1 +
				// 1.5*18 = 28.
				dropDownWidth = (int) (1 + (g.DpiX / 96) * 18);
			}

			Rectangle rect = new Rectangle(ctrl.Width - dropDownWidth, 0, dropDownWidth, ctrl.Height);
			// Disabled controls get a single-colour ControlLight fill; enabled ones get the hot or
			// normal theme gradient, depending on isHot.
			ColorAdjuster.GradientColors colors = ctrl.Enabled ? (isHot ? new ColorAdjuster.GradientColors(ChartColorTheme.HotStartColor, ChartColorTheme.HotEndColor): new ColorAdjuster.GradientColors(ChartColorTheme.NormalStartColor, ChartColorTheme.NormalEndColor)) : new ColorAdjuster.GradientColors(System.Drawing.SystemColors.ControlLight);
			DrawBackground(g, colors, rect);
			Rectangle arrowRect = Rectangle.Inflate(rect, -2, 0);
			DrawArrow(g, arrowRect, ctrl.Enabled);
		}

		private static void DrawBackground(Graphics g, ColorAdjuster.GradientColors colors, Rectangle rect)
		{
			// LinearGradientBrush rejects an empty rectangle, so zero-sized controls draw nothing.
			if (rect.Width <= 0 || rect.Height <= 0)
			{
				return;
			}
			Brush backgroundColorBrush;
			if(colors.Start != colors.End)
			{
				backgroundColorBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, colors.Start, colors.End, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
			}
			else
			{
				backgroundColorBrush = new System.Drawing.SolidBrush(colors.Start);
			}

			using (Brush brush = backgroundColorBrush)
			{
				g.FillRectangle(brush, rect);
			}
		}

		private static void DrawArrow(Graphics g, Rectangle rect, bool enabled)
		{
			// Width is forced odd so the triangle's tip falls on a whole pixel. Example: a 15-wide
			// rect gives 9, so the tip is at X+3+4 and 5 pixels below the top edge.
			int width = rect.Width - 6;
			if (width % 2 == 0)
			{
				++width;
			}
			Point startPoint = new Point(rect.X + 3, rect.Y + rect.Height / 2 - 2);

			using (Brush brush = new SolidBrush(enabled ? SystemColors.ControlText : SystemColors.ControlDark))
			{
				g.FillPolygon(brush, new Point[] { startPoint, new Point(startPoint.X + width, startPoint.Y), new Point(startPoint.X + (width - 1) / 2, startPoint.Y + (width + 1) / 2) });
			}
		}

		private bool isOverButton(int x, int y)
		{
			if (dropDownWidth < 0)
			{
				return false;
			}
			Rectangle clientRect = new Rectangle(Point.Empty, Size);
			return clientRect.Contains(x, y);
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
			bool hot = isOverButton(e.X, e.Y);

			if (isHovering != hot)
			{
				isHovering = hot;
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

		/// <summary>
		/// Hover state from the last mouse move; it selects the hot button colours and resets on
		/// mouse leave.
		/// </summary>
		private bool isHovering;
	}
}
