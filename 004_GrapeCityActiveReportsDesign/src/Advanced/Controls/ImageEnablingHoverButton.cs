/*
 * Provides a hover button whose background takes HoverColor, and whose image is drawn in full
 * color, only while the mouse is over the control. At other times the image is drawn greyed out.
 * Painting is done entirely here: the base painting is never called, so only the background and
 * the centered image appear.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// The HoverButton replacemen that removes highlighting unless the cursor is above the image
	/// </summary>
	internal class ImageEnablingHoverButton : HoverButton
	{
		private bool _isHover;

		private void OnMouseLeave(object sender, EventArgs e)
		{
			_isHover = false;
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			_isHover = true;
		}

		public ImageEnablingHoverButton()
		{
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var backgroundColor = (Enabled && _isHover && !HoverColor.IsEmpty) ? HoverColor : BackColor;

			e.Graphics.Clear(backgroundColor);

			if (Image != null)
			{
				// A greyed copy of the image is made and disposed on each paint while not
				// hovering. The image is centered: for example, a 16-pixel image in a
				// 32-pixel-wide button is drawn at x = 8.
				using (var disabledImage = _isHover ? null : ToolStripRenderer.CreateDisabledImage(Image))
					e.Graphics.DrawImage(disabledImage ?? Image,
						new Rectangle((Width - Image.Width) / 2, (Height - Image.Height) / 2, Image.Width, Image.Height));
			}
		}
	}
}
