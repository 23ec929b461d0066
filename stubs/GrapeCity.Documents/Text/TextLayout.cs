// Stand-in for GrapeCity.Documents.Text.TextLayout (the maker's document library is not served): runs of formatted
// text broken into lines within MaxWidth. Glyph advances and font metrics come from SixLabors.Fonts; the line
// breaking is a plain greedy word (or character) wrap with tab stops and leading/center/trailing alignment, and the
// layout tells whether its content fits MaxWidth/MaxHeight; a glyph the font lacks comes from the first fallback font
// that has it. Bidi, vertical shaping, justification and ellipsis trimming are not done.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SF = SixLabors.Fonts;

namespace GrapeCity.Documents.Text
{
    public class TabStop
    {
        public TabStop(float position) : this(position, TabStopAlignment.Leading) { }
        public TabStop(float position, TabStopAlignment alignment) { Position = position; Alignment = alignment; }
        public float Position { get; set; }
        public TabStopAlignment Alignment { get; set; }
        public float Offset => Position;
    }

    /// <summary>One code point of the laid out text.</summary>
    public sealed class GlyphInfo
    {
        public int CodePointIndex { get; internal set; }
        public float X { get; internal set; }
        public float Advance { get; internal set; }
        /// <summary>The next glyph on the same line, or null at the line's end.</summary>
        public GlyphInfo NextGlyph { get; internal set; }
        /// <summary>Whether this glyph starts a glyph run.</summary>
        public bool RunStart { get; internal set; }
    }

    /// <summary>A run of glyphs of one format on a line.</summary>
    public sealed class GlyphRun
    {
        internal List<GlyphInfo> Glyphs = new List<GlyphInfo>();
        public TextFormat Format { get; internal set; }
        public Font Font { get; internal set; }
        public bool IsTab { get; internal set; }
        public int Length => Glyphs.Count;
        /// <summary>The index of the run's first code point in the layout's CodePoints, or -1 for an empty run.</summary>
        public int CodePointIndex => Glyphs.Count == 0 ? -1 : Glyphs[0].CodePointIndex;
        public int CodePointCount => Glyphs.Count;
        /// <summary>All code points of the layout (index them from CodePointIndex).</summary>
        public IReadOnlyList<int> CodePoints { get; internal set; }
        public float Offset => Glyphs.Count == 0 ? 0 : Glyphs[0].X;
        public GlyphInfo FirstGlyph => Glyphs[0];
        public GlyphInfo LastGlyph => Glyphs[Glyphs.Count - 1];
        public float Width => Glyphs.Count == 0 ? 0 : Glyphs[Glyphs.Count - 1].X + Glyphs[Glyphs.Count - 1].Advance - Glyphs[0].X;
    }

    public sealed class TextLine
    {
        public GlyphRun[] GlyphRuns { get; internal set; }
        /// <summary>The line's offset across the flow: its top for horizontal text.</summary>
        public float Position { get; internal set; }
        /// <summary>The line's offset along the flow (alignment), from the layout's left.</summary>
        public float Indent { get; internal set; }
        public float Width { get; internal set; }
        public float Height { get; internal set; }
        public float Baseline { get; internal set; }
        /// <summary>The line's first glyph; for an empty line, the position where it starts.</summary>
        public GlyphInfo FirstGlyph => GlyphRuns.FirstOrDefault(r => r.Length > 0)?.FirstGlyph ?? new GlyphInfo { CodePointIndex = StartIndex };
        internal int StartIndex;
    }

    public class TextLayout
    {
        private readonly List<(string Text, TextFormat Format)> _runs = new List<(string, TextFormat)>();
        private int[] _codePoints = new int[0];
        private int[] _charIndex = new int[0];

        public TextLayout(float resolution) { Resolution = resolution; }

