/*
 * Paints a hover button itself. It fills with HoverColor while enabled and under the mouse, and
 * with BackColor otherwise. It then draws Text and, when Text is present, HotkeyText at their own
 * horizontal offsets, and finally the image at ImagePosition scaled to ImageSize. When disabled,
 * the text is gray and the image is a grayed copy.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ToolHoverButton : HoverButton
	{
		/// <summary>
		/// Tracked by the MouseEnter and MouseLeave handlers and read only while painting.
		/// </summary>
		private bool _isHover;

		[DisplayName("Image Position")]
		[Description("Position of the image on the button.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Point ImagePosition { get; set; }

		[DisplayName("Horizontal Text Offset")]
		[Description("Horizontal text offset.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int HorizontalTextOffset { get; set; }

		[DisplayName("Horizontal Hotkey Text Offset")]
		[Description("Horizontal hotkey text offset.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int HorizontalHotkeyTextOffset { get; set; }

		[DisplayName("Hotkey Text")]
		[Description("Hotkey text.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string HotkeyText { get; set; }

		private readonly Color _disableFontColor = Color.Gray;

		[DisplayName("Image Size")]
		[Description("Size of the image on the button.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Size ImageSize { get; set; } = new Size(24, 24);

		public ToolHoverButton()
		{
			MouseEnter += OnMouseEnter;
			MouseLeave += OnMouseLeave;
		}

		private void OnMouseLeave(object sender, System.EventArgs e)
		{
			_isHover = false;
		}

		private void OnMouseEnter(object sender, System.EventArgs e)
		{
			_isHover = true;
		}

		/// <summary>
		/// The base OnPaint is not called, so everything visible is drawn here.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			var clr = Enabled && _isHover ? HoverColor : BackColor;

			e.Graphics.Clear(clr);
			e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
			TextFormatFlags flags = TextFormatFlags.VerticalCenter;

			if (!string.IsNullOrEmpty(Text))
			{
				var fontColor = Enabled ? ForeColor : _disableFontColor;
				e.Graphics.MeasureString(Text, Font);
				// X comes from HorizontalTextOffset, and the text is vertically centered on half
				// the button height.
				var point = new Point(HorizontalTextOffset, Height / 2);
				TextRenderer.DrawText(e.Graphics, Text, Font, point, fontColor, flags);
				// HotkeyText is drawn only when Text is non-empty.
				if (!string.IsNullOrEmpty(HotkeyText))
				{
					point = new Point(HorizontalHotkeyTextOffset, Height / 2);
					TextRenderer.DrawText(e.Graphics, HotkeyText, Font, point, fontColor, flags);
				}
			}

			if (Image != null)
			{
				var rect = new Rectangle(ImagePosition, ImageSize);
				// When disabled, a grayed copy of the image is created on each paint and stretched
				// into ImageSize.
				e.Graphics.DrawImage(Enabled ? Image : ToolStripRenderer.CreateDisabledImage(Image), rect);
			}
		}
	}
}
