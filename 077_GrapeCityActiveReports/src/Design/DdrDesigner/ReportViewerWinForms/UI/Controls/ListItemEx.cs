/*
 * Represents one owner-drawn entry of a ListBoxEx, made of an optional image, a main text, an
 * optional smaller subtitle and an arbitrary value. The list calls OnMeasureItem and OnDrawItem,
 * and both call LayoutItem, so the measured size and the painted layout come from the same
 * rectangles. Drawing picks colors and a border from the item state. It leaves out the border edge
 * that touches the selected neighbour. The item disposes its image in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ListItemEx : IDisposable
    {
        private object _value;
        /// <summary>
        /// Used both as the image's offset inside its area and as the pen width of the selected
        /// border.
        /// </summary>
        private const int listItemBorderSpacing = 1;
        /// <summary>
        /// Gap kept above the text and to its right; it is also added to the measured item height.
        /// </summary>
        private const int listItemPadding = 2;
        /// <summary>
        /// Used as the image's left and top inset, and as extra text height when there is no
        /// subtitle.
        /// </summary>
        private const int linePaddingRight = 4;
        private readonly string _subText;
        private readonly Image _image;

        public ListItemEx(Image image, string text, object value)
            : this(image, text, string.Empty, value)
        {
        }

        public ListItemEx(Image image, string text, string subtext, object value)
        {
            // The image is scaled to the current DPI once, at construction. A null image stays
            // null, and LayoutItem then reserves no image area.
            _image = image != null ? DpiScaler.ScaleToCurrentDpi(image, image.Size) : null;
            Text = text;
            _subText = subtext;
            _value = value;
        }

        public string Text { get; set; }

        public string SubText => _subText;

        public Image Image => _image;

        public object Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Paints one item into e.Bounds, and returns without drawing when list is null.
        /// </summary>
        internal virtual void OnDrawItem(ListBoxEx list, DrawItemEventArgs e)
        {
            if (list == null)
            {
                return;
            }

            bool isHotLight = (e.State & DrawItemState.HotLight) != 0;
            // A hovered item directly below the selected one (index difference 1) loses its top
            // edge, and one directly above (difference -1) loses its bottom edge. This keeps two
            // outlines from stacking lines between the pair.
            bool topBorder = isHotLight && e.Index - list.SelectedIndex == 1;
            bool bottomBorder = isHotLight && e.Index - list.SelectedIndex == -1;

            Brush background;
            Brush foreground;
            Pen border;
            Rectangle borderRectangle;
            if ((e.State & DrawItemState.HotLight) != 0)
            {
                background = new SolidBrush(list.ControlRendering.Colors.Selected);
                foreground = new SolidBrush(list.ForeColor);
                border = new Pen(list.ControlRendering.Colors.ActiveCaptionStart);
                // The rectangle shrinks by one pixel because DrawRectangle covers Width+1 by
                // Height+1 pixels. Without this, the right and bottom edges would fall outside the
                // item bounds.
                borderRectangle = e.Bounds;
                borderRectangle.Height -= 1;
                borderRectangle.Width -= 1;
            }
            else if ((e.State & DrawItemState.Selected) != 0)
            {
                background = new SolidBrush(list.ControlRendering.Colors.Selected);
                foreground = new SolidBrush(list.ForeColor);
                border = new Pen(list.ControlRendering.Colors.ActiveCaptionStart, listItemBorderSpacing);
                borderRectangle = e.Bounds;
                borderRectangle.Height -= 1;
                borderRectangle.Width -= 1;
            }
            else
            {
                background = new SolidBrush(list.BackColor);
                foreground = new SolidBrush(list.ForeColor);
                border = new Pen(list.ControlRendering.Colors.ActiveCaptionStart);
                // An empty border rectangle marks the plain state, and the border step checks
                // IsEmpty and draws nothing for it.
                borderRectangle = Rectangle.Empty;
            }

            Rectangle imageArea;
            Rectangle textArea;
            Rectangle subTextArea;
            LayoutItem(list, e.Graphics, out imageArea, out textArea, out subTextArea);

            // LayoutItem returns rectangles relative to the item's top-left corner, so they are
            // moved to the item's position in the list before drawing.
            imageArea.Offset(e.Bounds.Location);
            textArea.Offset(e.Bounds.Location);
            subTextArea.Offset(e.Bounds.Location);

            // paint the background
            e.Graphics.FillRectangle(background, e.Bounds);

            // draw image
            if (!imageArea.Size.IsEmpty)
            {
                list.ControlRendering.DrawImage(e.Graphics, _image, imageArea.X + listItemBorderSpacing, imageArea.Y + listItemBorderSpacing);
            }

            // draw text
            list.ControlRendering.DrawString(e.Graphics, Text, list.Font, foreground, textArea);
            // With a subtitle, a separator line runs under the main text and stops 6 pixels short
            // of its right edge. The subtitle is then drawn below it in the list's SubtitleFont.
            if (!subTextArea.Size.IsEmpty)
            {
                list.ControlRendering.DrawEdge(e.Graphics, new Point(textArea.Left, textArea.Bottom), new Point(textArea.Right - 6, textArea.Bottom));
                list.ControlRendering.DrawString(e.Graphics, SubText, list.SubtitleFont, foreground, subTextArea);
            }

            // draw borders
            try
            {
                if (!borderRectangle.IsEmpty)
                {
                    if (topBorder)
                    {
                        DrawRectangleWithoutTopBorder(e.Graphics, border, borderRectangle);
                    }
                    else if (bottomBorder)
                    {
                        DrawRectangleWithoutBottomBorder(e.Graphics, border, borderRectangle);
                    }
                    else
                    {
                        e.Graphics.DrawRectangle(border, borderRectangle);
                    }
                }
            }
            finally
            {
                // The pen is released in finally, so it is disposed even if a border draw call
                // throws.
                border.Dispose();
            }

            // draw focus
            if ((e.State & DrawItemState.Focus) != 0)
            {
                e.DrawFocusRectangle();
            }

            foreground.Dispose();
            background.Dispose();
        }

        /// <summary>
        /// Draws the bottom, left and right edges and leaves the top open. The edges sit at X+Width
        /// and Y+Height, the same extent DrawRectangle would draw.
        /// </summary>
        private static void DrawRectangleWithoutTopBorder(Graphics g, Pen border, Rectangle borderRectangle)
        {
            g.DrawLine(border, borderRectangle.X, borderRectangle.Y + borderRectangle.Height, borderRectangle.X + borderRectangle.Width, borderRectangle.Y + borderRectangle.Height);
            g.DrawLine(border, borderRectangle.X, borderRectangle.Y, borderRectangle.X, borderRectangle.Y + borderRectangle.Height);
            g.DrawLine(border, borderRectangle.X + borderRectangle.Width, borderRectangle.Y, borderRectangle.X + borderRectangle.Width, borderRectangle.Y + borderRectangle.Height);
        }

        /// <summary>
        /// Mirror of the method above: draws the top, left and right edges and leaves the bottom
        /// open.
        /// </summary>
        private static void DrawRectangleWithoutBottomBorder(Graphics g, Pen border, Rectangle borderRectangle)
        {
            g.DrawLine(border, borderRectangle.X, borderRectangle.Y, borderRectangle.X + borderRectangle.Width, borderRectangle.Y);
            g.DrawLine(border, borderRectangle.X, borderRectangle.Y, borderRectangle.X, borderRectangle.Y + borderRectangle.Height);
            g.DrawLine(border, borderRectangle.X + borderRectangle.Width, borderRectangle.Y, borderRectangle.X + borderRectangle.Width, borderRectangle.Y + borderRectangle.Height);
        }

        /// <summary>
        /// Reports the item size from the same layout used for painting. Example with a 16x16
        /// image, text 13 pixels high and no subtitle: the text area ends at 2+17 = 19, so
        /// ItemHeight is 2 + max(16, 19, 0) = 21.
        /// </summary>
        internal virtual void OnMeasureItem(ListBoxEx list, MeasureItemEventArgs e)
        {
            if (list == null)
            {
                return;
            }

            Rectangle imageArea;
            Rectangle textArea;
            Rectangle subTextArea;

            LayoutItem(list, e.Graphics, out imageArea, out textArea, out subTextArea);

            // calculate height
            e.ItemHeight = listItemPadding + Math.Max(imageArea.Height, Math.Max(textArea.Bottom, subTextArea.Bottom));
            e.ItemWidth = Math.Max(textArea.Right, subTextArea.Right);
        }

        /// <summary>
        /// Computes the three areas relative to the item origin. An image sits 4 pixels in from the
        /// top-left. Text starts 6 pixels right of the image's right edge (x=6 with no image, x=26
        /// with a 16-pixel image) and spans the list width minus x and 2 pixels. Longer text is
        /// measured wrapped to that width.
        /// </summary>
        private void LayoutItem(ListBoxEx list, Graphics g, out Rectangle imageRect, out Rectangle textRect, out Rectangle subTextRect)
        {
            // calculate image bounds
            imageRect = Rectangle.Empty;
            if (Image != null)
            {
                imageRect = new Rectangle(linePaddingRight, linePaddingRight, Image.Width, Image.Height);
            }

            // calculate text
            int x = imageRect.Right + 6;
            int width = list.Width;
            // Empty or null text is measured as a single space, so the item still gets one line of
            // height.
            Size textSize = Size.Round(g.MeasureString(string.IsNullOrEmpty(Text) ? " " : Text, list.Font,
                width - (x + listItemPadding), StringFormat.GenericTypographic));
            textRect = new Rectangle(x, listItemPadding, width - (x + listItemPadding), textSize.Height);

            // calculate subtext
            int height;
            if (!string.IsNullOrEmpty(SubText))
            {
                Size subTextSize = Size.Round(g.MeasureString(SubText, list.SubtitleFont, width - (x + listItemPadding), StringFormat.GenericTypographic));
                // The subtitle starts one pixel below the main text and gets 2 extra pixels of
                // height.
                subTextRect = new Rectangle(x, textRect.Bottom + 1, subTextSize.Width, subTextSize.Height + 2);
            }
            else
            {
                subTextRect = Rectangle.Empty;
                // Without a subtitle, the text area gains 4 pixels and is centered vertically
                // against the image, but never above Y=2. For text 13 high beside a 16-high image,
                // Y is max(2, 1) = 2.
                textRect.Height += linePaddingRight;
                height = Math.Max(textSize.Height, imageRect.Height);
                textRect.Y = Math.Max(listItemPadding, (height - textSize.Height) / 2);
            }

            // calculate image y
            height = Math.Max(imageRect.Height, subTextRect.Height + textRect.Height);
            if (imageRect.Height < height)
            {
                imageRect.Y = (height - imageRect.Height) / 2;
            }
        }

        /// <summary>
        /// Returns the main text, so converting the item to a string gives the same label that is
        /// painted.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        public void Dispose()
        {
            _image?.Dispose();
        }
    }
}
