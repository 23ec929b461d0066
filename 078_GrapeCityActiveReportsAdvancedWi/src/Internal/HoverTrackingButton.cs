/*
 * A HoverButton that paints itself, using its own hover flag set by MouseEnter and MouseLeave.
 * OnPaint fills with HoverColor while the button is enabled and hovered, and with BackColor
 * otherwise or when HoverColor is empty. It then centres Image, drawn in full colour only while
 * hovered and as a greyed copy the rest of the time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
    internal class HoverTrackingButton : HoverButton
    {
        bool _isHover = false;

        void OnMouseLeave(object sender, EventArgs e)
        {
            _isHover = false;
        }

        void OnMouseEnter(object sender, EventArgs e)
        {
            _isHover = true;
        }


        public HoverTrackingButton()
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var backColor = Enabled ? (_isHover ?
                ((HoverColor.IsEmpty) ? this.BackColor : HoverColor) : this.BackColor) : this.BackColor;

            e.Graphics.Clear(backColor);

            if (Image != null)
            {
                // The greyed copy is made anew on each paint and disposed right after drawing; the
                // original Image is never disposed here.
                var image = _isHover? Image : ToolStripRenderer.CreateDisabledImage(Image);
                e.Graphics.DrawImage(image, new Rectangle((Width - Image.Width) / 2,
                (Height - Image.Height) / 2,
                Image.Width, Image.Height));
                if (!ReferenceEquals(image, Image))
                    image.Dispose();
            }
        }
    }
}
