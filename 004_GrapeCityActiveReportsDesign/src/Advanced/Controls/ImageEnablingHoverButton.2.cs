/*
 * Draws its own face: the background uses HoverColor only when enabled, hovered and HoverColor is
 * set, otherwise BackColor. The image is centered and shown in full color only while hovered;
 * otherwise it is grayed through ToolStripRenderer.CreateDisabledImage. Mouse enter and leave
 * handlers track the hover state.
 */
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// HoverButton, which when disabled shows a disabled image.
	/// </summary>
	internal class ImageEnablingHoverButton : HoverButton
	{
		#region Constructors
		public ImageEnablingHoverButton()
		{
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
		}
		#endregion
		#region Methods
		protected override void OnPaint(PaintEventArgs e)
		{
			var backColor = Enabled && _isHover && !HoverColor.IsEmpty ? HoverColor : BackColor;
			e.Graphics.Clear(backColor);
			if (Image != null)
				e.Graphics.DrawImage(_isHover ? Image : ToolStripRenderer.CreateDisabledImage(Image), new Rectangle((Width - Image.Width) / 2, (Height - Image.Height) / 2, Image.Width, Image.Height));
		}
		#endregion
		#region Events
		private void OnMouseLeave(object sender, EventArgs e)
		{
			_isHover = false;
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			_isHover = true;
		}
		#endregion
	}
}
