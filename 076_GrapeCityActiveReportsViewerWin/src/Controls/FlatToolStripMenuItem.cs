/*
 * Paints a menu item by hand. The background is a fixed mid grey while the pointer is over the
 * item, a lighter grey when it is checked, and its own BackColor otherwise. A 24x24 image sits at
 * the left and the text is vertically centered after it. The mouse enter and leave handlers flip
 * the hover flag and invalidate, which makes OnPaint run again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class FlatToolStripMenuItem : ToolStripMenuItem
	{
		private bool _isHover;
		private Color CheckedColor = Color.FromArgb(224, 224, 224);
		private Color HoverColor = Color.FromArgb(210, 210, 210);

		internal FlatToolStripMenuItem()
		{
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
		}

		private void OnMouseEnter(object sender, System.EventArgs e)
		{
			_isHover = true;
			Invalidate();
		}

		private void OnMouseLeave(object sender, System.EventArgs e)
		{
			_isHover = false;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Color backcolor;
			// Hover is tested first, so a checked item under the pointer shows the hover color.
			if (_isHover)
			{
				backcolor = HoverColor;
			}
			else if (Checked)
			{
				backcolor = CheckedColor;
			}
			else
			{
				backcolor = BackColor;
			}

			e.Graphics.Clear(backcolor);

			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.Left;

			Size imageSize = new Size(24, 24);
			var padding = 10;

			if (Image != null)
			{
				Rectangle imageRect = new Rectangle(new Point(padding, Height / 2 - imageSize.Height / 2), imageSize);
				e.Graphics.DrawImage(Image, imageRect);
			}

			SizeF size = e.Graphics.MeasureString(Text, Font);
			// The text x position is 2*10 + 24 = 44 even when there is no image, so text lines up
			// across items.
			var textLocation = new Point((int)(padding * 2) + imageSize.Width, Height / 2 - (int)(size.Height / 2));
			TextRenderer.DrawText(e.Graphics, Text, Font, textLocation, ForeColor, flags);
		}
	}
}
