/*
 * Lays out and measures text with GDI+ through an RText object. Each of the three layout methods
 * builds an RText from the text and a GDI font and copies every option from TextLayoutParams onto
 * it. It then formats the text against a GraphicsCache over the calling thread's Graphics and
 * returns the lines with the measured paragraph size. Layout wraps to a width, LayoutShrinkToFit
 * also reports the font size it settled on for a box, and TrimTextLines keeps only the lines
 * inside a clip window. GetLineHeight works from font family metrics alone and never touches the
 * Graphics.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.Drawing;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
    /// <summary>
    /// GDI-specific text layout service.
    /// </summary>
    public sealed class GdiTextLayoutService : ITextLayoutService, ITextLineHeightService
    {
        /// <summary>
        /// Points per inch; GetLineHeight divides a height in points by it to return inches.
        /// </summary>
        internal const float INCHTOPOINT = 72;

        private static readonly string[] EmptyLines = new string[0];

        /// <summary>
        /// Marked ThreadStatic, so each thread lazily creates and keeps its own Graphics; the field
        /// starts null on every new thread, which is why G checks it on every access.
        /// </summary>
        [ThreadStatic]
        private static Graphics? _g;
        /// <summary>
        /// One 1x1 bitmap shared by all threads: it is the surface every per-thread Graphics is
        /// created from, and also the lock held while one is being created.
        /// </summary>
        private static Bitmap? _b = new Bitmap(1, 1);

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static readonly ITextLayoutService Instance = new GdiTextLayoutService();

        private GdiTextLayoutService()
        {
        }

        /// <summary>
        /// Measurement context for the current thread, created on first use from the shared bitmap.
        /// </summary>
        private static Graphics G
        {
            get
            {
                if (_g == null)
                {
                    lock (_b)
                    {
                        _g = Graphics.FromImage(_b);
                    }
                }

                return _g;
            }
        }

        /// <inheritdoc/>
        public TextLayoutResult Layout(string? text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, TextLayoutParams descriptor)
        {
            // Null or empty text returns no lines, a zero size and no logical lines before any
            // font conversion or measuring.
            if (string.IsNullOrEmpty(text))
            {
                return new TextLayoutResult(EmptyLines, SizeF.Empty, null);
            }

            var rtext = new RText(text, font.ToGdi(), Color.Black);

            using var gcache = new GraphicsCache(G);

            // invoke property setters that could change them to start with
            rtext.Alignment = descriptor.HorizontalAlignment;
            rtext.VertAlignment = descriptor.VerticalAlignment;
            rtext.Kinsoku = descriptor.EnableKinsoku;
            rtext.Padding = descriptor.Padding.ToGdiPadding();
            rtext.MultiLine = descriptor.MultiLine;
            rtext.TextJustify = descriptor.TextJustify;
            rtext.VerticalText = descriptor.IsVertical;
            rtext.CharacterSpacing = descriptor.CharacterSpacing;
            rtext.LineSpacing = descriptor.LineSpacing;
            rtext.RightToLeft = descriptor.IsRtl;
            rtext.WrapMode = descriptor.WrapMode;
            rtext.TextAngle = descriptor.TextAngle;

            // Formatting for the given width comes after every setter above and before the lines
            // and size are read from the same RText.
            rtext.FormatText(gcache, width);

            // Logical lines are fetched only for Justify alignment; every other alignment passes
            // null.
            return new TextLayoutResult(
                rtext.GetLines(),
                rtext.GetParagraphSize(gcache, width),
                descriptor.HorizontalAlignment == TextAlignment.Justify ? rtext.GetLogicalLines(0) : null!);
        }

        /// <inheritdoc/>
        public TextLayoutResult LayoutShrinkToFit(string? text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, float height, TextLayoutParams descriptor, out float fontSize)
        {
            // fontSize is set to the requested size first, so the empty-text return still reports
            // a value.
            fontSize = font.Size;
            if (string.IsNullOrEmpty(text))
            {
                return new TextLayoutResult(EmptyLines, SizeF.Empty, null);
            }

            System.Drawing.Font gdiFont = font.ToGdi();

            var rtext = new RText(text, gdiFont, Color.Black);

            using var gcache = new GraphicsCache(G);

            // invoke property setters that could change them to start with
            rtext.Alignment = descriptor.HorizontalAlignment;
            rtext.VertAlignment = descriptor.VerticalAlignment;
            rtext.Kinsoku = descriptor.EnableKinsoku;
            rtext.Padding = descriptor.Padding.ToGdiPadding();
            rtext.MultiLine = descriptor.MultiLine;
            rtext.TextJustify = descriptor.TextJustify;
            rtext.VerticalText = descriptor.IsVertical;
            rtext.CharacterSpacing = descriptor.CharacterSpacing;
            rtext.LineSpacing = descriptor.LineSpacing;
            rtext.RightToLeft = descriptor.IsRtl;
            rtext.WrapMode = descriptor.WrapMode;
            rtext.TextAngle = descriptor.TextAngle;

            // The font that FormatTextShrinkToFit returns for the width and height box supplies
            // the reported size; the lines and paragraph size below come from the same RText.
            var newFont = rtext.FormatTextShrinkToFit(gcache, gdiFont, width, height);
            fontSize = newFont.Size;

            return new TextLayoutResult(
                rtext.GetLines(),
                rtext.GetParagraphSize(gcache, width),
                descriptor.HorizontalAlignment == TextAlignment.Justify ? rtext.GetLogicalLines(0) : null!);
        }

        /// <inheritdoc/>
        public TextLayoutResult TrimTextLines(string? text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, float height, TextLayoutParams descriptor)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new TextLayoutResult(EmptyLines, SizeF.Empty, null);
            }

            var rtext = new RText(text, font.ToGdi(), Color.Black);

            // Only 90 and 270 degrees count as rotated, and then the box is turned: width 100 and
            // height 40 become width 40 and height 100 for formatting.
            var rotated = descriptor.TextAngle == 90 || descriptor.TextAngle == 270;
            if (rotated)
            {
                // Swap width and height if text is rotated
                var tmp = width;
                width = height;
                height = tmp;
            }

            // ClipHeight caps the height only for unrotated text and only when positive. Height
            // 100 with ClipHeight 30 gives 30, and ClipHeight 0 gives 100; rotated text always
            // uses the swapped height.
            var clipHeight = rotated
                ? height
                : (descriptor.ClipHeight > 0)
                    ? Math.Min(height, descriptor.ClipHeight)
                    : height;

            using var gcache = new GraphicsCache(G);

            // invoke property setters that could change them to start with
            rtext.Alignment = descriptor.HorizontalAlignment == TextAlignment.Justify ? descriptor.HorizontalAlignment : TextAlignment.Left;
            rtext.VertAlignment = descriptor.VerticalAlignment;
            rtext.Kinsoku = descriptor.EnableKinsoku;
            rtext.Padding = descriptor.Padding.ToGdiPadding();
            rtext.MultiLine = descriptor.MultiLine;
            rtext.TextJustify = descriptor.TextJustify;
            rtext.VerticalText = descriptor.IsVertical;
            rtext.CharacterSpacing = descriptor.CharacterSpacing;
            rtext.LineSpacing = descriptor.LineSpacing;
            rtext.RightToLeft = descriptor.IsRtl;
            rtext.WrapMode = descriptor.WrapMode;
            rtext.TextAngle = descriptor.TextAngle;

            // Alignment was set above to Left for every request except Justify. ClipStart and
            // clipHeight bound which formatted lines are kept, and this result never carries
            // logical lines.
            rtext.FormatTextAndTrim(gcache, width, descriptor.ClipStart, clipHeight);

            return new TextLayoutResult(
                rtext.GetLines(),
                rtext.GetParagraphSize(gcache, width),
                null);
        }

        /// <inheritdoc/>
        public float GetLineHeight(GrapeCity.ActiveReports.Document.Drawing.Font font)
        {
            System.Drawing.Font f = font.ToGdi();
            var fam = f.FontFamily;
            var dist = fam.GetLineSpacing(f.Style);
            var pointsPerEm = font.SizeInPoints;
            // Line spacing in design units divided by the em height gives a ratio, which is scaled
            // by the size in points and divided by 72 to give inches. For example, spacing 2400
            // over an em of 2000 at 12 pt gives 1.2 × 12 = 14.4 pt, or 0.2 inch.
            return dist / (float)fam.GetEmHeight(f.Style) * pointsPerEm / INCHTOPOINT;
        }
    }
}
