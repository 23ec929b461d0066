using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    // Overrides OnPaint method. Draws Button Image greyed out unless the mouse hovers over the button.
    internal class ImageEnablingHoverButton : HoverButton
    {
        private bool _isHover;

        /// <summary>
        /// Called from the MouseLeave event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnMouseLeave(object sender, EventArgs e)
        {
            _isHover = false;
        }

        /// <summary>
        /// Called from the MouseEnter event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnMouseEnter(object sender, EventArgs e)
        {
            _isHover = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageEnablingHoverButton"/> class.
        /// </summary>
        public ImageEnablingHoverButton()
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
        }

        /// <summary>
        /// Paints the background and the centered image.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The hover color applies only while the button is enabled and HoverColor is set;
            // otherwise the normal back color is kept.
            var backColor = (Enabled && _isHover && !HoverColor.IsEmpty)? HoverColor: BackColor;
            e.Graphics.Clear(backColor);

            // The image is centered in the button. It is drawn in full color only while hovered,
            // and a greyed copy is made on every paint otherwise.
            if (Image != null)
                using (var disabledImage = _isHover? null: ToolStripRenderer.CreateDisabledImage(Image))
                    e.Graphics.DrawImage(disabledImage ?? Image,
                        new Rectangle((Width - Image.Width)/2, (Height - Image.Height)/2, Image.Width, Image.Height));
        }
    }
}
