/*
 * Builds the style preview images for the designer. Subclasses implement Render to produce a
 * bitmap for a StyleTree, using DrawRectangle for filled, bordered boxes and RenderText for
 * padded, aligned, clipped text. LengthToPixels converts every model length to device pixels,
 * including font sizes, pen widths and padding, so a ScaleFactor override shrinks all of them
 * together. The default StyleCollection given to the constructor supplies the font size and family
 * when a style is missing or names a font that is not installed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class StylePreviewBase : ItemRenderer
    {
        protected static readonly int DefaultMargin = DpiScaling.Scale(8);
        /// <summary>
        /// Twips per device pixel before DPI scaling. LengthToPixels divides by this value times
        /// ScaleFactor.
        /// </summary>
        private const int TwipsPerPixel = 15;
        private readonly StyleCollection _defaultStyle;

        /// <summary>
        /// Extra divisor on the twips-to-pixel conversion. A value above 1 makes every converted
        /// length smaller.
        /// </summary>
        protected virtual float ScaleFactor { get; } = 1f;

        protected Size PreviewSize { get; set; }

        /// <summary>
        /// The base constructor reads this through the virtual property. Derived property
        /// initializers run before the base constructor, so a subclass override is already in
        /// effect when PreviewSize is set.
        /// </summary>
        protected virtual Size InitialSize { get; } = new Size(290, 290);

        public StylePreviewBase(StyleCollection defaultStyle)
        {
            _defaultStyle = defaultStyle;
            PreviewSize = DpiScaling.Scale(InitialSize);
        }

        public abstract Bitmap Render(StyleTree styleTree);

        /// <summary>
        /// Fills the box with the background color, then draws each edge with its own color, style
        /// and width. The right and bottom edges lie on x + width and y + height, one pixel outside
        /// the filled area. A null style draws nothing.
        /// </summary>
        protected void DrawRectangle(Graphics graphics, StyleCollection style, int width, int height, Point offset)
        {
            if (style == null)
                return;

            var brush = GetBrush(style.BackgroundColor);
            graphics.FillRectangle(brush, new Rectangle(offset.X, offset.Y, width, height));
            DrawBorderEdge(graphics, style.TopBorderColor, style.TopBorderStyle, style.TopBorderWidth, offset.X, offset.Y, offset.X + width, offset.Y);
            DrawBorderEdge(graphics, style.BottomBorderColor, style.BottomBorderStyle, style.BottomBorderWidth, offset.X, offset.Y + height, offset.X + width, offset.Y + height);
            DrawBorderEdge(graphics, style.LeftBorderColor, style.LeftBorderStyle, style.LeftBorderWidth, offset.X, offset.Y, offset.X, offset.Y + height);
            DrawBorderEdge(graphics, style.RightBorderColor, style.RightBorderStyle, style.RightBorderWidth, offset.X + width, offset.Y, offset.X + width, offset.Y + height);
        }

        /// <summary>
        /// A zero width or height means "size to the measured text" and ignores padding on that
        /// axis. Otherwise the padding is cut from the box and the box is shifted inward: width 100
        /// with left and right padding 4 becomes 92, starting 4 pixels in. All drawing is clipped
        /// to that box.
        /// </summary>
        protected void RenderText(Graphics graphics, string text, Rectangle bounds, Font font, Brush brush, Padding padding, TextAlign hAlign = TextAlign.Default, VerticalAlign vAlign = VerticalAlign.Default)
        {
            var sz = graphics.MeasureString(text, font);
            if (bounds.Width == 0)
            {
                bounds.Width = (int)sz.Width + 1;
            }
            else
            {
                bounds.Width -= padding.Left + padding.Right;
                bounds.Offset(padding.Left, 0);
            }

            if (bounds.Height == 0)
            {
                bounds.Height = (int)sz.Height + 1;
            }
            else
            {
                bounds.Height -= padding.Top + padding.Bottom;
                bounds.Offset(0, padding.Top);
            }

            graphics.SetClip(bounds);
            var top = bounds.Top;
            // Top alignment leaves the box top unchanged. For Middle, a box height of 30 and a
            // text height of 15 give top + (30 - 15 - 1) / 2 = top + 7.
            switch (vAlign)
            {
                case VerticalAlign.Middle:
                    top += (int)((bounds.Height - sz.Height - 1) / 2);
                    break;
                case VerticalAlign.Bottom:
                    top = (int)(bounds.Bottom - sz.Height - 1);
                    break;
            }

            // Text wider than the box falls back to left alignment, so its start stays visible and
            // the clip cuts off the end.
            if (sz.Width > bounds.Width)
            {
                hAlign = TextAlign.Default;
            }

            switch (hAlign)
            {
                // Center and Right shrink the box to the measured text, placed inside the original
                // box. For example, a box width of 92 and a text width of 40 give left = box left
                // + 26 - 1.
                case TextAlign.Center:
                    var left = (int)(bounds.Left + ((bounds.Width - sz.Width) / 2) - 1);
                    bounds = new Rectangle(left, top, (int)sz.Width + 1, (int)sz.Height + 1);
                    break;
                case TextAlign.Right:
                    var right = (int)(bounds.Right - sz.Width - 1);
                    bounds = new Rectangle(right, top, (int)sz.Width + 1, (int)sz.Height + 1);
                    break;
                default:
                    // Default keeps the full width, so DrawString wraps long text from the aligned
                    // top down to the original bottom.
                    bounds = new Rectangle(bounds.Left, top, bounds.Width, bounds.Bottom - top);
                    break;
            }

            graphics.DrawString(text, font, brush, bounds);
            graphics.ResetClip();
        }

        /// <summary>
        /// A positive newSize replaces the converted style size as the pixel size. A missing or
        /// unparsable FontStyle gives Regular. The family must match an installed family name
        /// exactly; if none matches, the default style's family is looked up the same way.
        /// </summary>
        protected Font FontFromStyle(StyleCollection style, float newSize = 0f)
        {
            // Example: a 10pt size is 200 twips, and 200 / 15 gives 13 before DPI scaling. With
            // ScaleFactor 1.5 it is 200 / 22.5, truncated to 8. LengthToPixels never returns less
            // than 1.
            float size = LengthToPixels(style == null ? _defaultStyle.FontSize : style.FontSize);
            if (newSize > 0)
            {
                size = newSize;
            }

            if (!Enum.TryParse(style?.FontStyle, true, out FontStyle fontStyle))
                fontStyle = FontStyle.Regular;

            var fontFamilyName = style == null ? _defaultStyle.FontFamily : style.FontFamily;
            var fontFamily = FontFamily.Families.FirstOrDefault(f => f.Name == fontFamilyName) ??
                FontFamily.Families.FirstOrDefault(f => f.Name == _defaultStyle.FontFamily);
            return new Font(fontFamily, size, fontStyle, GraphicsUnit.Pixel);
        }

        // ===== helper methods
        protected int LengthToPixels(Length value) => Math.Max(1, DpiScaling.Scale((int)(value.ToTwips() / (TwipsPerPixel * ScaleFactor))));

        /// <summary>
        /// Creates a new SolidBrush on each call from an HTML color string.
        /// </summary>
        protected Brush GetBrush(string color) => new SolidBrush(ColorFromString(color));
        private Color ColorFromString(string value) => System.Drawing.ColorTranslator.FromHtml(value);

        /// <summary>
        /// An empty color returns the shared transparent pen. Otherwise the style name, parsed
        /// case-sensitively, selects a dash pattern. The four members below change DashStyle, and
        /// every other value keeps a solid line.
        /// </summary>
        private Pen GetPen(string color, string style, Length width)
        {
            if (string.IsNullOrEmpty(color))
                return Pens.Transparent;

            var pen = new Pen(ColorFromString(color), LengthToPixels(width));
            Enum.TryParse(style, false, out BorderDrawingStyle borderStyle);
            switch (borderStyle)
            {
                case BorderDrawingStyle.Dashed:
                    pen.DashStyle = DashStyle.Dash;
                    break;
                case BorderDrawingStyle.Dotted:
                    pen.DashStyle = DashStyle.Dot;
                    break;
                case BorderDrawingStyle.DotDash:
                    pen.DashStyle = DashStyle.DashDot;
                    break;
                case BorderDrawingStyle.DotDotDash:
                    pen.DashStyle = DashStyle.DashDotDot;
                    break;
            }

            return pen;
        }

        /// <summary>
        /// An edge is drawn only when it has a color, a style other than None in any case, and a
        /// nonzero width. Double is matched case-sensitively by enum name and drawn as two lines.
        /// </summary>
        private void DrawBorderEdge(Graphics graphics, string color, string style, Length width, int x1, int y1, int x2, int y2)
        {
            if (!string.IsNullOrEmpty(color) &&
                !string.IsNullOrEmpty(style) &&
                !style.Equals("None", StringComparison.InvariantCultureIgnoreCase) &&
                !width.IsZero)
            {
                var pen = GetPen(color, style, width);
                if (style == BorderDrawingStyle.Double.ToString())
                {
                    GraphicsDrawingExtensions.DrawDoubleLine(graphics, pen, x1, y1, x2, y2);
                }
                else
                {
                    graphics.DrawLine(pen, x1, y1, x2, y2);
                }
            }
        }
    }
}
