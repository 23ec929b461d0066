using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    [Serializable]
    class LinkButton: Button
    {
        #region Constructors 

        /// <summary>
        /// Initializes a new instance of the LinkButton class.
        /// </summary>
        public LinkButton()
        {
        }

        /// <summary>
        /// Initializes a new instance of the LinkButton class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/>.</param>
        /// <param name="context">The streaming context.</param>
        protected LinkButton(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        public string Url { get; set; }

        #region 1 Methods

        /// <summary>
        /// Draws the tool.
        /// </summary>
        /// <param name="graphics">The <see cref="Graphics"/> instance.</param>
        /// <param name="location">The location.</param>
        internal override void Draw(Graphics graphics, PointF location)
        {
            // Same clipping and offset steps as Button.Draw, but with no background fill, so a
            // link shows no checked, pressed or hover shading.
            RectangleF clipRect = ToolBounds;
            clipRect.Offset(location);

            // Checks if this it visible for us!
            if (!graphics.IsVisible(clipRect))
                return;

            var imageRect = ImageBounds;
            var textRect = ButtonTextBounds;

            // Move the bounds to the clip rectangle origin.
            imageRect.Offset(clipRect.Location);
            textRect.Offset(clipRect.Location);
            // Draws the image.
            if (Image != null)
            {
                // Drawn inset two pixels per side into the rectangle, so the image is scaled down.
                // The disabled path draws at full size from the inset corner.
                imageRect.Inflate(-2, -2);
                if (Enabled)
                {
                    graphics.DrawImage(Image, imageRect);
                }
                else
                {
                    System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, Image, (int)imageRect.Left, (int)imageRect.Top, Color.Transparent);
                }
            }
            // Draws the text.
            using (var format = (StringFormat)StringFormat.GenericDefault.Clone())
            {
                format.LineAlignment = ButtonTextLineAlignment;
                format.Alignment = ButtonTextAlignment;
                format.FormatFlags = 0;
                using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
                {
                    // Hover is shown only by underlining the text. A temporary font is built and
                    // disposed on each draw, and the base font must not be null.
                    if (Hover)
                    {
                        using (var font = new Font(Font, FontStyle.Underline))
                            graphics.DrawString(Text, font, brush, textRect, format);
                    }
                    else
                        graphics.DrawString(Text, Font, brush, textRect, format);
                }
            }
        }
        #endregion
    }
}
