/*
 * Base classes for the preview renderers that turn a style tree into a bitmap. RendererBase sets
 * the preview size from InitialSize scaled to the current DPI, converts report lengths to pixels,
 * and provides drawing helpers that derived renderers combine: a filled rectangle with per-edge
 * borders, padded and aligned text in a clipped box, fonts from a style with the default style as
 * fallback, and brushes from HTML color strings. SetupRendererBase adds a typed Setup hook for
 * configuration before Render.
 */
using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.RenderingTree;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// The default Setup does nothing, so renderers that need no configuration can ignore it.
    /// </summary>
    internal abstract class SetupRendererBase<T0> : RendererBase, ConfigurableRenderer<T0>, IReportItemRenderer
    {
        public SetupRendererBase(StyleValueSet style) : base(style)
        {
        }

        public virtual void Setup(T0 properties)
        {
        }
    }

    internal abstract class RendererBase : IReportItemRenderer
    {
        /// <summary>
        /// Report lengths are converted through twips: one pixel counts as 15 twips at scale 1.
        /// </summary>
        private const int TwipsPerPixel = 15;

        private readonly StyleValueSet _defaultStyle;

        protected System.Drawing.Size PreviewSize { get; }

        protected virtual float ScaleFactor { get; } = 1f;

        protected virtual System.Drawing.Size InitialSize { get; } = new System.Drawing.Size(290, 290);

        /// <summary>
        /// Scaled once, when the type is first used, so it reflects the DPI at that moment.
        /// </summary>
        protected static readonly int DefaultMargin = DpiScaler.ScaleToCurrentDpiX(8);

        public RendererBase(StyleValueSet style)
        {
            _defaultStyle = style;
            // InitialSize is virtual and read here in the base constructor; an override with an
            // auto-property initializer, such as TableRenderer's, already holds its value because
            // derived initializers run before the base constructor.
            PreviewSize = DpiScaler.ScaleToCurrentDpi(InitialSize);
        }

        public abstract Bitmap Render(StyleTree configuration);

        /// <summary>
        /// Fills with the style's background, then draws each edge along the outline; bottom and
        /// right edges lie at position plus height and width. A null style draws nothing.
        /// </summary>
        protected void DrawRectangle(Graphics graphics, StyleValueSet style, int width, int height, System.Drawing.Point position)
        {
            if (style == null)
            {
                return;
            }

            var fillBrush = GetBrush(style.BackgroundColor);

            graphics.FillRectangle(fillBrush, new System.Drawing.Rectangle(position.X, position.Y, width, height));

            //Top border
            DrawBorderEdge(graphics,
                style.TopBorderColor, style.TopBorderStyle, style.TopBorderWidth,
                position.X, position.Y,
                position.X + width, position.Y);

            //Bottom border
            DrawBorderEdge(graphics,
                style.BottomBorderColor, style.BottomBorderStyle, style.BottomBorderWidth,
                position.X, position.Y + height,
                position.X + width, position.Y + height);

            //Left border
            DrawBorderEdge(graphics,
                style.LeftBorderColor, style.LeftBorderStyle, style.LeftBorderWidth,
                position.X, position.Y,
                position.X, position.Y + height);

            //Right border
            DrawBorderEdge(graphics,
                style.RightBorderColor, style.RightBorderStyle, style.RightBorderWidth,
                position.X + width, position.Y,
                position.X + width, position.Y + height);
        }

        protected void RenderText(
            Graphics graphics,
            string text,
            System.Drawing.Rectangle rect,
            Font font,
            Brush brush,
            Padding padding,
            TextAlign textAlign = TextAlign.General,
            VerticalAlign verticalAlign = VerticalAlign.Top)
        {
            var measure = graphics.MeasureString(text, font);

            // A zero width or height means size to the text: that axis becomes the measured size
            // plus one pixel and its padding is ignored. Otherwise padding is removed from the box
            // and its origin shifted inward.
            if (rect.Width == 0)
            {
                rect.Width = (int)measure.Width + 1;
            }
            else
            {
                rect.Width = rect.Width - padding.Left - padding.Right;
                rect.Offset(padding.Left, 0);
            }

            if (rect.Height == 0)
            {
                rect.Height = (int)measure.Height + 1;
            }
            else
            {
                rect.Height = rect.Height - padding.Top - padding.Bottom;
                rect.Offset(0, padding.Top);
            }

            // Clipping to the padded box keeps overflowing text inside the cell; ResetClip at the
            // end leaves no clip, whatever clip was set before the call.
            graphics.SetClip(rect);

            int top = rect.Top;
            switch (verticalAlign)
            {
                case VerticalAlign.Middle:
                    // Example: with a 30-pixel box and 14-pixel text, top moves down by (30 − 14 −
                    // 1) / 2 = 7.
                    top += (int)((rect.Height - measure.Height - 1) / 2);
                    break;
                case VerticalAlign.Bottom:
                    top = (int)(rect.Bottom - measure.Height - 1);
                    break;
            }

            // Text wider than the box falls back to General alignment, so it starts at the left
            // edge and is clipped on the right.
            if (measure.Width > rect.Width)
            {
                textAlign = TextAlign.General;
            }

            switch (textAlign)
            {
                case TextAlign.Center:
                    // Example: left 10, width 100 and text width 40 give x = 10 + 30 − 1 = 39 and
                    // a 41-pixel-wide box.
                    rect = new System.Drawing.Rectangle((int)(rect.Left + (rect.Width - measure.Width) / 2 - 1), top, (int)(measure.Width + 1), (int)(measure.Height + 1));
                    break;
                case TextAlign.Right:
                    rect = new System.Drawing.Rectangle((int)(rect.Right - measure.Width - 1), top, (int)(measure.Width + 1), (int)(measure.Height + 1));
                    break;
                default:
                    rect.Y = top;
                    break;
            }

            graphics.DrawString(text, font, brush, rect);
            graphics.ResetClip();
        }

        protected Font FontFromStyle(StyleValueSet style, float fontSizePx = default)
        {

            // Size comes from the style, or from the default style when style is null; a positive
            // fontSizePx overrides it.
            float fontSize = LengthToPixels(style == null ? _defaultStyle.FontSize : style.FontSize);
            if (fontSizePx > default(float))
            {
                fontSize = fontSizePx;
            }

            // Style names parse case-insensitively; a null style or an unknown name gives Regular.
            if (!Enum.TryParse(style?.FontStyle, true, out FontStyle fontStyle))
            {
                fontStyle = FontStyle.Regular;
            }

            string fontFamily = style == null ? _defaultStyle.FontFamily : style.FontFamily;
            // The family is matched by exact name among installed families, falling back to the
            // default style's family when the requested one is absent.
            var fontFamilyInfo = FontFamily.Families.FirstOrDefault(c => c.Name == fontFamily) ??
                                 FontFamily.Families.FirstOrDefault(f => f.Name == _defaultStyle.FontFamily);
            return new Font(fontFamilyInfo, fontSize, fontStyle, GraphicsUnit.Pixel);
        }

        protected int LengthToPixels(Length length)
        {
            // Example at scale 1: 12pt is 240 twips, and 240 / 15 = 16 pixels before DPI scaling.
            // The division is truncated before scaling, and the result is never below 1.
            return Math.Max(1, DpiScaler.ScaleToCurrentDpiX((int)(length.ToTwips() / (TwipsPerPixel * ScaleFactor))));
        }

        protected Brush GetBrush(string color)
        {
            return new SolidBrush(ColorFromString(color));
        }

        private Color ColorFromString(string htmlColorString)
        {
            return ColorTranslator.FromHtml(htmlColorString);
        }

        private Pen GetPen(string color, string style, Length width)
        {
            if (string.IsNullOrEmpty(color))
            {
                return Pens.Transparent;
            }

            var pen = new Pen(ColorFromString(color), LengthToPixels(width));
            BorderDrawingStyle drawingStyle;
            // Parsing is case-sensitive and its result is not checked; any value other than the
            // four dash styles keeps the pen solid.
            Enum.TryParse(style, false, out drawingStyle);
            switch (drawingStyle)
            {
                case BorderDrawingStyle.Dotted:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case BorderDrawingStyle.Dashed:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case BorderDrawingStyle.DashDot:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case BorderDrawingStyle.DashDotDot:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
            }

            return pen;
        }

        private void DrawBorderEdge(Graphics graphics, 
            string color, string style, Length width,
            int fromX, int fromY, int toX, int toY)
        {
            // An edge is skipped for a missing color or style, a style of None in any case, or
            // zero width.
            if (string.IsNullOrEmpty(color) || string.IsNullOrEmpty(style) ||
                style.Equals("None", StringComparison.InvariantCultureIgnoreCase) || width.IsZero)
            {
                return;
            }

            var pen = GetPen(color, style, width);
            // Double is matched case-sensitively against the enum name and drawn by DrawDoubleLine
            // instead of a single DrawLine.
            if (style == BorderDrawingStyle.Double.ToString())
            {
                GraphicsUnitConverter.DrawDoubleLine(graphics, pen, fromX, fromY, toX, toY);
            }
            else
            {
                graphics.DrawLine(pen, fromX, fromY, toX, toY);
            }
        }
    }
}
