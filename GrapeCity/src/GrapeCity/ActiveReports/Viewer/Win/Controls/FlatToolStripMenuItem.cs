/*
 * Paints a menu item by hand: hover wins over checked, each with its own gray, else BackColor
 * fills the background; then an optional 24x24 image and the text are drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// A flat <see cref="ToolStripMenuItem"/> with custom hover and checked colors.
	/// </summary>
	internal class FlatToolStripMenuItem : ToolStripMenuItem
	{
		private bool _isHover;
		private Color CheckedColor { get; } = Color.FromArgb(224, 224, 224);
		private Color HoverColor { get; } = Color.FromArgb(210, 210, 210);

		internal FlatToolStripMenuItem()
		{
			// Mouse enter and leave toggle _isHover and invalidate, so OnPaint redraws the item
			// with the new background.
			this.MouseEnter += OnMouseEnter;
			this.MouseLeave += OnMouseLeave;
		}
		private void OnMouseEnter(object a, EventArgs b)
		{
			_isHover = true;
			this.Invalidate();
		}
		private void OnMouseLeave(object a, EventArgs b)
		{
			_isHover = false;
			this.Invalidate();
		}
		/// <summary>
		/// Applies changes to <see cref="ToolStripMenuItem"/>.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Color backColor = _isHover ? HoverColor : (Checked ? CheckedColor : BackColor);
			e.Graphics.Clear(backColor);
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

			TextFormatFlags flags = TextFormatFlags.VerticalCenter;
			var size = new Size(24, 24);
			int leftIntend = 10;
			if (Image != null)
			{
				var rect = new Rectangle(new Point(leftIntend, Height / 2 - size.Height / 2), size);
				e.Graphics.DrawImage(Image, rect);
			}
			var textSize = e.Graphics.MeasureString(this.Text, Font);
			// Text starts past the image slot, at 10 + 10 + 24 = 34 pixels, even with no image,
			// and its top sits half the measured height above center.
			var startPoint = new Point(leftIntend * 2 + size.Width, Height / 2 - (int)(textSize.Height / 2));
			TextRenderer.DrawText(e.Graphics, Text, Font, startPoint, ForeColor, flags);
		}
	}
}
