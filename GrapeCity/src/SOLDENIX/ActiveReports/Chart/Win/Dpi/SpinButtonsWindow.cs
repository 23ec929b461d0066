/*
 * Subclasses a spin-button child window through NativeWindow and repaints it after the native
 * paint. The client area is split into upper and lower halves. Each half is filled with a gradient
 * chosen from the owner's Enabled state, which half the mouse is over, and whether the child holds
 * mouse capture, and then gets an arrow triangle. Mouse move and mouse leave messages update the
 * hover state and invalidate the child, bringing a new WM_PAINT. The halves are recomputed
 * whenever the child's size changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	using Graphics = System.Drawing.Graphics;
	class SpinButtonsWindow : NativeWindow
	{
		private enum UpDownHoverState
		{
			None,
			Up,
			Down
		}

		private Rectangle[] rect = new Rectangle[2];
		private UpDownHoverState hoverState = UpDownHoverState.None;
		private IntPtr handle = IntPtr.Zero;
		private bool captured = false;
		UpDownBase listener;
		Control scribe;
		
		/// <summary>
		/// listener supplies only Enabled. scribe is the child whose handle is hooked, whose
		/// Capture is read and which is invalidated.
		/// </summary>
		public SpinButtonsWindow(Control scribe, UpDownBase listener)
		{
			this.listener = listener;
			this.scribe = scribe;
			handle = scribe.Handle;
			// After AssignHandle, every message to the child goes through WndProc here.
			base.AssignHandle(handle);
			scribe.SizeChanged += new EventHandler(OnChildSizeChanged);
			ComputeRectangles();
		}
		
		private void ComputeRectangles()
		{
			Rectangle boundary = new Rectangle(Point.Empty, scribe.ClientSize);
			
			int height = boundary.Height;
			int top;
			
			// With a client height of 21, rect[0] spans rows 0-9 and rect[1] starts at 21 - 10 =
			// 11 with height 10, so row 10 belongs to neither half.
			boundary.Height /= 2;
			rect[0] = boundary;
			top = height - boundary.Height;
			boundary.Offset(0, top);
			rect[1] = boundary;
		}
		
		protected override void WndProc(ref Message m)
		{
			// The base runs first so the native buttons paint and handle input before being drawn
			// over.
			base.WndProc(ref m);
			switch (m.Msg)
			{
				case 0x000f:		// WM_PAINT
					using (Graphics g = Graphics.FromHwnd(m.HWnd))
						Paint(g);
					break;
				case 0x0200:		// WM_MOUSEMOVE
					// X is the low word and Y the high word of LParam, cast to short so negative
					// coordinates keep their sign.
					UpDownHover(unchecked((short)(m.LParam.ToInt64() & 0xffff)), unchecked((short)((m.LParam.ToInt64() >> 16) & 0xffff)));
					break;
				case 0x02A3:		// WM_MOUSELEAVE
					OnMouseLeave();
					break;
			}
		}

		protected virtual void UpDownHover(int x, int y)
		{
			UpDownHoverState hot = UpDownHoverState.None;
			if (rect[0].Contains(x, y))
				hot = UpDownHoverState.Up;
			else if (rect[1].Contains(x, y))
				hot = UpDownHoverState.Down;
			if (hoverState != hot)
			{
				hoverState = hot;
				scribe.Invalidate();
			}
		}
		
		private void OnMouseLeave()
		{
			hoverState = UpDownHoverState.None;
			scribe.Invalidate();
		}

		protected virtual void Paint(Graphics g)
		{
			// Read on each paint; while the child holds capture, the hovered half gets the
			// hot-selected colors instead of the hot ones.
			captured = scribe.Capture;
			
			DrawBackground(g, GetColorsFor(listener.Enabled, hoverState == UpDownHoverState.Up, captured), rect[0]);
			DrawBackground(g, GetColorsFor(listener.Enabled, hoverState == UpDownHoverState.Down, captured), rect[1]);

			DrawIcon(g, rect[0], listener.Enabled, false);
			DrawIcon(g, rect[1], listener.Enabled, true);
		}

		private Internal2.GradientTypes.GradientColors2 GetColorsFor(bool enabled, bool focused, bool upDown)
		{
			if (!enabled)
				return new Internal2.GradientTypes.GradientColors2(SystemColors.ControlLight);

			if (upDown && focused)
				return new Internal2.GradientTypes.GradientColors2(ChartColors.HotSelectedStartColor, ChartColors.HotSelectedEndColor);
			else if (focused)
				return new Internal2.GradientTypes.GradientColors2(ChartColors.HotStartColor, ChartColors.HotEndColor);

			return new Internal2.GradientTypes.GradientColors2(ChartColors.NormalStartColor, ChartColors.NormalEndColor);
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

		private static void DrawIcon(Graphics g, Rectangle rect, bool enabled, bool isDown)
		{
			// For a 16x10 half at the origin, w is 9 and mod is 5. The down arrow shrinks to w = 7
			// and mod = 4 at (5,3), giving (5,3), (12,3), (8,7). The up arrow keeps w = 9 with its
			// base at y = 7, giving (4,7), (8,2), (13,7).
			int w = rect.Width - 8;
			if (w % 2 == 0)
				w += 1;

			Point point = new Point(rect.X + 4, rect.Y + rect.Height / 2 - 2);
			int mod = (w + 1)/2;
			using (Brush brush = new SolidBrush(enabled ? SystemColors.ControlText : SystemColors.ControlDark))
			{
				if (isDown)
				{
					w = w - 2; mod = mod - 1; ++point.X;
					g.FillPolygon(brush, new Point[] { point, new Point(point.X + w, point.Y), new Point(point.X + (w-1)/2, point.Y + mod) }); 
				}
				else
				{
					--point.Y;
					point.Y += mod;
					g.FillPolygon(brush, new Point[] { point, new Point(point.X + (w - 1) / 2, point.Y - mod), new Point(point.X + w, point.Y) }); 
				}
			}
		}
		
		private void OnChildSizeChanged(object sender, EventArgs e)
		{
			ComputeRectangles();
		}
	}
}
