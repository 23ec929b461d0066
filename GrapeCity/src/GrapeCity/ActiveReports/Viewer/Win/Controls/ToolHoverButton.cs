/*
 * Draws a flat tool button. The face is cleared to HoverColor while the pointer is over an enabled
 * button and to BackColor otherwise, then the text, an optional hotkey text and the image are
 * drawn at the offsets and position set in the properties. The mouse enter and leave handlers only
 * flip _isHover, which OnPaint reads. A disabled button draws its text in gray and uses a grayed
 * copy of the image from ToolStripRenderer.CreateDisabledImage.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ToolHoverButton : HoverButton
    {
        [DisplayName("Image Size")]
        [Description("Size of the image on the button.")]
        public Size ImageSize { get; set; } = new Size(24, 24);

        [DisplayName("Image Position")]
        [Description("Position of the image on the button.")]
        public Point ImagePosition { get; set; }

        [DisplayName("Horizontal Text Offset")]
        [Description("Horizontal text offset.")]
        public int HorizontalTextOffset { get; set; } = 0;

        [DisplayName("Horizontal Hotkey Text Offset")]
        [Description("Horizontal hotkey text offset.")]
        public int HorizontalHotkeyTextOffset { get; set; } = 0;

        [DisplayName("Hotkey Text")]
        [Description("Hotkey text.")]
        public string HotkeyText { get; set; } = null;

        /// <summary>
        /// Tracks whether the pointer is over the button; it is set by the MouseEnter and
        /// MouseLeave handlers wired in the constructor.
        /// </summary>
        private bool _isHover = false;

        private readonly Color _disableFontColor = Color.Gray;

        public ToolHoverButton()
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
        }

        private void OnMouseLeave(object a, System.EventArgs b)
        {
            _isHover = false;
        }

        private void OnMouseEnter(object a, System.EventArgs b)
        {
            _isHover = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color color = Enabled && _isHover ? HoverColor : BackColor;
            e.Graphics.Clear(color);

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            TextFormatFlags flags = TextFormatFlags.VerticalCenter;
            // Text and hotkey text share one vertical position, half the height, and differ only
            // in their x offsets. The hotkey text is drawn only when Text is also non-empty.
            if(!string.IsNullOrEmpty(Text))
            {
                Color textColor = Enabled ? ForeColor : _disableFontColor;
                SizeF textSize = e.Graphics.MeasureString(Text, Font);
                Point textPoint = new Point(HorizontalTextOffset, Height / 2);       
            
                TextRenderer.DrawText(e.Graphics, Text, Font, textPoint, textColor, flags);

                if(!string.IsNullOrEmpty(HotkeyText))
                {
                    Point hotkeyPoint = new Point(HorizontalHotkeyTextOffset, Height / 2);
                    TextRenderer.DrawText(e.Graphics, HotkeyText, Font, hotkeyPoint, textColor, flags);           
                }
            }
            if (Image != null)
            {
                // The image is scaled into ImageSize at ImagePosition whatever its own size;
                // ImagePosition defaults to the top-left corner.
                var rect = new Rectangle(ImagePosition, ImageSize);
                e.Graphics.DrawImage(Enabled ? Image : ToolStripRenderer.CreateDisabledImage(Image), rect);
            }
        }
    }
}
