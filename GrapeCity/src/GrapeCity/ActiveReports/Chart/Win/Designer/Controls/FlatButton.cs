/*
 * Draws a button entirely in user code: a vertical gradient fill, a solid one-pixel border,
 * centered text and, while focused, a dotted inner frame. The isHovering flag picks the hot or
 * normal gradient. It is set on the first mouse move and cleared on mouse leave. Focus and hover
 * changes each call Invalidate, so OnPaint runs again with the new state. PaintGradientBackdrop is
 * public and static, so any control can paint this backdrop.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using Graphics = System.Drawing.Graphics;
	[ToolboxBitmap(typeof(Button))]
	internal class FlatButton : Button
	{
		private bool isHovering;

		public FlatButton()
		{
			// UserPaint makes OnPaint the painter and AllPaintingInWmPaint skips a separate
			// background erase. Double buffering avoids flicker, and ResizeRedraw repaints the
			// whole face when the gradient rectangle changes size.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = new Rectangle(Point.Empty, this.Size);
			// The backdrop is painted first so the border, text and focus frame drawn after it
			// stay visible.
			FlatButton.PaintGradientBackdrop(this, e.Graphics, isHovering);
			ControlPaint.DrawBorder(e.Graphics, rect, ChartColors.BorderColor, ButtonBorderStyle.Solid);

			using (Brush textBrush = new SolidBrush(Color.FromKnownColor(this.Enabled ? KnownColor.ControlText : KnownColor.ControlDarkDark)))
			{
				StringFormat stringFormat = new StringFormat();
				// Show renders an ampersand in Text as an underline under the following character.
				stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Trimming = StringTrimming.EllipsisWord;
				e.Graphics.DrawString(this.Text, this.Font, textBrush, rect, stringFormat);
			}

			if (this.Focused)
			{
				// On a 75x23 button this gives a 71x19 rectangle at (2,2), so the dotted focus
				// frame sits two pixels inside the solid border.
				rect.Inflate(-2, -2);
				ControlPaint.DrawBorder(e.Graphics, rect, ChartColors.BorderColor, ButtonBorderStyle.Dotted);
			}
		}

		public static void PaintGradientBackdrop(Control ctrl, Graphics g, bool isHot)
		{
			Rectangle rect = new Rectangle(Point.Empty, ctrl.Size);
			// A disabled control gets a single-color GradientColors2 built from NormalStartColor,
			// whatever isHot says; an enabled one gets the hot or the normal start/end pair.
			DrawBackground(g, ctrl.Enabled ? (isHot ? new Internal2.GradientTypes.GradientColors2(ChartColors.HotStartColor, ChartColors.HotEndColor) : new Internal2.GradientTypes.GradientColors2(ChartColors.NormalStartColor, ChartColors.NormalEndColor)) : new Internal2.GradientTypes.GradientColors2(ChartColors.NormalStartColor), rect);
		}

		private static void DrawBackground(Graphics g, Internal2.GradientTypes.GradientColors2 colors, Rectangle rect)
		{
			// Returns before any brush is created when the rectangle has no area.
			if (rect.Width <= 0 || rect.Height <= 0)
				return;

			Brush brush;
			// Equal colors use a plain SolidBrush; otherwise the gradient runs top to bottom
			// across rect.
			if (colors.Start == colors.End)
			{
				brush = new SolidBrush(colors.Start);
			}
			else
			{
				brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, colors.Start, colors.End, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
			}
			using (brush)
				g.FillRectangle(brush, rect);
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

			// Only the first move after entering changes state, so ordinary mouse movement does
			// not keep repainting.
			if (!isHovering)
			{
				isHovering = true;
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
