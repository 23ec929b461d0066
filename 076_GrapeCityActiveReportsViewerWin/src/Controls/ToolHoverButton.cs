using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	/// <summary>
	/// Represents a custom Windows button control with ToolStream-style flat button type
	/// which has special highlighting color(HoverColor) applied when a mouse hovers over the button.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ToolHoverButton : HoverButton
	{
		bool _isHover = false;
		private readonly Color _disableFontColor = Color.Gray;

		/// <summary>
		/// Position of the image on the button.
		/// </summary>
		[DisplayName("Image Position"), Description("Position of the image on the button.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Point ImagePosition { get; set; }
		/// <summary>
		/// Size of the image on the button.
		/// </summary>
		[DisplayName("Image Size"), Description("Size of the image on the button.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Size ImageSize { get; set; } = new Size(24, 24);
		/// <summary>
		/// Horizontal text offset .
		/// </summary>
		[DisplayName("Horizontal Text Offset"), Description("Horizontal text offset.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int HorizontalTextOffset { get; set; }
		/// <summary>
		/// Horizontal hotkey text offset.
		/// </summary>
		[DisplayName("Horizontal Hotkey Text Offset"), Description("Horizontal hotkey text offset.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int HorizontalHotkeyTextOffset { get; set; }
		/// <summary>
		/// Hotkey text.
		/// </summary>
		[DisplayName("Hotkey Text"), Description("Hotkey text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string HotkeyText { get; set; }

		/// <summary>
		/// Represents a custom Windows button control with ToolStream-style flat button type.
		/// </summary>
		public ToolHoverButton()
		{
			MouseEnter += new EventHandler(OnMouseEnter);
			MouseLeave += new EventHandler(OnMouseLeave);
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			_isHover = false;
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			_isHover = true;
		}

		/// <inheritdoc/>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The hover color is used only while enabled. The flag is read only here, when the
			// button paints.
			var color = Enabled && _isHover ? HoverColor : BackColor;
			e.Graphics.Clear(color);

			e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			var flags = TextFormatFlags.VerticalCenter;

			if (!string.IsNullOrEmpty(Text))
			{
				// A disabled button draws its text in gray and a disabled copy of its image,
				// created on each paint.
				var txtColor = Enabled ? ForeColor : _disableFontColor;
				var textSize = e.Graphics.MeasureString(Text, Font);
				var textLoc = new Point(HorizontalTextOffset, Height / 2);

				TextRenderer.DrawText(e.Graphics, Text, Font, textLoc, txtColor, flags);

				// The hotkey label is drawn only when the main text is not empty, and in the same
				// color.
				if (!string.IsNullOrEmpty(HotkeyText))
				{
					var textHotkeyLoc = new Point(HorizontalHotkeyTextOffset, Height / 2);
					TextRenderer.DrawText(e.Graphics, HotkeyText, Font, textHotkeyLoc, txtColor, flags);
				}
			}

			// The image is drawn last, scaled to ImageSize at ImagePosition, so it covers any
			// overlapping text.
			if (Image != null)
			{
				var imageRect = new Rectangle(ImagePosition, ImageSize);
				e.Graphics.DrawImage(Enabled ? Image : ToolStripRenderer.CreateDisabledImage(Image), imageRect);
			}
		}
	}
}
