/*
 * Holds one owner-drawn entry of a ListBoxEx: an optional image, a main text, an optional subtitle
 * and an arbitrary value. The list sizes a row through OnMeasureItem and paints it through
 * OnDrawItem. Both call LayoutItem, which computes the image, text and subtitle rectangles
 * relative to the item's origin from the list's width and fonts, so measuring and drawing use the
 * same geometry. Drawing picks colors from the item's hot, selected or plain state. A hot row next
 * to the selected row leaves out their shared edge, so only one line separates them. The item
 * keeps the image returned by DpiScaler.ScaleImage and disposes it in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ListItemEx : IDisposable
    {
        private object _value;
        private readonly string _subText;
        /// <summary>
        /// Null when no image was passed; otherwise the scaled image, which LayoutItem measures and
        /// Dispose releases.
        /// </summary>
        private readonly Image _image;

        private const int listItemBorderSpacing = 1;
        private const int listItemPadding = 2;
        /// <summary>
        /// Besides right padding, this value is the image's left and top offset in LayoutItem and
        /// the extra text height added when there is no subtitle.
        /// </summary>
        private const int linePaddingRight = 4;

        /// <summary>
        /// Passes an empty subtitle, so LayoutItem skips the subtitle row and centers the text
        /// vertically against the image instead.
        /// </summary>
        public ListItemEx(Image image, string text, object value)
            : this(image, text, string.Empty, value)
        {
        }

        public ListItemEx(Image image, string text, string subtext, object value)
        {
            if (image != null)
            {
                // Scaling happens once here, so LayoutItem measures the scaled size rather than
                // the size of the image passed in.
                _image = DpiScaler.ScaleImage(image);
            }

            Text = text;
            _subText = subtext;
            _value = value;
        }

        public string Text { get; set; }

        public string SubText
        {
            get { return _subText; }
        }

        public Image Image
        {
            get { return _image; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Draws nothing when list is null. Every brush and pen created below is disposed before
        /// the method returns normally.
        /// </summary>
        internal virtual void OnDrawItem(ListBoxEx list, DrawItemEventArgs e)
        {
            if (list == null)
            {
                return;
            }

            // Example with the selection at index 4: a hot item at index 5 sets isPrevious and
            // drops its top edge, and a hot item at index 3 sets isNext and drops its bottom edge.
            var isPrevious = (e.State & DrawItemState.HotLight) != 0 && e.Index - list.SelectedIndex == 1;
            var isNext = (e.State & DrawItemState.HotLight) != 0 && e.Index - list.SelectedIndex == -1;

            Brush backgroundBrush;
            Brush textBrush;
            Pen borderPen;
            Rectangle borderRectangle;
            // Hot wins over Selected. Both shrink the border by one pixel because DrawRectangle
            // draws one pixel past its width and height; a 100x20 bound gives a 99x19 outline that
            // stays inside e.Bounds.
            if ((e.State & DrawItemState.HotLight) != 0)
            {
                backgroundBrush = new SolidBrush(list.ControlRendering.Colors.Selected);
                textBrush = new SolidBrush(list.ForeColor);
                borderPen = new Pen(list.ControlRendering.Colors.ActiveCaptionStart);
                borderRectangle = e.Bounds;
                borderRectangle.Height -= 1;
                borderRectangle.Width -= 1;
            }
            else if ((e.State & DrawItemState.Selected) != 0)
            {
                backgroundBrush = new SolidBrush(list.ControlRendering.Colors.Selected);
                textBrush = new SolidBrush(list.ForeColor);
                borderPen = new Pen(list.ControlRendering.Colors.ActiveCaptionStart, 1.0f);
                borderRectangle = e.Bounds;
                borderRectangle.Height -= 1;
                borderRectangle.Width -= 1;
            }
            else
            {
                backgroundBrush = new SolidBrush(list.BackColor);
                textBrush = new SolidBrush(list.ForeColor);
                borderPen = new Pen(list.ControlRendering.Colors.ActiveCaptionStart);
                // An empty border rectangle makes the border branch below draw nothing, though a
                // pen is still created and disposed.
                borderRectangle = Rectangle.Empty;
            }

            Rectangle imageBounds;
            Rectangle textBounds;
            Rectangle subtextBounds;

            // LayoutItem returns rectangles relative to (0,0); the offsets move them to the item's
            // place in the list.
            LayoutItem(list, e.Graphics, out imageBounds, out textBounds, out subtextBounds);

            imageBounds.Offset(e.Bounds.Location);
            textBounds.Offset(e.Bounds.Location);
            subtextBounds.Offset(e.Bounds.Location);

            e.Graphics.FillRectangle(backgroundBrush, e.Bounds);

            if (!imageBounds.Size.IsEmpty)
            {
                list.ControlRendering.DrawImage(e.Graphics, _image, imageBounds.X + listItemBorderSpacing,
                    imageBounds.Y + listItemBorderSpacing);
            }

            // The separator under the text stops 6 pixels short of the text's right edge and is
            // drawn only when there is a subtitle.
            list.ControlRendering.DrawString(e.Graphics, Text, list.Font, textBrush, textBounds);
            if (!subtextBounds.Size.IsEmpty)
            {
                list.ControlRendering.DrawEdge(e.Graphics, new Point(textBounds.Left, textBounds.Bottom),
                    new Point(textBounds.Right - 6, textBounds.Bottom));
                list.ControlRendering.DrawString(e.Graphics, SubText, list.SubtitleFont, textBrush, subtextBounds);
            }

            // The pen is released even if drawing the border throws.
            try
            {
                if (!borderRectangle.IsEmpty)
                {
                    if (isPrevious)
                    {
                        DrawRectangleWithoutTopBorder(e.Graphics, borderPen, borderRectangle);
                    }
                    else if (isNext)
                    {
                        DrawRectangleWithoutBottomBorder(e.Graphics, borderPen, borderRectangle);
                    }
                    else
                    {
                        e.Graphics.DrawRectangle(borderPen, borderRectangle);
                    }
                }
            }
            finally
            {
                borderPen.Dispose();
            }
            // The focus rectangle is drawn last so it sits above the background and border.
            if ((e.State & DrawItemState.Focus) != 0)
            {
                e.DrawFocusRectangle();
            }

            textBrush.Dispose();
            backgroundBrush.Dispose();
        }

        /// <summary>
        /// Draws the bottom, left and right edges.
        /// </summary>
        private static void DrawRectangleWithoutTopBorder(Graphics graphics, Pen pen, Rectangle rectangle)
        {
            graphics.DrawLine(pen, rectangle.X, rectangle.Y + rectangle.Height, rectangle.X + rectangle.Width,
                rectangle.Y + rectangle.Height);
            graphics.DrawLine(pen, rectangle.X, rectangle.Y, rectangle.X, rectangle.Y + rectangle.Height);
            graphics.DrawLine(pen, rectangle.X + rectangle.Width, rectangle.Y, rectangle.X + rectangle.Width,
                rectangle.Y + rectangle.Height);
        }

        /// <summary>
        /// Draws the top, left and right edges.
        /// </summary>
        private static void DrawRectangleWithoutBottomBorder(Graphics graphics, Pen pen, Rectangle rectangle)
        {
            graphics.DrawLine(pen, rectangle.X, rectangle.Y, rectangle.X + rectangle.Width, rectangle.Y);
            graphics.DrawLine(pen, rectangle.X, rectangle.Y, rectangle.X, rectangle.Y + rectangle.Height);
            graphics.DrawLine(pen, rectangle.X + rectangle.Width, rectangle.Y, rectangle.X + rectangle.Width,
                rectangle.Y + rectangle.Height);
        }

        /// <summary>
        /// Traced with a 16 px image, 16 px text and no subtitle: text bottom is 2+16+4 = 22, so
        /// height is 2 + max(16, 22) = 24. Width is the farther right edge; with no subtitle it is
        /// the list width minus 2.
        /// </summary>
        internal virtual void OnMeasureItem(ListBoxEx list, MeasureItemEventArgs e)
        {
            if (list == null)
            {
                return;
            }

            Rectangle imageBounds;
            Rectangle textBounds;
            Rectangle subtextBounds;

            LayoutItem(list, e.Graphics, out imageBounds, out textBounds, out subtextBounds);

            e.ItemHeight = (listItemBorderSpacing * 2) +
                           Math.Max(imageBounds.Height, Math.Max(textBounds.Bottom, subtextBounds.Bottom));
            e.ItemWidth = Math.Max(textBounds.Right, subtextBounds.Right);
        }

        /// <summary>
        /// Puts the image at (4,4) when there is one. Text starts at image right + 4 + 2 and fills
        /// the list width less that padding and 2. Example: a 16 px image on a 200 px list gives
        /// image right 20, padding 26 and text width 172. Text is measured with that wrap width to
        /// get its height.
        /// </summary>
        private void LayoutItem(ListBoxEx list, Graphics g, out Rectangle imageBounds, out Rectangle textBounds,
            out Rectangle subtextBounds)
        {
            imageBounds = Rectangle.Empty;

            if (Image != null)
            {
                imageBounds = new Rectangle(linePaddingRight, linePaddingRight, Image.Width, Image.Height);
            }

            var padding = imageBounds.Right + linePaddingRight + listItemPadding;
            var clientWidth = list.Width;

            // Empty text is measured as a space, so the text row still gets one line's height.
            var textSize = Size.Round(g.MeasureString(string.IsNullOrEmpty(Text) ? " " : Text, list.Font,
                clientWidth - (padding + listItemPadding), StringFormat.GenericTypographic));
            textBounds = new Rectangle(padding, listItemPadding, clientWidth - (padding + listItemPadding),
                textSize.Height);

            if (!String.IsNullOrEmpty(SubText))
            {
                var subtextSize = Size.Round(g.MeasureString(SubText, list.SubtitleFont,
                    clientWidth - (padding + listItemPadding), StringFormat.GenericTypographic));
                // The subtitle sits one pixel below the text and gets two extra pixels of height.
                subtextBounds = new Rectangle(padding, textBounds.Bottom + 1, subtextSize.Width, subtextSize.Height + 2);
            }
            else
            {
                subtextBounds = Rectangle.Empty;
                // Without a subtitle, text gets 4 px more height and is centered against the
                // image, at least 2 px from the top. Example: a 32 px image and 16 px text give Y
                // = max(2, 8) = 8.
                textBounds.Height += linePaddingRight;

                var maxHeight = Math.Max(textSize.Height, imageBounds.Height);
                textBounds.Y = Math.Max(listItemPadding, (int)(maxHeight - textSize.Height) / 2);
            }

            // When the image is shorter than the text block, it is re-centered vertically,
            // replacing its Y of 4. Example: image 16 and text 20 give Y = 2.
            var minimumHeight = Math.Max(imageBounds.Height, subtextBounds.Height + textBounds.Height);

            if (imageBounds.Height < minimumHeight)
            {
                imageBounds.Y = (minimumHeight - imageBounds.Height) / 2;
            }
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Releases only the stored image.
        /// </summary>
        public void Dispose()
        {
            if (_image != null)
                _image.Dispose();
        }
    }
}