        public float Resolution { get; set; }
        public float? MaxWidth { get; set; }
        public float? MaxHeight { get; set; }
        public float MarginLeft { get; set; }
        public float MarginTop { get; set; }
        public float MarginRight { get; set; }
        public float MarginBottom { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public ParagraphAlignment ParagraphAlignment { get; set; }
        public WrapMode WrapMode { get; set; } = WrapMode.WordWrap;
        public TrimmingGranularity TrimmingGranularity { get; set; }
        public int EllipsisCharCode { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public bool RightToLeft { get; set; }
        public float MaxLastLineOverflowFactor { get; set; }
        public bool LastLineIsEndOfParagraph { get; set; }
        public float JustifiedTextExtension { get; set; }
        public float JustifiedSpaceExtension { get; set; }
        public LineBreakingRules LineBreakingRules { get; set; }
        public float? DefaultTabStops { get; set; }
        public IList<TabStop> TabStops { get; set; }
        public FontCollection FontCollection { get; set; }
        /// <summary>Scales every run's font size.</summary>
        public float FontScaleFactor { get; set; } = 1;
        /// <summary>Scales the distance between lines.</summary>
        public float LineSpacingScaleFactor { get; set; } = 1;
        public FontFallbackScope FontFallbackScope { get; set; }
        public TextFormat DefaultFormat { get; } = new TextFormat();
        public bool IsVertical => FlowDirection == FlowDirection.TopToBottom || FlowDirection == FlowDirection.BottomToTop
            || FlowDirection == FlowDirection.VerticalRightToLeft || FlowDirection == FlowDirection.VerticalLeftToRight;

        public List<TextLine> Lines { get; } = new List<TextLine>();
        public float ContentWidth { get; private set; }
        public float ContentHeight { get; private set; }
        public bool ContentWidthFitsInBounds { get; private set; } = true;
        public bool ContentHeightFitsInBounds { get; private set; } = true;
        public int CodePointCount => _codePoints.Length;
        public IReadOnlyList<int> CodePoints => _codePoints;

        public void Append(string text, TextFormat format) => _runs.Add((text ?? string.Empty, format ?? DefaultFormat));
        public void Append(string text) => Append(text, DefaultFormat);

        public void Clear()
        {
            _runs.Clear();
            Lines.Clear();
            _codePoints = new int[0];
            _charIndex = new int[0];
            ContentWidth = ContentHeight = 0;
        }

        /// <summary>Turns code point indices into the matching char indices of the appended text.</summary>
        public void MapCodePointsToCharRange(ref int start, ref int end)
        {
            int total = _runs.Sum(r => r.Text.Length);
            start = start >= _charIndex.Length ? total : _charIndex[start];
            end = end >= _charIndex.Length ? total : _charIndex[end];
        }

        /// <summary>The font a run is drawn with: the format's font, else its name looked up in the layout's fonts.</summary>
        internal Font ResolveFont(TextFormat format)
        {
            if (format.Font != null)
                return format.Font;
            var fonts = FontCollection ?? FontCollection.SystemFonts;
            return fonts.FindFamilyName(format.FontName, format.FontBold, format.FontItalic)
                ?? FontCollection.SystemFonts.FindFamilyName(format.FontName, format.FontBold, format.FontItalic)
                ?? fonts.DefaultFont ?? FontCollection.SystemFonts.DefaultFont;
        }

        /// <summary>The first font that has the code point's glyph: the layout's other fonts, their fallbacks, the
        /// font's linked fonts, then (when the format allows) the EUDC fonts; none when FontFallbackScope is None.</summary>
        private Font FallbackFont(int cp, Font font, TextFormat format)
        {
            if (FontFallbackScope == FontFallbackScope.None)
                return null;
            var candidates = new List<Font>();
            if (FontCollection != null)
            {
                candidates.AddRange(FontCollection);
                candidates.AddRange(FontCollection.GetFallbackFonts());
            }
            candidates.AddRange(font.GetLinkedFonts());
            if (format.AllowFallbackToEudcFonts)
            {
                candidates.AddRange(font.GetEudcFonts());
                if (FontCollection != null)
                    candidates.AddRange(FontCollection.GetEudcFonts());
            }
            return candidates.FirstOrDefault(f => f != font && f.HasGlyph(cp));
        }

        public float EmSize(TextFormat format) => (format.FontSizeInGraphicUnits ? format.FontSize : format.FontSize * Resolution / 72f) * FontScaleFactor;

        public bool PerformLayout(bool recalculateGlyphs = true)
        {
            Lines.Clear();
            // Code points with their format and advance.
            var cps = new List<(int Cp, int Char, TextFormat Format, Font Font)>();
            int charPos = 0;
            foreach (var (text, format) in _runs)
            {
                var font = ResolveFont(format);
                for (int i = 0; i < text.Length; i++)
                {
                    int cp = char.IsSurrogatePair(text, i) ? char.ConvertToUtf32(text, i) : text[i];
                    cps.Add((cp, charPos + i, format, cp < 32 || font == null || font.HasGlyph(cp) ? font : FallbackFont(cp, font, format) ?? font));
                    if (cp > 0xFFFF) i++;
                }
                charPos += text.Length;
            }
            _codePoints = cps.Select(c => c.Cp).ToArray();
            _charIndex = cps.Select(c => c.Char).ToArray();

            float maxWidth = MaxWidth ?? float.MaxValue;
            bool wrap = WrapMode != WrapMode.NoWrap && MaxWidth.HasValue;
            float y = MarginTop;
            int index = 0;
            ContentWidth = 0;
            ContentWidthFitsInBounds = true;
            do
            {
                var line = BuildLine(cps, ref index, maxWidth - MarginLeft - MarginRight, wrap);
                line.Position = y;
                y += line.Height;
                Lines.Add(line);
                ContentWidth = Math.Max(ContentWidth, line.Width);
                if (line.Width > maxWidth + 0.01f)
                    ContentWidthFitsInBounds = false;
            } while (index < cps.Count);
            ContentHeight = y - MarginTop;
            ContentHeightFitsInBounds = !MaxHeight.HasValue || ContentHeight <= MaxHeight.Value + 0.01f;
            foreach (var line in Lines)
            {
                float room = (MaxWidth ?? ContentWidth) - MarginLeft - MarginRight - line.Width;
                line.Indent = MarginLeft + (TextAlignment == TextAlignment.Center ? room / 2 : TextAlignment == TextAlignment.Trailing ? room : 0);
            }
            return true;
        }

        private TextLine BuildLine(List<(int Cp, int Char, TextFormat Format, Font Font)> cps, ref int index, float maxWidth, bool wrap)
        {
            var glyphs = new List<(int Index, float X, float Advance, bool Tab)>();
            float x = 0;
            int lastBreak = -1;
            int start = index;
            while (index < cps.Count)
            {
                var c = cps[index];
                if (c.Cp == '\n' || c.Cp == '\r' || c.Cp == 0x2028)
                {
                    index++;
                    if (c.Cp == '\r' && index < cps.Count && cps[index].Cp == '\n') index++;
                    break;
                }
                float advance;
                bool tab = c.Cp == '\t';
                if (tab)
                    advance = NextTabStop(x) - x;
                else
                    advance = Advance(c.Cp, c.Format, c.Font);
                if (wrap && !tab && x + advance > maxWidth && glyphs.Count > 0 && c.Cp != ' ')
                {
                    if (WrapMode == WrapMode.WordWrap && lastBreak >= 0)
                    {
                        int keep = lastBreak - start + 1;
                        index = lastBreak + 1;
                        glyphs.RemoveRange(keep, glyphs.Count - keep);
                    }
                    break;
                }
                glyphs.Add((index, x, advance, tab));
                x += advance;
                if (c.Cp == ' ' || c.Cp == '-' || c.Cp == '\t' || c.Cp >= 0x2E80)
                    lastBreak = index;
                index++;
            }
            // Trailing spaces do not count in the line's width.
            float width = 0;
            foreach (var g in glyphs)
                if (cps[g.Index].Cp != ' ')
                    width = g.X + g.Advance;

            var runs = new List<GlyphRun>();
            GlyphRun run = null;
            GlyphInfo previous = null;
            foreach (var g in glyphs)
            {
                var c = cps[g.Index];
                bool runStart = run == null || run.Format != c.Format || run.Font != c.Font || run.IsTab || g.Tab;
                if (runStart)
                {
                    run = new GlyphRun { Format = c.Format, Font = c.Font, IsTab = g.Tab, CodePoints = _codePoints };
                    runs.Add(run);
                }
                var glyph = new GlyphInfo { CodePointIndex = g.Index, X = g.X, Advance = g.Advance, RunStart = runStart };
                if (previous != null)
                    previous.NextGlyph = glyph;
                previous = glyph;
                run.Glyphs.Add(glyph);
            }
            var formats = glyphs.Count > 0 ? glyphs.Select(g => (cps[g.Index].Format, cps[g.Index].Font)).Distinct().ToList()
                : new List<(TextFormat, Font)> { (start < cps.Count ? cps[Math.Max(0, Math.Min(start, cps.Count - 1))].Format : _runs.Count > 0 ? _runs[_runs.Count - 1].Format : DefaultFormat, null) };
            float ascent = 0, height = 0;
            foreach (var (format, font0) in formats)
            {
                var font = font0 ?? ResolveFont(format);
                if (font == null) { height = Math.Max(height, EmSize(format) * 1.2f); ascent = Math.Max(ascent, EmSize(format)); continue; }
                float k = EmSize(format) / font.UnitsPerEm;
                ascent = Math.Max(ascent, font.Ascent * k);
                height = Math.Max(height, font.HorizontalLineSpacing * k + format.LineGap);
            }
            return new TextLine { GlyphRuns = runs.ToArray(), Width = width, Height = height * LineSpacingScaleFactor, Baseline = ascent, StartIndex = start };
        }

        private float NextTabStop(float x)
        {
            if (TabStops != null)
                foreach (var t in TabStops)
                    if (t.Position > x + 0.01f)
                        return t.Position;
            float step = DefaultTabStops ?? Resolution / 2;
            return step <= 0 ? x : ((float)Math.Floor(x / step) + 1) * step;
        }

        private float Advance(int cp, TextFormat format, Font font)
        {
            if (font == null)
                return EmSize(format) * 0.5f;
            float em = EmSize(format);
            var size = SF.TextMeasurer.MeasureAdvance(char.ConvertFromUtf32(cp), new SF.TextOptions(font.SixLaborsFont(em)) { Dpi = 72 });
            float advance = size.Width;
            var widths = format.GlyphWidths;
            if (widths == GlyphWidths.HalfWidths) advance /= 2; else if (widths == GlyphWidths.ThirdWidths) advance /= 3; else if (widths == GlyphWidths.QuarterWidths) advance /= 4;
            return advance * format.GlyphAdvanceFactor;
        }
    }
}
