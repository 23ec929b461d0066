/*
 * Lays out a string into a list of measured lines and then draws those lines with GDI+ or a GDI
 * text renderer, handling wrapping, tab stops, alignment, rotation, padding, selection
 * highlighting, character spacing and shrink-to-fit. Property setters that affect line breaking
 * clear m_bFormatted through the UpdateWithFormattingClear helpers. FormatText then rebuilds
 * m_lines from TextPiece and TabPiece objects positioned in inches, and records m_outputSize and
 * m_formattedWidth. RenderImpl reformats when the flag is clear or the target width changed,
 * positions each line, and sends it to DrawString, DrawUsingCustomTabs or RenderJustifiedPiece.
 * The shrink-to-fit helpers call FormatText again and again with new fonts until the measured size
 * fits the box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Utility;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text
{
    using WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode;

    /// <summary>
    /// The cached layout in m_lines and m_outputSize is reused while m_bFormatted stays true and
    /// the width matches m_formattedWidth. Setters for colours, line spacing, vertical alignment,
    /// padding and printing assign their field directly and leave the cached layout in place.
    /// </summary>
    public class RText
    {
        /// <summary>
        /// Half-open index range [start, end) into the text after number substitution; FormatText
        /// builds a single run that covers the whole string.
        /// </summary>
        internal class TextRun
        {
            public readonly int start, end;

            public TextRun(int start, int end)
            {
                this.start = start;
                this.end = end;
            }

        }

        /// <summary>
        /// Character range given by a start index and a length; an instance is empty whenever
        /// Length is zero, whatever its Start.
        /// </summary>
        public struct SelectionRange : IComparable
        {
            public static readonly SelectionRange Empty = new SelectionRange(0, 0);

            public readonly int Start;

            public readonly int Length;

            /// <summary>
            /// Inclusive index of the last character: Start 3 with Length 4 gives End 6, and an
            /// empty range gives End = Start - 1.
            /// </summary>
            public int End => this.Start + this.Length - 1;

            public bool IsEmpty => this.Length == 0;

            /// <summary>
            /// Overlap of two inclusive ranges: (2,5) covers 2..6 and (4,10) covers 4..13, so
            /// newMin 4 and newMax 6 give (4,3); disjoint or empty inputs make newMin exceed newMax
            /// and return Empty.
            /// </summary>
            public SelectionRange Intersect(SelectionRange other)
            {
                int newMin = Math.Max(this.Start, other.Start);
                int newMax = Math.Min(this.End, other.End);
                return (newMin > newMax) ? Empty : new SelectionRange(newMin, newMax - newMin + 1);
            }

            ///<exception cref="T:System.ArgumentOutOfRangeException"><paramref name="start"/> or <paramref name="length"/> is negative</exception>
            public SelectionRange(int start, int length)
            {
                // Both checks run before any field is set, so a negative start or length never
                // produces an instance.
                if (start < 0)
                    throw new ArgumentOutOfRangeException(nameof(start));
                if (length < 0)
                    throw new ArgumentOutOfRangeException(nameof(length));
                this.Start = start;
                this.Length = length;
            }

            public override string ToString()
            {
                // Shows the inclusive span, for example "3-6" for Start 3 and Length 4, or "Empty"
                // when the length is zero.
                return (this.Length == 0) ? "Empty" : string.Format(CultureInfo.CurrentUICulture, "{0}-{1}", this.Start, this.End);
            }

            /// <summary>
            /// Orders by Start and then by Length; any argument that is not a SelectionRange, null
            /// included, makes this instance compare as greater.
            /// </summary>
            public int CompareTo(object other1)
            {
                if (!(other1 is SelectionRange))
                {
                    return 1;
                }

                var other = (SelectionRange)other1;

                // Because UpdateWithFormattingClear relies on this comparison, assigning a
                // selection with the same start and length does not invalidate the layout.
                int sc = this.Start.CompareTo(other.Start);
                if (sc == 0)
                {
                    sc = this.Length.CompareTo(other.Length);
                }

                return sc;
            }
        }

        /// <summary>
        /// Default tab interval in the same inch units as the layout x position; goToTab steps to
        /// its multiples and SetTabStops converts it to pixels.
        /// </summary>
        protected const float TabSize = 0.5f;
        /// <summary>
        /// DPI used for both axes instead of the device values whenever Printing is true; see
        /// GetEffectiveDpiX and GetEffectiveDpiY.
        /// </summary>
        private const float PrintingDeviceXAndY = 100f;
        protected float _characterSpacing;
        private float _lineSpacing;
        private float _textAngle;
        private bool _verticalText;
        protected WrapMode _wrapMode = WrapMode.WordWrap;
        protected bool _enableKinsoku = true;
        private const float HeightPadding = 0.999f;
        private const float WidthPadding = 0.999f;
        protected bool _isRightToLeft;
        private bool _isMultiLine = true;
        protected TextAlignment _align;
        private VerticalTextAlignment _vertAlignment;
        protected TextJustify _textJustify;
        private bool _printing;
        private readonly List<TabStop> _tabStops;
        /// <summary>
        /// Divisor that turns padding values, given in points, into the inch units used by layout
        /// and rendering.
        /// </summary>
        private const float INCHTOPOINT = 72.00F;
        /// <summary>
        /// Static cache shared by every instance, mapping a pixel tab size to its array of tab
        /// stops; SetTabStops reads and writes it only inside a lock.
        /// </summary>
        private static readonly Dictionary<float, float[]> __tabStops = new Dictionary<float, float[]>();
        /// <summary>
        /// Reset to Empty whenever Text changes, so ranges computed for the old string are not
        /// applied to the new one.
        /// </summary>
        private SelectionRange _selectionRange = SelectionRange.Empty;
        private Color _selectionBackColor = SystemColors.Highlight;
        private Color _selectionForeColor = SystemColors.HighlightText;

        /// <summary>
        /// When set to false together with a non-justified, wrapping, horizontal layout, FormatText
        /// may keep text up to a line break on one line and RenderImpl draws with NoWrap; see the
        /// sp calculation and the flag choice in RenderImpl.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool MultiParagraphProcessing = true;

        /// <summary>
        /// Set to true at the start of every FormatText call, even one that returns early, and
        /// cleared by setters and by a width change.
        /// </summary>
        public bool m_bFormatted;
        /// <summary>
        /// Width passed to the last FormatText call before any padding was subtracted, so callers
        /// can compare it with the width they are about to pass.
        /// </summary>
        protected float m_formattedWidth;
        /// <summary>
        /// Layout size in inches: Width is the widest line content, Height is the sum of line
        /// heights minus one trailing line spacing.
        /// </summary>
        public SizeF m_outputSize;
        /// <summary>
        /// Stays null until the first layout that gets past the empty-text and zero-width checks;
        /// GetLines, GetBlocks and GetLogicalLines return null in that state.
        /// </summary>
        protected List<Line> m_lines;
        protected PaddingEx _padding = PaddingEx.Empty;
        /// <summary>
        /// Created on first use by NumberSubstitution and then reused for later layouts.
        /// </summary>
        private CultureDigitResolver _digitState;
        /// <summary>
        /// Lower bound in points for shrink-to-fit; the wrap search stores sizes in half points, so
        /// the bound appears there as 4.
        /// </summary>
        protected const float ShrinkToFitMinFontSize = 2f;
        /// <summary>
        /// Used by the shrink-to-fit code both as the smallest area worth fitting and as the height
        /// tolerance for accepting a result.
        /// </summary>
        private const float ShrinkToFitPresicion = 0.027777778f;

        /// <summary>
        /// Decides which branch of DrawString draws the text and whether the selection overlay is
        /// painted.
        /// </summary>
        private readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Text and font must be non-null; with this overload _tabStops stays null, so
        /// HasCustomTabs is false and tabs fall back to the fixed TabSize grid.
        /// </summary>
        public RText(string text, Font font, Color textColor)
        {
            if (text == null)
            {
                throw new ArgumentNullException(nameof(text));
            }
            if (font == null)
            {
                throw new ArgumentNullException(nameof(font));
            }

            _text = text;
            _font = font;
            _textColor = textColor;
        }

        public RText(string text, Font font, Color textColor, IEnumerable<TabStop> tabStops)
            : this(text, font, textColor)
        {
            // A null sequence becomes an empty list, and the items are copied into a new list so
            // later changes to the caller's collection are not seen.
            _tabStops = new List<TabStop>(tabStops ?? Enumerable.Empty<TabStop>());
        }

        public string Text
        {
            get => _text;
            set
            {
                // Unequal text invalidates the layout; the selection is cleared in every case,
                // even when the same string is assigned again.
                UpdateWithFormattingClear(ref _text, value);
                _selectionRange = SelectionRange.Empty;
            }
        }
        private string _text;

        public Font Font
        {
            get => _font;
            // Font is compared by reference, so assigning a different Font object with identical
            // settings still forces a new layout.
            set => UpdateRefWithFormattingClear(ref _font, value);
        }
        private Font _font;

        public int FontIndex
        {
            get => _fontIndex;
            set => UpdateWithFormattingClear(ref _fontIndex, value);
        }
        private int _fontIndex;

        public Color TextColor
        {
            get => _textColor;
            set => _textColor = value;
        }
        private Color _textColor;

        public Color BackColor
        {
            get => _backColor;
            set => _backColor = value;
        }
        private Color _backColor;

        public SelectionRange Selection
        {
            get => this._selectionRange;
            // The selection is part of the layout because FormatText splits it into per-line
            // ranges at its end, so a changed range requires reformatting.
            set => UpdateWithFormattingClear(ref _selectionRange, value);
        }

        public void SetSelectionColors(Color backColor, Color foreColor)
        {
            _selectionBackColor = backColor;
            _selectionForeColor = foreColor;
        }

        public float CharacterSpacing
        {
            get => _characterSpacing;
            set => UpdateWithFormattingClear(ref _characterSpacing, value);
        }

        public float LineSpacing
        {
            get => _lineSpacing;
            set => _lineSpacing = value;
        }

        public bool VerticalText
        {
            get => _verticalText;
            set => UpdateWithFormattingClear(ref _verticalText, value);
        }

        public float TextAngle
        {
            get => _textAngle;
            set
            {
                // Maps any angle into [0, 360): -90 gives (-90 + 360) % 360 = 270, and 450 gives
                // (90 + 360) % 360 = 90.
                float normalizedAngle = (value % 360 + 360) % 360;
                UpdateWithFormattingClear(ref _textAngle, normalizedAngle);
            }
        }

        public WrapMode WrapMode
        {
            get => _wrapMode;
            set => UpdateWithFormattingClear(ref _wrapMode, value);
        }

        public bool Kinsoku
        {
            get => _enableKinsoku;
            set => UpdateWithFormattingClear(ref _enableKinsoku, value);
        }

        public bool RightToLeft
        {
            get => _isRightToLeft;
            set => UpdateWithFormattingClear(ref _isRightToLeft, value);
        }

        public bool MultiLine
        {
            get => _isMultiLine;
            set => UpdateWithFormattingClear(ref _isMultiLine, value);
        }

        public TextAlignment Alignment
        {
            get => _align;
            set => UpdateWithFormattingClear(ref _align, value);
        }

        public VerticalTextAlignment VertAlignment
        {
            get => _vertAlignment;
            set => _vertAlignment = value;
        }

        public TextJustify TextJustify
        {
            get => _textJustify;
            set => UpdateWithFormattingClear(ref _textJustify, value);
        }

        public bool Printing
        {
            get => _printing;
            set => _printing = value;
        }

        public PaddingEx Padding
        {
            get => _padding;
            set => _padding = value;
        }

        /// <summary>
        /// Empties the line list and writes _verticalText directly, bypassing the setter, so
        /// m_bFormatted keeps its current value.
        /// </summary>
        public void ClearRuns()
        {
            if (m_lines != null)
            {
                m_lines.Clear();
            }
            _verticalText = false;
        }

        /// <summary>
        /// Reformats only when the requested width differs from the last one or a setter cleared
        /// the flag, then returns the cached size in inches using the current Font.
        /// </summary>
        public SizeF GetParagraphSize(GraphicsCache cache, float width)
        {
            if (m_formattedWidth != width)
                m_bFormatted = false;

            if (!m_bFormatted)
                FormatText(cache, Font, width);

            return m_outputSize;
        }

        public IEnumerable<Line> GetBlocks()
        {
            // Returns a new list, so the caller can change the list without touching m_lines,
            // although the Line objects in it are shared.
            return m_lines == null ? null : new List<Line>(m_lines);
        }

        public string[] GetLines()
        {
            if (m_lines == null)
                return null;

            var result = new string[m_lines.Count];
            for (int i = 0; i < m_lines.Count; i++)
            {
                // Each visual line's text, with any trailing CR and LF characters removed.
                result[i] = m_lines[i].GetText().TrimEnd('\n', '\r');
            }

            return result;
        }

        /// <summary>
        /// Yields the index of every line that ends a paragraph, meaning the line before each later
        /// paragraph start plus the final line; with paragraph starts at 0, 2 and 3 among five
        /// lines it yields 1, 2 and 4.
        /// </summary>
        public IEnumerable<int> GetLastLinesIndexes()
        {
            if (m_lines == null || m_lines.Count == 0)
                yield break;

            for (int i = 1; i < m_lines.Count; ++i)
            {
                if (m_lines[i].IsParaStart)
                    yield return i - 1;
            }

            yield return m_lines.Count - 1;
        }

        /// <summary>
        /// Joins visual lines back into paragraph strings, starting at visual line clipLineCutoff,
        /// with each paragraph's line break characters removed.
        /// </summary>
        public string[] GetLogicalLines(int clipLineCutoff)
        {
            if (m_lines == null)
            {
                return null;
            }

            int logicalLineCount = 0;
            for (int i = 0; i < m_lines.Count; i++)
            {
                var line = m_lines[i];
                if (line != null && line.IsParaStart)
                {
                    logicalLineCount++;
                }
            }

            if (logicalLineCount == 0)
            {
                logicalLineCount = 1;
            }

            var result = new string[logicalLineCount];
            int logicalLineIndex = 0;
            for (int i = clipLineCutoff; i < m_lines.Count; i++)
            {
                var line = m_lines[i];

                if (line == null)
                {
                    continue;
                }

                var lineText = line.GetText();
                var lineLength = lineText.Length;
                if (lineLength == 0)
                {
                    continue;
                }

                if (i != 0 && line.IsParaStart)
                {
                    logicalLineIndex++;
                }

                // Only one trailing break is removed: a final CR, or a final LF together with a CR
                // before it when the line is longer than two characters, or a lone LF.
                if (lineText[lineLength - 1] == '\r')
                {
                    result[logicalLineIndex] += lineText.Substring(0, lineLength - 1);
                }
                else if (lineText[lineLength - 1] == '\n')
                {
                    if (lineLength > 2 && lineText[lineLength - 2] == '\r')
                    {
                        result[logicalLineIndex] += lineText.Substring(0, lineLength - 2);
                    }
                    else
                    {
                        result[logicalLineIndex] += lineText.Substring(0, lineLength - 1);
                    }
                }
                else
                {
                    result[logicalLineIndex] += lineText;
                }
            }

            return result;
        }

        public Font FormatTextShrinkToFit(GraphicsCache cache, Font initialFont, float docWidth, float docHeight)
        {
            // Delegates with needSubtractPadding set to true.
            return FormatTextShrinkToFit(cache, initialFont, docWidth, docHeight, true);
        }

        public Font FormatTextShrinkToFit(GraphicsCache cache, Font initialFont, float docWidth, float docHeight, bool needSubtractPadding)
        {
            // Padding is converted from points to inches and removed here once; the lambda then
            // calls FormatText with needSubtractPadding false, so it is not subtracted a second
            // time.
            docWidth -= Padding.Horizontal / INCHTOPOINT;
            docHeight -= Padding.Vertical / INCHTOPOINT;

            return ShrinkToFit(fontToFit =>
            {
                // With NoWrap the width limit is lifted, so each trial only reports the natural
                // size; the lambda returns m_outputSize after each trial layout.
                FormatText(cache, fontToFit, _wrapMode != WrapMode.NoWrap ? docWidth : float.MaxValue, false);
                return m_outputSize;
            }, initialFont, docWidth, docHeight, _wrapMode, _isMultiLine);
        }

        public void FormatText(GraphicsCache cache, float docWidth)
        {
            FormatText(cache, Font, docWidth);
        }

        public void FormatTextAndTrim(GraphicsCache cache, float trimWidth, float trimHeight)
        {
            // Calls the internal overload with trimStart 0, meaning no lines are scrolled off
            // above the box.
            FormatTextAndTrim(cache, trimWidth, 0, trimHeight);
        }

        internal void FormatTextAndTrim(GraphicsCache cache, float trimWidth, float trimStart, float trimHeight)
        {
            // A non-positive box empties the lines and reports a formatted, zero-sized result with
            // width 0 instead of running a layout.
            if (trimWidth <= 0 || trimHeight <= 0)
            {
                m_lines?.Clear();
                m_outputSize = SizeF.Empty;
                m_bFormatted = true;
                m_formattedWidth = 0;
                return;
            }

            // The last argument is always true at this point, which turns on the NoWrap character
            // trimming inside add.
            FormatText(cache, Font, trimWidth, true, trimHeight > 0);

            // When everything fits vertically, all lines are kept unchanged.
            if (m_outputSize.Height <= trimHeight)
                return;

            // Start y is the top of the first line relative to the visible window: shifted up by
            // trimStart, down by the top padding, and up by the overflow for Middle (half of it)
            // or Bottom alignment; for example, output 3 in a 2-inch window with Middle alignment
            // starts at -0.5.
            float y = -trimStart + _padding.Top / INCHTOPOINT +
                      (_vertAlignment == VerticalTextAlignment.Top ? 0
                     : _vertAlignment == VerticalTextAlignment.Middle ? -(m_outputSize.Height - trimHeight) / 2
                     : -(m_outputSize.Height - trimHeight));
            List<Line> trimmedLines = new List<Line>();
            for (int index = 0; index < m_lines.Count; index++)
            {
                // A line is kept only if its top plus a quarter of its height lies below the
                // window top, so a line that is mostly scrolled off is dropped.
                var currentHeight = m_lines[index]._lineHeight;
                var texts = currentHeight * 25 / 100;

                // textash is the font's cell ascent in inches, cellAscent / emHeight × size in
                // points / 72; for a ratio of 0.9 at 12 pt that is 0.15 inch, half of which is
                // 0.075.
                var ascrt = this.Font.FontFamily.GetCellAscent(Font.Style);
                var emh = this.Font.FontFamily.GetEmHeight(Font.Style);
                var textash = (float)ascrt / emh * this.Font.SizeInPoints / 72 ;
                var tasts = textash * 50 / 100;
                var isAboveStart = 0 >= y + texts ;
                // A line is also dropped when its top plus half the ascent falls below trimHeight,
                // so a line that shows less than half its glyph height at the bottom is removed.
                var isUnderEnd = trimHeight >= y + tasts ;

                // Both branches move y by the line's height, so the positions of later lines are
                // the same whether or not a line is kept.
                if (isAboveStart || !isUnderEnd)
                {
                    y += currentHeight;
                }
                else
                {
                    y += currentHeight;
                    trimmedLines.Add(m_lines[index]);
                }
            }

            m_lines = trimmedLines;
            // Only the height is clamped to the window; the width stays the untrimmed layout
            // width.
            m_outputSize = new SizeF(m_outputSize.Width, trimHeight < m_outputSize.Height ? trimHeight : m_outputSize.Height);
        }

        protected void FormatText(GraphicsCache cache, Font font, float docWidth)
        {
            // Protected shortcut that lays out with the padding subtracted from docWidth.
            FormatText(cache, font, docWidth, true);
        }

        /// <summary>
        /// Core layout routine that walks the text once and splits it into Line objects; every
        /// coordinate stored in lines and pieces is in inches, while measuring happens in device
        /// pixels.
        /// </summary>
        protected void FormatText(GraphicsCache cache, Font font, float docWidth, bool needSubtractPadding, bool trim = false)
        {
            m_outputSize = SizeF.Empty;
            // The unpadded width is stored before padding is removed, so later width comparisons
            // use the same value the caller passed.
            m_formattedWidth = docWidth;
            m_bFormatted = true;
            if (needSubtractPadding)
            {
                // Padding points become inches here, so docWidth from now on is the usable line
                // width.
                docWidth -= _padding.Horizontal / INCHTOPOINT; //dev/inch
            }

            // nothing to format
            if (string.IsNullOrEmpty(_text))
            {
                return;
            }

            if (docWidth <= 0)
            {
                return;
            }

            // Digits are converted before measuring, and the pieces store the converted text, so
            // rendering draws exactly the characters that were measured.
            string text = NumberSubstitution(_text, cache.StringFormat);
            int textlength = text.Length;

            if (m_lines == null)
            {
                m_lines = new List<Line>();
            }
            else
            {
                m_lines.Clear();
            }

            // start logically in upper left corner
            float x = 0;
            float y = 0;

            // current tab stop
            TabPiece lastTab = null;

            // the area in which we can show text
            SizeF layoutArea = SizeF.Empty;

            var currentLine = new Line();

            // init the current line
            float lineHeight = 0;
            string fragmentText = null;
            int textOffset = 0;

            int characters = 0;
            int currentTextRun = 0;
            // A single run covers the whole text, so the outer while loop loads it once and its
            // body runs a single time for non-empty text.
            IList<TextRun> textRunList = new TextRun[] { new TextRun(0, textlength) };
            TextRun runinfo = null;

            // All pixel-to-inch conversions during layout divide by this value, which is 100 when
            // printing.
            float dpiX = GetEffectiveDpiX(cache);
            float? maxWidth = 0;

            // Records the width of the line being closed in maxWidth before adding a fresh line;
            // the line created at 526 is never added, and the first call replaces it.
            void newLine()
            {
                maxWidth = Math.Max(maxWidth.GetValueOrDefault(), currentLine._contentWidth);
                currentLine = new Line();
                m_lines.Add(currentLine);
            }

            void add(string pieceText, float width, StringFormat stringFormat)
            {
                // Resolves a pending custom tab against the width of the text that follows: Right
                // aligns the text's end to the anchor, Center its middle, and x never moves
                // backwards.
                if (lastTab != null)
                {
                    if (width > 0 && lastTab.Tab != null)
                    {
                        var off = 0f;
                        if (lastTab.Tab.Type == TabType.Right)
                        {
                            off = width;
                        }

                        if (lastTab.Tab.Type == TabType.Center)
                        {
                            off = width / 2;
                        }

                        // Example: anchor 2.0 inches, a right tab, and a 96-pixel piece at 96 DPI
                        // give x = max(x, 2.0 - 1.0) = 1.0, and the tab's width becomes 1.0 minus
                        // its start.
                        x = Math.Max(x, lastTab.Anchor - off / dpiX);
                        lastTab.SetWidth(x - lastTab.X);
                    }

                    lastTab = null;
                }

                // prevent strings outside box if last symbol ended on box edge and nobreak set
                if (trim && _wrapMode == WrapMode.NoWrap && !string.IsNullOrWhiteSpace(pieceText))
                {
                    stringFormat.Trimming = StringTrimming.Character;
                    var trimmedSize = MeasureString(cache, pieceText, font, layoutArea, stringFormat, out var charactersFilled, out var linesFilled);
                    if (linesFilled == 0 || charactersFilled == 0) return;
                    if (pieceText.Length > charactersFilled)
                    {
                        pieceText = pieceText.Substring(0, charactersFilled);
                        width = trimmedSize.Width;
                    }
                }

                // The first piece of a line fixes the line's TextOffset, which is later used to
                // map the overall selection onto the line.
                currentLine.AddPiece(new TextPiece(x, pieceText));
                if (currentLine.GetPieceCount() == 1)
                {
                    currentLine.UpdateTextOffset(textOffset);
                }

                // The measured pixel width is converted to inches to advance the pen.
                x += width / dpiX;
            }

            void addTab(float start, float end, TabStop tab)
            {
                currentLine.AddPiece(lastTab = new TabPiece(start, end, tab));
            }

            // Moves x to the next tab position and adds a TabPiece from the old x to the anchor,
            // returning the anchor.
            float? goToTab(int fromTab, float tabSize)
            {
                var oldX = x;
                // Default grid position is the next multiple of tabSize strictly past x: x 0.7
                // with 0.5 gives (int)(1.2 / 0.5) = 2, so 1.0, and x 1.0 gives 1.5.
                var newX = tabSize * (int)((x + tabSize) / tabSize);
                var offset = LookupNearestTab(fromTab, x);
                if (offset != null)
                {
                    // A custom Left tab moves x straight to its position; Right and Center tabs
                    // only record the anchor, leaving x for add to resolve once the following text
                    // width is known.
                    if (offset.Type == TabType.Left)
                    {
                        x = newX = offset.Position;
                    }
                    else
                    {
                        newX = offset.Position;
                    }
                }
                else
                {
                    x = newX;
                }

                addTab(oldX, newX, offset);
                return newX;
            }

            // add the first line
            newLine();
            currentLine.IsParaStart = true;

            // the font height (size of a line in pixels)
            float fontHeight = font.GetHeight(cache.Graphics);
            int tabCount = 0;
            bool stopFormatting = false;
            while (characters < textlength)
            {
                // On entering a run, the line height in inches is computed from the family's line
                // spacing: spacing 2355 over em height 2048 at 12 pt gives 2355 / 2048 × 12 / 72 ≈
                // 0.192, plus LineSpacing.
                if (characters == 0 || characters >= runinfo.end)
                {
                    runinfo = textRunList[currentTextRun++];

                    // A run with start after end, or ending past the text, is rejected with an
                    // exception.
                    if (runinfo.start > runinfo.end || runinfo.end > textlength)
                    {
                        throw new Exception("Incorrect textrun coordinates");
                    }

                    var family = font.FontFamily;
                    int ls = family.GetLineSpacing(font.Style);
                    float fz = font.SizeInPoints;
                    lineHeight = ls / (float)family.GetEmHeight(font.Style) * (fz / 72.0f);
                    lineHeight += _lineSpacing;
                    textOffset = runinfo.start;
                    fragmentText = text.Substring(runinfo.start, runinfo.end - runinfo.start);
                    characters += runinfo.end - runinfo.start;
                }

                // The cache's format is cloned for each run so the flags set below do not change
                // the shared format.
                using (StringFormat format = (StringFormat)cache.StringFormat.Clone())
                {
                    // create the string format we actually want to use - we don't want any wrapping
                    format.FormatFlags = StringFormatFlags.LineLimit;

                    // no wrap does not accept char wrap and word wrap
                    if (_wrapMode == WrapMode.NoWrap)
                    {
                        format.FormatFlags |= StringFormatFlags.NoWrap;
                    }

                    format.Alignment = StringAlignment.Near;
                    // Near is the zero value, so OR-ing with Center or Far gives exactly that
                    // alignment.
                    switch (Alignment)
                    {
                        case TextAlignment.Center:
                            format.Alignment |= StringAlignment.Center;
                            break;
                        case TextAlignment.Right:
                            format.Alignment |= StringAlignment.Far;
                            break;
                    }

                    // Trailing spaces are measured so that widths include them.
                    format.FormatFlags |= StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces;

                    // Trailing segments that are empty or whitespace are folded into the last
                    // non-blank segment: "ab\ncd\n\n" splits into ab, cd, "", "" and becomes ab
                    // and "cd\n\n".
                    var substrings = fragmentText.Split('\n');
                    var tail = new List<string>(substrings.Length);
                    for (var s = substrings.Length - 1; s >= 0; s--)
                    {
                        var sub = substrings[s];
                        if (!string.IsNullOrWhiteSpace(sub) && s > 0)
                        {
                            if (tail.Count > 0)
                            {
                                substrings = substrings.Take(s).Concat(new[] { substrings[s] + "\n" + string.Join("\n", tail.ToArray()) }).ToArray();
                            }

                            break;
                        }
                        else
                        {
                            // When the scan reaches the first segment, no later segment had
                            // content, so the whole fragment is processed as a single string.
                            if (s == 0)
                            {
                                substrings = new[] { fragmentText };
                                break;
                            }

                            tail.Insert(0, sub);
                        }
                    }

                    for (var i = 0; i < substrings.Length; i++)
                    {
                        var str = substrings[i];
                        // Split removed the separators, so each segment except the last gets its
                        // LF back; an empty last segment ends the loop.
                        if (i < substrings.Length - 1)
                        {
                            str += "\n";
                        }
                        else if (string.IsNullOrEmpty(str))
                        {
                            break;
                        }

                        // Consumes the segment piece by piece; each pass either adds text to the
                        // current line, moves to a tab, or starts a new line.
                        while (str.Length != 0)
                        {
                            switch (_wrapMode)
                            {
                                // CharWrap measures with character trimming, while the other modes
                                // use no trimming.
                                case WrapMode.CharWrap:
                                    // turn off trimming but do use it to measure if the string is too wide
                                    format.Trimming = StringTrimming.Character;
                                    break;
                                default:
                                    format.Trimming = StringTrimming.None;
                                    break;
                            }

                            // create an area to show the text in - limit it with the rect
                            layoutArea.Width = (docWidth - x) * dpiX;
                            layoutArea.Height = fontHeight + 1;

                            // measure the string
                            var bounds = MeasureString(cache, str, font, layoutArea, format, out var charactersFilled, out var linesFilled);
                            // In NoWrap mode with nothing fitting, the text up to the first LF is
                            // measured; if that still fits nothing, it is re-measured in a
                            // 100000-pixel box, and without an LF the whole string is measured in
                            // that box.
                            if (_wrapMode == WrapMode.NoWrap && charactersFilled == 0)
                            {
                                var cutIndex = str.IndexOf('\n');
                                if (cutIndex != -1)
                                {
                                    bounds = MeasureString(cache, str.Substring(0, cutIndex + 1), font, layoutArea, format, out charactersFilled, out linesFilled);
                                    if (charactersFilled == 0)
                                    {
                                        charactersFilled = cutIndex + 1;
                                        var sa = layoutArea;
                                        sa.Width = 100000.0f; // any size
                                        bounds = MeasureString(cache, str.Substring(0, cutIndex + 1), font, sa, format, out charactersFilled, out linesFilled);
                                    }
                                }
                                else
                                {
                                    var sa = layoutArea;
                                    sa.Width = 100000.0f; // any size
                                    bounds = MeasureString(cache, str, font, sa, format, out charactersFilled, out linesFilled);
                                }
                            }

                            // check if we should end this line and go to the next
                            // second check for infinite loop when nothing could be fitted
                            if (charactersFilled == 0 || Math.Abs(x * dpiX - docWidth * cache.DpiX) < 0.00001f
                                || x > docWidth)
                            {
                                // break to the next line, if this isn't the first and we're not at the beginning of a line
                                if (x != 0)
                                {
                                    // A pending LF at the right edge becomes a zero-width piece of
                                    // the current line rather than opening an empty line.
                                    if (str.Substring(0, 1) == "\n")
                                    {
                                        add("\n", 0, format);
                                        str = str.Substring(1);
                                        continue;
                                    }

                                    x = 0;
                                    y += currentLine._lineHeight;
                                    newLine();
                                    tabCount = 0;
                                    continue;
                                }
                            }

                            // Only tabs within the fitted characters are handled in this pass.
                            int tabIer = str.IndexOf('\t', 0, charactersFilled);
                            bool hasTabTo = tabIer >= 0;
                            int eol = str.IndexOfAny(new[] { '\r', '\n' });

                            // In WordWrap mode without kinsoku, when text overflows and the next
                            // character is not a tab, the string is re-measured with character
                            // trimming, and bounds and charactersFilled come from that
                            // measurement.
                            if (_wrapMode == WrapMode.WordWrap && !_enableKinsoku
                                && charactersFilled > 0 && str.Length > charactersFilled && str[charactersFilled] != '\t')
                            {
                                format.Trimming = StringTrimming.Character;
                                bounds = MeasureString(cache, str, font, layoutArea, format, out charactersFilled, out linesFilled);
                            }

                            // Text before the tab is added with its measured width, then the pen
                            // jumps to the tab; the content width becomes the tab anchor,
                            // replacing the accumulated value.
                            if (hasTabTo)
                            {
                                if (tabIer != 0)
                                {
                                    var textBit = str.Substring(0, tabIer);
                                    var textSize = MeasureString(cache, textBit, font, layoutArea, format, out charactersFilled, out linesFilled);
                                    currentLine._lineHeight = Math.Max(currentLine._lineHeight, lineHeight);
                                    add(textBit, textSize.Width, format);
                                    currentLine._contentWidth += textSize.Width / dpiX;
                                }

                                var nextTab = goToTab(tabCount++, TabSize);
                                currentLine._contentWidth = nextTab.GetValueOrDefault();
                                str = str.Substring(tabIer + 1);
                                // textOffset tracks the source index of the next character, so the
                                // first piece of a later line reports the right offset.
                                textOffset += tabIer + 1;
                                // In NoWrap mode, once a tab pushes the pen past the box, the rest
                                // of the segment is added as a zero-width piece and the segment
                                // ends.
                                if (_wrapMode == WrapMode.NoWrap && x >= docWidth)
                                {
                                    add(str, 0, format);
                                    break;
                                }

                                continue;
                            }
                            else
                            {
                                // check if the whole string fits and we didn't have to break early
                                if (charactersFilled >= str.Length && eol == -1)
                                {
                                    currentLine._lineHeight = Math.Max(currentLine._lineHeight, lineHeight);
                                    add(str, bounds.Width, format);
                                    currentLine._contentWidth += bounds.Width / dpiX;
                                    break;
                                }

                                currentLine._contentWidth += bounds.Width / dpiX;
                                int sp;
                                // When all text fits but contains a CR or LF, the break goes at
                                // that character.
                                if (charactersFilled >= str.Length && eol != -1)
                                {
                                    sp = eol;
                                }
                                else
                                {
                                    // With MultiParagraphProcessing off and a non-justified,
                                    // wrapping, horizontal layout, a break that lies beyond the
                                    // fitted part still sets sp to the line break index; otherwise
                                    // sp is the fitted count.
                                    bool singleLineWrap = _align != TextAlignment.Justify && _wrapMode != WrapMode.NoWrap
                                                          && !_verticalText;
                                    sp = (eol >= 0 && charactersFilled < eol && singleLineWrap && !MultiParagraphProcessing)
                                        ? eol
                                        : charactersFilled;
                                }

                                // GetLineBreak receives three flags: kinsoku rules are on when
                                // enabled and not CharWrap (and, in WordWrap mode, when no line
                                // break lies at or before the fitted count), whether the mode is
                                // CharWrap, and whether the current line still has no pieces.
                                var hasWordWrap = _wrapMode != WrapMode.WordWrap || eol < 0 || charactersFilled < eol;
                                var isCharWrap = _wrapMode == WrapMode.CharWrap;
                                sp = LineBreakRules.GetLineBreak(str, sp, hasWordWrap && _enableKinsoku && !isCharWrap, isCharWrap, !currentLine.Pieces.Any());
                                // A zero break on an empty line means the text starts with a
                                // break: one character (or CRLF) becomes a zero-width piece, the
                                // line is flagged, and layout moves to a new line.
                                if (sp == 0 && !currentLine.Pieces.Any())
                                {
                                    currentLine._lineHeight = Math.Max(currentLine._lineHeight, lineHeight);
                                    var ret = str;
                                    if (!string.IsNullOrEmpty(ret))
                                    {
                                        ret = ret.Substring(0, ret.StartsWith("\r\n") ? 2 : 1);
                                    }

                                    add(ret, 0, format);
                                    currentLine.IsParaStart = true;
                                    if (!string.IsNullOrEmpty(str))
                                    {
                                        str = str.Substring(ret.Length, str.Length - ret.Length);
                                        textOffset++;
                                    }
                                    // Single-line mode stops the whole layout at the first break.
                                    if (!_isMultiLine)
                                    {
                                        stopFormatting = true;
                                        break;
                                    }

                                    x = 0;
                                    y += currentLine._lineHeight;
                                    newLine();
                                    tabCount = 0;

                                    if (str.Length != 0)
                                    {
                                        continue;
                                    }

                                    // When the segment is used up, the freshly opened line is also
                                    // flagged as a paragraph start.
                                    currentLine.IsParaStart = true;
                                    break;
                                }
                                else
                                {
                                    // then break before this string
                                    currentLine._lineHeight = Math.Max(currentLine._lineHeight, lineHeight);
                                    // The first sp characters are placed with the width of the
                                    // measured fit; sp 0 adds nothing, and the line still closes.
                                    if (sp > 0)
                                        add(str.Substring(0, sp), bounds.Width, format);

                                    if (!_isMultiLine)
                                    {
                                        stopFormatting = true;
                                        break;
                                    }

                                    x = 0;
                                    y += currentLine._lineHeight;
                                    newLine();
                                    tabCount = 0;

                                    // when the next str was break before with a sp == 0, and the 
                                    // textlength end is '\n', x is always 0
                                    // so the following 'if' is always true, we need to break at this point
                                    // and continue at the next loop - otherwise, we are going to loop infinitely
                                    // by diving by 0
                                    if (sp != 0)
                                    {
                                        // A line that ended on CR or LF makes the new line a
                                        // paragraph start.
                                        char lastSignInLine = str[sp - 1];
                                        if (lastSignInLine == '\r' || lastSignInLine == '\n')
                                        {
                                            currentLine.IsParaStart = true;
                                        }
                                    }

                                    str = str.Substring(sp);
                                    textOffset += sp;
                                    // The segment ends when it is used up or only its restored LF
                                    // remains, since the new line is already open.
                                    if (str.Length == 0 || (str.Length == 1 && str[0] == '\n'))
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        // The stop signal is passed up through the segment loop and the run loop,
                        // so single-line mode leaves every loop.
                        if (stopFormatting)
                        {
                            break;
                        }
                    }
                }

                if (stopFormatting)
                {
                    break;
                }
            }

            // The open line's height is added, then one LineSpacing is removed: three lines of 0.2
            // plus 0.05 spacing give y 0.75 and height 0.70.
            y += currentLine._lineHeight;
            // Determine output size
            m_outputSize.Height = y - _lineSpacing; // last line has no line spacing
            m_outputSize.Width = Math.Max(maxWidth.GetValueOrDefault(), currentLine._contentWidth);

            // Each line receives the part of the selection that overlaps it, made relative to the
            // line: selection (5,10) and a line at offset 8 with 4 characters overlap at (8,4),
            // stored as (0,4).
            if (Selection.IsEmpty)
                return;

            foreach (var line in m_lines)
            {
                var intersection = Selection.Intersect(new SelectionRange(line.TextOffset, line.GetText().Length));
                if (!intersection.IsEmpty)
                    line.UpdateSelection(new SelectionRange(intersection.Start - line.TextOffset, intersection.Length));
            }
        }

        private static RectangleF Scale(RectangleF rc, float scaleX, float scaleY)
        {
            // Converts an inch rectangle to device pixels by scaling position and size on each
            // axis.
            return new RectangleF(rc.X * scaleX, rc.Y * scaleY, rc.Width * scaleX, rc.Height * scaleY);
        }

        public void RenderWithGraphics(Graphics g, RectangleF rect)
        {
            // Wraps the Graphics in a temporary GraphicsCache that is disposed right after
            // rendering.
            using (var cache = new GraphicsCache(g))
                Render(cache, rect);
        }

        public virtual void FormatText(GraphicsCache cache, RectangleF outRect, ref RectangleF outRectDev)
        {
            // For 90 and 270 degrees the lines run along the box's height, so that becomes the
            // layout width; padding is not subtracted because RenderImpl has already deflated the
            // rectangle.
            var checkAngle = TextAngle == 90 || TextAngle == 270;
            FormatText(cache, Font, checkAngle ? outRect.Height : outRect.Width, false);
        }

        private float MeasureTextWidth(GraphicsCache graphicsCache, string text, SizeF area, StringFormat stringFormat)
        {
            // Width only, measured with the current Font.
            return MeasureString(graphicsCache, text, Font, area, stringFormat, out _, out _).Width;
        }

        /// <summary>
        /// True only when the instance was built with a non-empty tab list.
        /// </summary>
        private bool HasCustomTabs => _tabStops?.Count > 0;

        /// <summary>
        /// Skips the first fromTab stops in their original order, then returns the lowest position
        /// at or beyond offset, or null; fromTab is the number of tabs already on the line.
        /// </summary>
        private TabStop LookupNearestTab(int fromTab, float offset)
        {
            if (!HasCustomTabs)
                return null;

            return _tabStops
                .Skip(fromTab)
                .OrderBy(x => x.Position)
                .FirstOrDefault(x => offset <= x.Position);
        }

        /// <summary>
        /// Draws one line piece by piece at its layout X, with widths in pixels, and fills tab
        /// leaders.
        /// </summary>
        private void DrawUsingCustomTabs(GraphicsCache cache, RectangleF textRect, Line line, Brush textBrush, StringFormat stringFormat)
        {
            var g = cache.Graphics;
            float dpiX = GetEffectiveDpiX(cache);
            var pieceCount = line.GetPieceCount();
            var widthfy = new float[pieceCount];
            for (var i = 0; i < pieceCount; i++)
            {
                var piece = line.GetPiece(i);
                // A tab piece initially spans from its start to its anchor.
                if (piece is TabPiece tr)
                {
                    widthfy[i] = (tr.Anchor - tr.X) * dpiX;
                }

                if (piece is TextPiece tp)
                {
                    widthfy[i] = MeasureTextWidth(cache, tp.Text, textRect.Size, stringFormat);
                    // For a text piece that follows a tab piece (from index 2 on), the tab's width
                    // is reset to the gap up to the text's actual start.
                    if (i - 1 > 0 && line.GetPiece(i - 1) is TabPiece ttt && ttt.X < tp.X)
                    {
                        widthfy[i - 1] = (tp.X - ttt.X) * dpiX;
                    }
                }
            }

            float offset = 0;
            // DefaultIfEmpty makes the sum 0 for a line without pieces.
            var totalContentWidth = widthfy.DefaultIfEmpty().Sum();
            switch (Alignment)
            {
                // Center shifts the line only when it fits; Right shifts by the remaining space
                // even when that value is negative.
                case TextAlignment.Center:
                    if (totalContentWidth <= textRect.Width)
                    {
                        offset = (textRect.Width - totalContentWidth) / 2;
                    }

                    break;
                case TextAlignment.Right:
                    offset = textRect.Width - totalContentWidth;
                    break;
            }

            for (var i = 0; i < line.GetPieceCount(); i++)
            {
                var piece = line.GetPiece(i);
                // Piece X in inches is converted to pixels and moved by the alignment offset.
                var area = new RectangleF(textRect.X + offset + piece.X * dpiX, textRect.Y, widthfy[i], textRect.Height);
                if (piece is TextPiece)
                {
                    g.DrawString(piece.Text, Font, textBrush, area, stringFormat);
                }

                if (piece is TabPiece pt && pt.Tab?.LeadingChar != null && area.Width > 0)
                {
                    var leadingChar = pt.Tab.LeadingChar;
                    if (!string.IsNullOrEmpty(leadingChar))
                    {
                        var charWidth = MeasureTextWidth(cache, leadingChar, textRect.Size,
                            stringFormat);
                        // Leaders repeat the character as often as whole copies fit and spread the
                        // remainder between them: 100 pixels with a 12-pixel character gives 8
                        // copies, 4 pixels left, about 0.57 extra per gap.
                        var length = (int)Math.Floor(area.Width / charWidth);
                        if (length > 0)
                        {
                            var space = area.Width - length * charWidth;
                            var dotSpace = length > 1 ? space / (length - 1) : space;
                            var j = 0;
                            var x = area.X;
                            for (; j < length; j++)
                            {
                                g.DrawString(leadingChar, Font, textBrush,
                                    new RectangleF(x, area.Y, charWidth, area.Height), stringFormat);
                                x += charWidth;
                                if (space > 0)
                                {
                                    // The extra gap is capped by the space still left, so the
                                    // leaders never extend past the tab area.
                                    x += Math.Min(dotSpace, space);
                                    space -= dotSpace;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Render(GraphicsCache cache, RectangleF outRect)
        {
            // Public entry point; the drawing is done by the virtual RenderImpl.
            RenderImpl(cache, outRect);
        }

        /// <summary>
        /// Draws the lines into outRect (inches) after an optional layout, then restores the
        /// Graphics transform and clip to their earlier state.
        /// </summary>
        protected virtual void RenderImpl(GraphicsCache cache, RectangleF outRect)
        {
            Graphics g = cache.Graphics;
            // Without the new() Matrix the rendering will fail in some cases
            Matrix savedMatrix = g.Transform.Clone();

            // A different width makes the cached layout stale.
            if (outRect.Width != m_formattedWidth)
            {
                m_bFormatted = false;
            }

            float fDocDpiX = GetEffectiveDpiX(cache);
            float fDocDpiY = GetEffectiveDpiY(cache);

            // Padding is removed in inches, then the rectangle is scaled to device pixels for
            // drawing.
            outRect = DeflateRect(outRect, _padding);
            RectangleF outRectDev = Scale(outRect, fDocDpiX, fDocDpiY);

            bool checkAngle = TextAngle == 90 || TextAngle == 270;

            if (m_bFormatted == false)
            {
                // The layout goes through the virtual hook, which picks the width or the height
                // depending on the angle.
                FormatText(cache, outRect, ref outRectDev);
            }

            if (m_lines == null || m_lines.Count == 0)
            {
                // nothing to show
                return;
            }

            // The device rectangle is one pixel taller, as the comment on the line notes.
            outRectDev.Height += 1f; // rendering problem in FillRectangle

            // create origin x,y
            float originAlignDEV = 0f; // default Bottom Left
            float yAlignDEV = 0;
            float offsetY = 0f; // y movement off isVerticalText to translate
            Region savedClipRegion = null;
            bool clipRegionChanged = false;

            // Overflowing text is clipped to the box only when it is unrotated and aligned other
            // than Top or justified; rotated text gets its own clip below.
            if (m_outputSize.Height > outRect.Height)
            {
                // only clip when the output is too high AND we do a aligned output (default output cannot align)
                if (VertAlignment != VerticalTextAlignment.Top || Alignment == TextAlignment.Justify)
                {
                    if (TextAngle == 0)
                    {
                        savedClipRegion = g.Clip.Clone();
                        var region = new Region(RectangleF.FromLTRB(
                            outRectDev.Left,
                            (float)Math.Floor(outRectDev.Top) - 1,
                            (float)Math.Ceiling(outRectDev.Right) + 1,
                            outRectDev.Bottom));

                        g.IntersectClip(region);
                        clipRegionChanged = true;
                    }
                }
            }

            var saveTransform = (Matrix)null;
            // Rotation saves the clip and transform, clips to the box, and builds a transform that
            // rotates the text about the box corner.
            if (TextAngle != 0)
            {
                // if text angle not 0 handle rotation
                savedClipRegion = g.Clip.Clone();
                saveTransform = g.Transform.Clone();

                var rc = outRectDev;
                g.IntersectClip(rc);
                clipRegionChanged = true;

                var usedX = 0f;
                var usedY = 0f;

                // The used extent is the layout size limited to the box, with the axes swapped for
                // 90 and 270 degrees.
                if (checkAngle)
                {
                    usedX = Math.Min(m_outputSize.Width * fDocDpiX, rc.Height);
                    usedY = Math.Min(m_outputSize.Height * fDocDpiY, rc.Width);
                }
                else
                {
                    usedX = Math.Min(m_outputSize.Width * fDocDpiX, rc.Width);
                    usedY = Math.Min(m_outputSize.Height * fDocDpiY, rc.Height);
                }

                // Returns the left and top of the rotated extent's bounding box in dx and dy2, and
                // its width and height in x3 and d3.
                CalcRectRotation(usedX, usedY, -TextAngle, out var dx, out var dy2, out var x3, out var d3);
                var dd = new PointF(dx, dy2);
                var rp = new[] { rc.Location, rc.Location - new SizeF(dd) };
                // Corner and offset are mapped from world space to page space, and their
                // difference gives the shift in page units.
                g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, rp);
                var drp = rp[0];
                dd = drp - new SizeF(rp[1]);

                // alignment
                if (VertAlignment != VerticalTextAlignment.Top)
                {
                    // align left/top € right/bottom
                    var ca = Math.Cos(TextAngle * Math.PI / 180);
                    var sa = Math.Sin(TextAngle * Math.PI / 180);

                    if (VertAlignment == VerticalTextAlignment.Bottom)
                    {
                        yAlignDEV = outRect.Height * fDocDpiY - d3;
                    }
                    else if (VertAlignment == VerticalTextAlignment.Middle)
                    {
                        yAlignDEV = (outRect.Height * fDocDpiY - d3) / 2;
                    }

                    originAlignDEV = -(float)(yAlignDEV * sa);
                    yAlignDEV = (float)(yAlignDEV * ca);
                }

                // horizontal align
                var originAlignX = 0f;
                // Horizontal alignment uses the rotated width x3; at 180 degrees the right-aligned
                // offset is always used.
                if (Alignment == TextAlignment.Right)
                {
                    originAlignX = rc.Width - x3;
                }
                else if (Alignment == TextAlignment.Center)
                {
                    originAlignX = (rc.Width - x3) / 2;
                }

                if (TextAngle == 180)
                {
                    originAlignX = rc.Width - x3;
                }

                // The alignment offset is mapped as a vector, the difference of two mapped points,
                // so only the scale of the current transform applies.
                var rpp = new[] { new PointF(originAlignX, 0), PointF.Empty };
                g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, rpp);
                rpp[0] -= new SizeF(rpp[1]);

                // The transforms are appended: move the corner to the origin, rotate by the
                // negated angle, then move back, corrected by the bounding-box shift and the
                // alignment.
                g.TranslateTransform(-drp.X, -drp.Y, MatrixOrder.Append);
                g.RotateTransform(-TextAngle, MatrixOrder.Append);
                g.TranslateTransform(drp.X - dd.X + rpp[0].X, drp.Y - dd.Y, MatrixOrder.Append);
            }
            else if (VertAlignment != VerticalTextAlignment.Top)
            {
                if (VertAlignment == VerticalTextAlignment.Bottom)
                {
                    yAlignDEV = (outRect.Height - m_outputSize.Height) * fDocDpiY;
                }
                else if (VertAlignment == VerticalTextAlignment.Middle)
                {
                    yAlignDEV = (outRect.Height - m_outputSize.Height) * fDocDpiY / 2;
                }
            }

            // The cache format is cloned and its flags replaced: vertical direction, NoWrap, or
            // the MultiParagraphProcessing rule.
            StringFormat stringFormat = (StringFormat)cache.StringFormat.Clone();
            SetTabStops(cache, stringFormat);
            if (_verticalText)
            {
                stringFormat.FormatFlags = StringFormatFlags.DirectionVertical;
            }
            else if (_wrapMode == WrapMode.NoWrap)
            {
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            }
            else
            {
                bool useCharRange = _align != TextAlignment.Justify;
                stringFormat.FormatFlags = useCharRange && !MultiParagraphProcessing ? StringFormatFlags.NoWrap : 0;
            }

            // start at top left, point to where output begins
            RectangleF locationRect = RectangleF.Empty;
            // The first line's top in pixels, including the vertical alignment offset.
            locationRect.Y = outRectDev.Top + yAlignDEV + offsetY;

            // backColorBrush is built from TextColor and draws the glyphs; backgroundBrush is
            // built from BackColor and fills the line backgrounds.
            Brush backColorBrush = new SolidBrush(TextColor);
            Brush backgroundBrush = new SolidBrush(BackColor);

            Font font = Font;
            float fontHeight = font.GetHeight(cache.Graphics);
            float emHeight = font.FontFamily.GetEmHeight(font.Style);
            // The font's line spacing in pixels, fontHeight / emHeight × family line spacing; the
            // line box uses the larger of this and fontHeight.
            float fontLogicalLineSpacing = fontHeight / emHeight * font.FontFamily.GetLineSpacing(font.Style);

            //output lines
            for (int i = 0; i < m_lines.Count; i++)
            {
                var line = m_lines[i];
                var text = line.GetText();
                string trimmedText = text.TrimEnd();
                float maxLocationY = (float)outRect.Bottom * fDocDpiY;
                // Stops once a line's top is below the bottom of the deflated box.
                if (locationRect.Y > maxLocationY)
                    break;

                locationRect.X = (float)outRectDev.Left + originAlignDEV;

                // For 90 and 270 degrees the line box is a square with the side equal to the box
                // height.
                if (checkAngle)
                {
                    locationRect.Height = outRectDev.Height;
                    locationRect.Width = locationRect.Height;
                }
                else
                {
                    locationRect.Width = outRectDev.Width;
                    locationRect.Height = Math.Max(fontLogicalLineSpacing, fontHeight);
                }

                // The last visible line's box is cut so it ends a pixel below the box bottom.
                if (locationRect.Bottom > maxLocationY)
                    locationRect.Height = (maxLocationY - locationRect.Y) + 1;

                // These settings are changed on the shared format and carry over to later lines.
                if (Alignment == TextAlignment.Right)
                {
                    bool flag = !_isRightToLeft;
                    stringFormat.Alignment = flag ? StringAlignment.Far : StringAlignment.Near;
                    stringFormat.FormatFlags |= StringFormatFlags.FitBlackBox;
                }
                else if (_isRightToLeft)
                {
                    stringFormat.Alignment = StringAlignment.Far;
                }
                if (_isRightToLeft)
                    stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

                // The line box is snapped to whole pixels: the left is rounded, the top truncated,
                // and width and height rounded up.
                var r = new Rectangle(
                    (int)(locationRect.Left + 0.5f),
                    (int)locationRect.Top,
                    (int)(locationRect.Width + 0.999f),
                    (int)(locationRect.Height + 0.999f));

                // True for the final line of a paragraph, unless justify with DistributeAllLines
                // is set, in which case every line is stretched.
                var isLastLine = IsLastLineInParagraph(i) &&
                                 !(Alignment == TextAlignment.Justify &&
                                   TextJustify == TextJustify.DistributeAllLines);
                // With custom tabs every alignment goes through DrawUsingCustomTabs, with NoClip
                // and character trimming on a copy of the format.
                if (HasCustomTabs)
                {
                    if (BackColor != Color.Transparent)
                    {
                        g.FillRectangle(backgroundBrush, r);
                    }

                    var sf = (StringFormat)stringFormat.Clone();
                    sf.FormatFlags |= StringFormatFlags.NoClip;
                    sf.Trimming = StringTrimming.Character;
                    using (sf)
                    {
                        DrawUsingCustomTabs(cache, r, line, backColorBrush, sf);
                    }
                }
                else if (Alignment == TextAlignment.Left || Alignment == TextAlignment.Justify && (isLastLine || TextAngle != 0 && TextAngle != 180))
                {
                    if (_isRightToLeft)
                    {
                        stringFormat.Alignment = StringAlignment.Near;
                        stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    }
                    if (BackColor != Color.Transparent)
                    {
                        g.FillRectangle(backgroundBrush, r);
                    }

                    DrawString(cache, text, Font, backColorBrush, r, stringFormat, Justify.None, line.Selection);
                }
                else if (Alignment == TextAlignment.Right)
                {
                    stringFormat.Dispose();
                    // Right alignment starts from a typographic format carrying the cache's digit
                    // substitution, tab stops and hotkey setting.
                    stringFormat = TuneStringFormat(StringFormatFactory.GetGenericTypographic(), cache.StringFormat);
                    SetTabStops(cache, stringFormat);

                    if (TextAngle == 0 || TextAngle == 180)
                        stringFormat.Alignment = StringAlignment.Far;
                    else
                        stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.FormatFlags = 0x0;
                    stringFormat.FormatFlags |= StringFormatFlags.FitBlackBox;


                    if (_isRightToLeft)
                        stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

                    if (_wrapMode == WrapMode.NoWrap)
                        stringFormat.FormatFlags |= StringFormatFlags.NoWrap;

                    if (TextAngle != 0 && TextAngle != 180)
                    {
                        if (BackColor != Color.Transparent)
                        {
                            g.FillRectangle(backgroundBrush, r);
                        }

                        DrawString(cache, trimmedText, Font, backColorBrush, r, stringFormat, Justify.None, line.Selection);
                    }
                    else
                    {
                        // Unrotated NoWrap text wider than the box is measured and clipped to the
                        // box, adding a clip only if none was set earlier.
                        if (_wrapMode == WrapMode.NoWrap)
                        {
                            var saveLocationRectWidth = locationRect.Width;
                            locationRect.Width = 100000f;

                            RectangleF strSize = RectangleF.Empty;

                            if (trimmedText.Length > 0)
                            {
                                var ranges = new[]
                                {
                                    new CharacterRange(0, trimmedText.Length)
                                };
                                stringFormat.SetMeasurableCharacterRanges(ranges);
                                strSize = g.MeasureCharacterRanges(trimmedText, Font, locationRect, stringFormat)[0].GetBounds(g);
                            }

                            if (strSize.Width > outRectDev.Width)
                            {
                                if (!clipRegionChanged)
                                {
                                    savedClipRegion = g.Clip.Clone();
                                    var clipRegion = new Region(outRectDev);
                                    g.IntersectClip(clipRegion);
                                    clipRegionChanged = true;
                                }

                                var x3 = outRectDev.Right;
                                locationRect.X = x3 - strSize.Width + 1;
                                locationRect.Width = strSize.Width + 1;
                            }
                            else
                            {
                                locationRect.Width = saveLocationRectWidth;
                            }
                        }
                    }

                    if (trimmedText.Length != 0)
                    {
                        // The background is filled only under the line content, which ends at the
                        // right edge of the box.
                        var strR = (RectangleF)r;
                        // align end of string with end of box
                        strR.X = outRectDev.Left + originAlignDEV + outRectDev.Width - line._contentWidth * fDocDpiX;
                        strR.Width = line._contentWidth * fDocDpiX - 0.999f;
                        if (BackColor != Color.Transparent)
                        {
                            g.FillRectangle(backgroundBrush, strR);
                        }
                        DrawString(cache, trimmedText, Font, backColorBrush, r, stringFormat, Justify.None, line.Selection);
                    }
                }
                else if (Alignment == TextAlignment.Center)
                {
                    stringFormat.Dispose();
                    stringFormat = TuneStringFormat(StringFormatFactory.GetGenericTypographic(), cache.StringFormat);
                    SetTabStops(cache, stringFormat);

                    stringFormat.Alignment = StringAlignment.Near;

                    // Center uses NoWrap only for horizontal NoWrap text, and switches to Far
                    // alignment for right-to-left text.
                    stringFormat.FormatFlags = (_wrapMode == WrapMode.NoWrap) && !_verticalText ? StringFormatFlags.NoWrap : 0;

                    if (_isRightToLeft)
                    {
                        stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                        stringFormat.Alignment = StringAlignment.Far;
                    }

                    if (TextAngle != 0 && TextAngle != 180)
                    {
                        if (BackColor != Color.Transparent)
                        {
                            g.FillRectangle(backgroundBrush, r);
                        }

                        DrawString(cache, trimmedText, Font, backColorBrush, r, stringFormat, Justify.None, line.Selection);
                    }
                    else
                    {
                        if (trimmedText.Length != 0)
                        {
                            // Unrotated, non-empty centered lines are drawn with Center alignment
                            // inside the whole line box.
                            stringFormat.Alignment = StringAlignment.Center;
                            if (BackColor != Color.Transparent)
                            {
                                g.FillRectangle(backgroundBrush, r);
                            }

                            DrawString(cache, trimmedText, Font, backColorBrush, r, stringFormat, Justify.None, line.Selection);
                        }
                    }
                }
                else if (Alignment == TextAlignment.Justify)
                {
                    // Justified lines that are not paragraph ends are stretched by
                    // RenderJustifiedPiece, which also passes back the pixel box it used.
                    RenderJustifiedPiece(cache, line, outRectDev, locationRect, backgroundBrush, backColorBrush, ref r);
                }

                // Moves down by the laid-out line height, not the font-based box height.
                locationRect.Y += line._lineHeight * fDocDpiY; // to next line
            }

            stringFormat.Dispose();
            backColorBrush.Dispose();
            backgroundBrush.Dispose();

            // The clip is restored, then for rotation the transform and clip as well, and finally
            // the transform cloned at the start.
            if (clipRegionChanged)
            {
                g.Clip = savedClipRegion;
            }

            if (TextAngle != 0)
            {
                g.Transform = saveTransform;
                g.Clip = savedClipRegion;
            }

            g.Transform = savedMatrix;
        }

        /// <summary>
        /// Copies digit substitution, tab stops and hotkey prefix from settingsFormat onto
        /// formatToTune and returns the same object.
        /// </summary>
        private static StringFormat TuneStringFormat(StringFormat formatToTune, StringFormat settingsFormat)
        {
            formatToTune.SetDigitSubstitution(settingsFormat.DigitSubstitutionLanguage, settingsFormat.DigitSubstitutionMethod);
            var tabStops = settingsFormat.GetTabStops(out var firstTabOffset);
            formatToTune.SetTabStops(firstTabOffset, tabStops);
            formatToTune.HotkeyPrefix = settingsFormat.HotkeyPrefix;

            return formatToTune;
        }

        #region helpers

        /// <summary>
        /// Stores the value and clears the layout only when CompareTo reports a change, so
        /// assigning the current value costs nothing.
        /// </summary>
        private void UpdateWithFormattingClear<T>(ref T member, T value)
            where T : IComparable
        {
            if (member.CompareTo(value) != 0)
            {
                member = value;
                m_bFormatted = false;
            }
        }

        /// <summary>
        /// Reference comparison, used for members such as Font that do not implement IComparable.
        /// </summary>
        private void UpdateRefWithFormattingClear<T>(ref T member, T value)
        {
            if (!ReferenceEquals(member, value))
            {
                member = value;
                m_bFormatted = false;
            }
        }

        /// <summary>
        /// Character spacing is snapped down to 1/96 steps, then converted to whole pixels: 0.03 at
        /// 96 DPI gives floor(2.88) / 96 = 2 / 96, then 2 pixels; at the printing DPI 100 it gives
        /// floor(2.08) = 2.
        /// </summary>
        private float GetLogicalCharacterSpacing(GraphicsCache cache, float characterSpacing)
        {
            characterSpacing = (float)Math.Floor(characterSpacing * 96) / 96;
            float logicalDpiX = _printing ? PrintingDeviceXAndY : cache.DpiX;
            return (float)Math.Floor(characterSpacing * logicalDpiX);
        }

        private SizeF MeasureString(GraphicsCache cache, string text, Font font, SizeF layoutArea,
            StringFormat stringFormat, out int charactersFilled, out int linesFilled)
        {
            var noIvsLength = text.Length;
            // With a bounded width, a single trailing LF is dropped before measuring, so
            // charactersFilled never counts it.
            string measurableText = layoutArea.Width < 999999 && noIvsLength > 1 && text[noIvsLength - 1] == '\n' ? text.Substring(0, noIvsLength - 1) : text;

            // Surrogate pairs that IsIvs flags are removed before GDI+ measures the text,
            // and charactersFilled is mapped back to the original indexing afterwards.
            var ivsCharpositions = RemoveIvsCharacters(measurableText, out var noIVSText);

            charactersFilled = 0;
            SizeF size;
            // Without character spacing, or for empty text, plain GDI+ measurement is enough.
            if (_characterSpacing == 0 || text.Length == 0)
            {
                size = cache.Graphics.MeasureString(noIVSText, font, layoutArea, stringFormat, out charactersFilled, out linesFilled);
            }
            else
            {
                size = MeasureStringWithCharSpacing(cache, noIVSText, font, layoutArea, stringFormat,
                    _characterSpacing, out charactersFilled, out linesFilled);
            }

            // Converts the fitted count from the stripped text back to indexes in the original
            // text.
            charactersFilled = IncludeFittedIvsChars(charactersFilled, ivsCharpositions);

            return size;
        }

        /// <summary>
        /// Adds 2 for every removed pair whose start is not past the fitted count: "A", a pair at
        /// 1, "B" measures as "AB", and a fitted count of 2 becomes 4.
        /// </summary>
        private int IncludeFittedIvsChars(int characterFilled, List<int> ivsCharpositions)
        {
            var charFilled = characterFilled;
            for (var i = 0; i<ivsCharpositions.Count; i += 2)
            {
                if (ivsCharpositions[i] > charFilled)
                {
                    return charFilled;
                }
                charFilled = charFilled + 2;
            }
            return charFilled;
        }

        /// <summary>
        /// Removes each IVS pair from a copy of the text, shifting by the number of indexes already
        /// recorded (two per pair), and returns both indexes of every pair.
        /// </summary>
        private List<int> RemoveIvsCharacters(string text, out string noIvs)
        {
            var ivsCharpositions = new List<int>();
            noIvs =text;
            for (var i = 0; i< text.Length; ++i)
            {
                if (Char.IsSurrogatePair(text, i))
                {
                    if (StringExtensions.IsIvs(text, i))
                    {
                        noIvs = noIvs.Remove(i - ivsCharpositions.Count, 2);
                        ivsCharpositions.Add(i);
                        ivsCharpositions.Add(i + 1);
                    }
                    // Skips the low half of any surrogate pair, whether or not it was removed.
                    ++i;
                }
            }

            return ivsCharpositions;
        }


        /// <summary>
        /// Repeatedly measures, trims to the fitted part, adds spacing pixels, and removes one
        /// character (two for a surrogate pair) until the width fits layoutArea.
        /// </summary>
        private SizeF MeasureStringWithCharSpacing(GraphicsCache cache, string text, Font font,
            SizeF layoutArea, StringFormat stringFormat, float characterSpacing, out int charactersFilled, out int linesFilled)
        {
            SizeF size = SizeF.Empty;

            charactersFilled = 0;
            linesFilled = 0;
            var measurableText = text;

            // Measuring uses a generic default format copied from the caller's alignment, flags,
            // line alignment and trimming, and it is disposed after the loop.
            var mStringFormat = TuneStringFormat(StringFormatFactory.GetGenericDefault(), stringFormat);
            mStringFormat.Alignment = stringFormat.Alignment;
            mStringFormat.FormatFlags = stringFormat.FormatFlags;
            mStringFormat.LineAlignment = stringFormat.LineAlignment;
            mStringFormat.Trimming = stringFormat.Trimming;

            while (measurableText.Length > 0)
            {
                size = cache.Graphics.MeasureString(measurableText, font, layoutArea, mStringFormat, out charactersFilled, out linesFilled);

                // charactersFilled sometimes prints the '\n' character, so we need to remove it
                if (charactersFilled < measurableText.Length)
                {
                    measurableText = measurableText.Substring(0, charactersFilled);
                }

                // check for carriage return character and also trim measurable from it if used
                if (measurableText.EndsWith("\n"))
                {
                    // text now holds the fitted part with its LF, which the NoWrap result below
                    // reports as fitted.
                    text = measurableText;
                    measurableText = measurableText.Substring(0, measurableText.Length - 1);
                    size = cache.Graphics.MeasureString(measurableText, font, layoutArea, mStringFormat);
                }

                // MeasureStringWidth to real
                string trimmedText = measurableText.TrimEnd();
                // Spacing is added for the text without trailing whitespace, one gap between each
                // pair of text elements.
                size.Width += MeasureCharacterSpacing(cache, trimmedText, characterSpacing);

                // can we ready chop down a char?
                if (size.Width <= layoutArea.Width)
                {
                    break;
                }

                // chop one character
                if (measurableText.Length > 0)
                {
                    measurableText = measurableText.Substring(0, measurableText.Length -
                                                               (NativeDigitConverter.IsLowSurrogate(measurableText[measurableText.Length - 1]) &&
                                                               measurableText.Length > 1 &&
                                                               NativeDigitConverter.IsHighSurrogate(measurableText[measurableText.Length - 2]) ? 2 : 1));
                }
            }

            mStringFormat.Dispose();

            // With NoWrap the fitted count is reported as the full text length.
            if ((stringFormat.FormatFlags & StringFormatFlags.NoWrap) == StringFormatFlags.NoWrap)
            {
                charactersFilled = text.Length;
            }

            return size;
        }


        protected float MeasureCharacterSpacing(GraphicsCache cache, string text, float characterSpacing)
        {
            // Pixel spacing times the number of gaps: spacing 2 pixels for "abc" gives 4.
            return GetLogicalCharacterSpacing(cache, characterSpacing) * GetCharSpaceCount(text);
        }

        /// <summary>
        /// Counts text elements with LF removed, so a base letter with combining marks counts as
        /// one place.
        /// </summary>
        private static int GetCharPlaces(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0;
            text = text.Replace("\n", "");
            return StringInfo.ParseCombiningCharacters(text).Length;
        }

        /// <summary>
        /// The number of gaps between places, never negative: "abc" gives 2 and empty text gives 0.
        /// </summary>
        private static int GetCharSpaceCount(string text)
        {
            int retval = GetCharPlaces(text);
            if (retval > 0)
                retval--;

            return retval;
        }

        protected static float AlignValue(float value, float dpi)
        {
            // Snaps a value down to the device pixel grid: 1.237 at 96 DPI gives floor(118.75) /
            // 96 ≈ 1.229.
            return (float)Math.Floor(value * dpi) / dpi;
        }

        internal void SetTabStops(GraphicsCache cache, StringFormat sf)
        {
            // Ten equal stops of TabSize inches in pixels (48 at 96 DPI) are cached per size; the
            // lock protects the static dictionary and the array passed to the format.
            var tabSize = TabSize * GetEffectiveDpiX(cache);
            lock (__tabStops)
            {
                if (!__tabStops.TryGetValue(tabSize, out var stops))
                {
                    stops = new float[10];
                    for (int i = 0; i < stops.Length; i++)
                    {
                        stops[i] = tabSize;
                    }

                    __tabStops[tabSize] = stops;
                }

                sf.SetTabStops(0.0f, stops);
            }
        }

        /// <summary>
        /// Draws one line with a path chosen by platform, character spacing, justification,
        /// right-to-left content and the selection.
        /// </summary>
        private void DrawString(GraphicsCache cache, string text, Font font, Brush brush, RectangleF rect, StringFormat stringFormat, Justify justify, SelectionRange selection)
        {
            // A selection reaching past the text is cut to it: text of length 5 with selection
            // (3,4), End 6, becomes (3,2).
            if (!selection.IsEmpty && selection.End >= text.Length)
                selection = new SelectionRange(selection.Start, Math.Max(0, text.Length - selection.Start));

            var hasRTL = RtlCharacterDetector.HasRTLChars(text);

            var hasRTLSelection = !selection.IsEmpty && _isRightToLeft && hasRTL;

            var preferGdiRendering = text.PreferGdiRendering() && IsWindows;

            var useJustifiedRendering = _characterSpacing == 0 && justify == Justify.Justify && !hasRTL && !preferGdiRendering;

            // GDI+ path: plain text with no spacing and no justification, a right-to-left
            // selection, or any non-Windows call that is not a justified one.
            if ((!preferGdiRendering && _characterSpacing == 0 && justify == Justify.None) || hasRTLSelection || (!IsWindows && !useJustifiedRendering))
            {
                try
                {
                    Graphics g = cache.Graphics;
                    SetTabStops(cache, stringFormat);
                    // Off Windows, positive spacing is drawn one text element at a time.
                    if (_characterSpacing > 0 && !IsWindows)
                    {
                        DrawSpacedText(g, text, font, brush, rect, stringFormat, GetLogicalCharacterSpacing(cache, _characterSpacing));
                    }
                    else
                    {
                        g.DrawString(text, font, brush, rect, stringFormat);
                    }

                    // The selected range is filled with the selection background, then the text is
                    // drawn again in the selection colour, clipped to that range intersected with
                    // the current clip, and the clip is restored in the finally block.
                    if (!selection.IsEmpty && IsWindows)
                    {
                        using (Brush selectionBack = new SolidBrush(_selectionBackColor))
                        {
                            using (Brush selectionFore = new SolidBrush(_selectionForeColor))
                            {
                                stringFormat.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(selection.Start, selection.Length) });
                                var region = g.MeasureCharacterRanges(text, font, rect, stringFormat)[0];
                                g.FillRegion(selectionBack, region);
                                var clip = g.Clip;
                                try
                                {
                                    if (clip != null)
                                    {
                                        region.Intersect(clip);
                                    }

                                    g.Clip = region;
                                    g.DrawString(text, font, selectionFore, rect, stringFormat);
                                }
                                finally
                                {
                                    g.Clip = clip;
                                }
                            }
                        }
                    }
                }
                catch (ExternalException)
                {
                    // Workaround
                }
            }
            else if (useJustifiedRendering)
            {
                // Justified text with no spacing and no right-to-left characters is spread word by
                // word.
                DrawJustifiedString(cache.Graphics, text, font, brush, rect, stringFormat);
            }
            else if (IsWindows)
            {
                // Windows GDI path: the renderer's map mode, colour, spacing, background mode and
                // alignment are saved, set for this draw, and restored before disposal.
                var renderer = new GdiTextRenderer(cache.Graphics, Printing);
                GdiTextRenderer.MapModes oldMapMode = renderer.MapMode;
                Color oldColor = renderer.TextColor;
                float oldSpacing = renderer.CharacterSpacing;
                GdiTextRenderer.BkModes oldBkMode = renderer.BkMode;
                uint oldAlign = renderer.Align;

                renderer.MapMode = GdiTextRenderer.MapModes.MM_TEXT;
                renderer.SetFont(font);
                // The angle goes to the renderer multiplied by ten.
                renderer.Angle = TextAngle * 10;

                if (brush is SolidBrush solidBrush)
                {
                    renderer.TextColor = solidBrush.Color;
                }

                float logicalCharacterSpacing = GetLogicalCharacterSpacing(cache, _characterSpacing);
                renderer.CharacterSpacing = logicalCharacterSpacing;

                // Only a fully opaque BackColor is painted behind the glyphs; any transparency
                // leaves the background untouched.
                if (BackColor.A == 255)
                {
                    renderer.BkMode = GdiTextRenderer.BkModes.OPAQUE;
                    renderer.SetBackColor(BackColor);
                }
                else
                {
                    renderer.BkMode = GdiTextRenderer.BkModes.TRANSPARENT;
                }

                if (rect.Width > 0 && rect.Height > 0)
                {
                    renderer.Clip = rect;
                }

                int x;
                bool rtl = (stringFormat.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0;
                uint newAlign = 0;
                // The anchor x and the alignment value follow the format: centre of the box, left
                // edge for near text (or far text right to left), otherwise the right edge, with
                // 256 added for right-to-left.
                if (stringFormat.Alignment == StringAlignment.Center)
                {
                    x = (int)(rect.Left + rect.Width / 2);
                    newAlign |= 6;
                }
                else if ((stringFormat.Alignment == StringAlignment.Near && !rtl) || (stringFormat.Alignment == StringAlignment.Far && rtl))
                {
                    x = (int)rect.Left;
                    newAlign |= 0;
                }
                else
                {
                    x = (int)rect.Right;
                    newAlign |= 2;
                }

                if (rtl)
                {
                    newAlign |= 256; // RTL
                }

                renderer.Align = newAlign;

                // Replace Line Feed character globally to avoid exception/issue in GdiTextRenderer.
                text = text.Replace("\n", "");
                if (!selection.IsEmpty)
                {
                    renderer.SetSelection(selection.Start, selection.Length, _selectionBackColor, _selectionForeColor);
                }

                // The local Justify value is cast by its number onto the renderer's justify
                // setting.
                renderer.TxtJustify = (GdiTextRenderer.Justify)justify;
                renderer.DrawString(x, rect.Top, rect.Size.ToSize(), text);

                renderer.MapMode = oldMapMode;
                renderer.TextColor = oldColor;
                renderer.CharacterSpacing = oldSpacing;
                renderer.BkMode = oldBkMode;
                renderer.Align = oldAlign;
                renderer.Dispose();
            }
        }

        /// <summary>
        /// None draws plain text; RenderJustifiedPiece chooses Justify for TextJustify.Auto and
        /// JustifyDistribute otherwise.
        /// </summary>
        internal enum Justify
        {
            None = 0,
            Justify = 1,
            JustifyDistribute = 2
        }

        /// <summary>
        /// Emulates character spacing by drawing each text element at an explicit offset inside a
        /// clip, then restores the Graphics state.
        /// </summary>
        private static void DrawSpacedText(Graphics g, string text, Font font, Brush brush, RectangleF rect, StringFormat sf, float spacing)
        {
            StringAlignment align = sf.Alignment;
            sf.FormatFlags &= ~StringFormatFlags.FitBlackBox;
            sf.Alignment = StringAlignment.Near;

            var state = g.Save();
            try
            {
                g.IntersectClip(rect);
                bool fixedWidth = IsFixedWidth(g, font);

                // good spacing alternative for monospace fonts
                float standardSpacing = font.SizeInPoints * g.DpiY / INCHTOPOINT; // char width at 100%
                float spaceWidth = fixedWidth ? standardSpacing : standardSpacing / 4;

                var charMetrics = new List<float>(text.Length);
                var enumerator = StringInfo.GetTextElementEnumerator(text);
                while (enumerator.MoveNext())
                {
                    var fragment = enumerator.GetTextElement();
                    charMetrics.Add(fragment == " " ? spaceWidth : g.MeasureString(fragment, font, PointF.Empty, sf).Width);
                }

                // Total width is element widths plus spacing between neighbours, used for the Far
                // and Center offsets.
                float charsTotalWidth = charMetrics.Sum() + spacing * (charMetrics.Count - 1);

                float offset = 0;
                if (align != StringAlignment.Near)
                {
                    if (align == StringAlignment.Far)
                    {
                        offset = rect.Width - charsTotalWidth;
                    }

                    if (align == StringAlignment.Center)
                    {
                        offset = (rect.Width - charsTotalWidth) / 2;
                    }
                }

                // The enumerator is reset so drawing visits the elements in the same order as
                // measuring, matching charMetrics by index.
                enumerator.Reset();
                var charMetricsIndex = 0;
                while (enumerator.MoveNext())
                {
                    g.DrawString(enumerator.GetTextElement(), font, brush, new PointF(rect.X + offset, rect.Y), sf);
                    offset += charMetrics[charMetricsIndex] + spacing;
                    charMetricsIndex++;
                }
            }
            finally
            {
                g.Restore(state);
            }
        }

        /// <summary>
        /// Treats the font as fixed width only if every sample character measures exactly as wide
        /// as "I".
        /// </summary>
        private static bool IsFixedWidth(Graphics g, Font ft)
        {
            char[] c = new[] { 'i', 'a', 'Z', '%', '#', 'a', 'B', 'l', 'm', ',', '.' };
            float w = g.MeasureString("I", ft).Width;

            bool fixedW = true;
            foreach (var chr in c)
            {
                if (g.MeasureString(chr.ToString(), ft).Width != w)
                {
                    fixedW = false;
                }
            }

            return fixedW;
        }

        private string NumberSubstitution(string text, StringFormat stringFormat)
        {
            // Only Traditional digit substitution with a non-zero language changes the text;
            // otherwise it is returned as is.
            if (stringFormat.DigitSubstitutionMethod != StringDigitSubstitute.Traditional || stringFormat.DigitSubstitutionLanguage == 0)
            {
                return text;
            }

            if (_digitState == null)
            {
                _digitState = new CultureDigitResolver();
            }

            // Each character goes through the converter, which maps digits of the resolved
            // culture; the string keeps its length, so indexes stay valid.
            CultureInfo digitCulture = _digitState.GetDigitCulture(new CultureInfo(stringFormat.DigitSubstitutionLanguage));
            var converter = new NativeDigitConverter(digitCulture);
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)converter[chars[i]];
            }

            text = new string(chars);
            return text;
        }



        public enum TabType : byte
        {
            Left,
            Center,
            Right
        }

        /// <summary>
        /// Position uses the same inch units as the layout x, since LookupNearestTab compares them
        /// directly; LeadingChar, when non-empty, is repeated across the tab gap.
        /// </summary>
        public sealed class TabStop
        {
            public TabStop(float position, TabType type)
            {
                Position = position;
                Type = type;
                LeadingChar = null;
            }

            public TabStop(float position, TabType type, string leadingChar)
            {
                Position = position;
                Type = type;
                LeadingChar = leadingChar;
            }

            public float Position { get; private set; }
            public string LeadingChar { get; private set; }

            public TabType Type { get; private set; }
        }

        /// <summary>
        /// One visual line: pieces in drawing order, height in inches (largest run height placed on
        /// it), content width in inches, paragraph-start flag, source offset and a line-relative
        /// selection.
        /// </summary>
        public sealed class Line
        {
            public float _lineHeight;
            public float _contentWidth;
            private readonly List<LinePiece> _pieces = new List<LinePiece>();
            private SelectionRange _selection = SelectionRange.Empty;
            public bool IsParaStart;
            private int _textOffset;

            public Line()
            {
            }

            public void AddPiece(LinePiece piece)
            {
                _pieces.Add(piece);
            }

            /// <summary>
            /// Joins the piece texts; a tab piece contributes a single tab character.
            /// </summary>
            public string GetText()
            {
                if (_pieces.Count == 0) return "";
                if (_pieces.Count == 1) return _pieces[0].Text;
                return _pieces.Aggregate(new StringBuilder(), (acc, p) => acc.Append(p.Text)).ToString();
            }

            public IEnumerable<LinePiece> Pieces => this._pieces;

            public LinePiece GetPiece(int index)
            {
                return _pieces[index];
            }

            public int GetPieceCount()
            {
                return _pieces.Count;
            }

            public SelectionRange Selection => _selection;

            public int TextOffset
            {
                get { return _textOffset; }
            }

            internal void UpdateTextOffset(int offset)
            {
                _textOffset = offset;
            }

            internal void UpdateSelection(SelectionRange selection)
            {
                _selection = selection;
            }
        }

        /// <summary>
        /// X is the piece's start in inches from the line's left edge.
        /// </summary>
        public abstract class LinePiece
        {
            public readonly float X;

            public readonly string Text;

            protected LinePiece(float x, string text)
            {
                X = x;
                Text = text;
            }
        }

        public sealed class TextPiece : LinePiece
        {
            public TextPiece(float x, string text)
                : base(x, text)
            {
            }
        }

        /// <summary>
        /// Spans from X to Anchor; Width is kept non-negative and is updated by add once the text
        /// after a right or center tab is known.
        /// </summary>
        public sealed class TabPiece : LinePiece
        {
            public readonly float Anchor;
            public readonly TabStop Tab;

            public TabPiece(float x, float anchor, TabStop tab)
                : base(x, "\t")
            {
                Anchor = anchor;
                Tab = tab;
                SetWidth(anchor - x);
            }

            public float Width { get; private set; }

            internal void SetWidth(float width)
            {
                Width = width > 0 ? width : 0;
            }
        }

        /// <summary>
        /// Exposes the live line list to tests without copying.
        /// </summary>
        internal IList<Line> LinesForTests => m_lines;

        #endregion helpers

        #region Asian-specific text formatting

        /// <summary>
        /// Pairs a word's character range with its measured pixel bounds.
        /// </summary>
        private struct Chunk
        {
            public readonly CharacterRange Range;
            public readonly RectangleF Bounds;

            public Chunk(CharacterRange range, RectangleF bounds)
            {
                Range = range;
                Bounds = bounds;
            }

            public override string ToString()
            {
                return string.Format("[{0}-{1}]", Range.First, Range.First + Range.Length);
            }
        }

        /// <summary>
        /// Spreads the words of one line across bounds: words are handled in blocks of up to 32
        /// ranges, each block gets a share of the width, and the block's free space is shared among
        /// the gaps.
        /// </summary>
        internal static void DrawJustifiedString(Graphics g, string text, Font font, Brush brush, RectangleF bounds, StringFormat stringFormat)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var format = (StringFormat)stringFormat.Clone();
            format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;

            var words = new List<CharacterRange>(SplitByWhitespaces(text));
            int wordCount = words.Count;
            int blockIndex = 0;
            // Example: 70 words give three blocks of 32, 32 and 6.
            int blockCount = (int)Math.Ceiling(wordCount / 32f);
            float blockLeft = bounds.X;
            int firstWord = 0;
            int remainingWords = wordCount;
            do
            {
                // measuring is limited to 32 character ranges at a time
                int blockWordCount = Math.Min(remainingWords, 32);
                var blockWords = words.GetRange(firstWord, blockWordCount);
                var lastWord = blockWords[blockWords.Count - 1];
                int blockLength = lastWord.First - blockWords[0].First + lastWord.Length;
                // A block's width is proportional to its share of the characters: 80 of 200
                // characters get 40 percent.
                float blockWidth = bounds.Width * blockLength / text.Length;
                var blockRect = new RectangleF(blockLeft, bounds.Y, blockWidth, bounds.Height);
                // A single block uses the full bounds, the last block runs to the right edge, and
                // every other block is 2 pixels narrower.
                if (blockCount == 1)
                {
                    blockRect = bounds;
                }
                else if (blockIndex == blockCount - 1)
                {
                    blockRect = new RectangleF(blockRect.X, blockRect.Y, bounds.Right - blockRect.X, bounds.Height);
                }

                if (blockIndex != blockCount - 1)
                {
                    blockRect.Width -= 2;
                }

                format.SetMeasurableCharacterRanges(blockWords.ToArray());
                Region[] regions = g.MeasureCharacterRanges(text, font, bounds, format);
                var chunks = new Chunk[blockWords.Count];
                for (int i = 0; i < blockWords.Count; i++)
                {
                    chunks[i] = new Chunk(blockWords[i], regions[i].GetBounds(g));
                }

                float freeSpace = blockRect.Width;
                foreach (var region in regions)
                {
                    freeSpace -= region.GetBounds(g).Width;
                }

                // If the words do not fit, the whole text is drawn normally once and the method
                // returns.
                if (freeSpace < 0)
                {
                    g.DrawString(text, font, brush, blockRect, format);
                    return;
                }

                format.Alignment = StringAlignment.Near;
                var gaps = GdiTextRenderer.DistributeExtraSpace((int)freeSpace, chunks.Length - 1).GetEnumerator();
                float left = blockRect.Left;
                for (int i = 0; i < chunks.Length; i++)
                {
                    var chunk = chunks[i];
                    // The last word of a multi-word block is right-aligned to the block edge; a
                    // one-word block draws its word at the left.
                    bool isLastChunk = i > 0 && i == chunks.Length - 1;
                    string word = text.Substring(chunk.Range.First, chunk.Range.Length);
                    if (isLastChunk)
                    {
                        format.Alignment = StringAlignment.Far;
                        g.DrawString(word, font, brush, blockRect, format);
                    }
                    else
                    {
                        g.DrawString(word, font, brush, left, blockRect.Top, format);
                        gaps.MoveNext();
                        left += chunk.Bounds.Width + gaps.Current;
                    }
                }

                firstWord += blockWordCount;
                remainingWords -= blockWordCount;
                blockLeft += blockWidth;
                blockIndex++;
            }
            while (remainingWords > 0);

            format.Dispose();
        }

        /// <summary>
        /// Yields one range per run of non-whitespace characters, so "ab  cd" gives (0,2) and
        /// (4,2); whitespace before the first word is included in that first range.
        /// </summary>
        private static IEnumerable<CharacterRange> SplitByWhitespaces(string text)
        {
            int savedStringPos = 0;
            int i = 0;
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    string str = text.Substring(savedStringPos, i - savedStringPos);
                    if (str.Trim().Length > 0)
                    {
                        yield return new CharacterRange(savedStringPos, i - savedStringPos);

                        while (i < text.Length && char.IsWhiteSpace(text[i]))
                            i++;
                        savedStringPos = i;
                    }
                }

                i++;
            }

            if (savedStringPos < text.Length)
            {
                if (text.Substring(savedStringPos).Trim().Length > 0)
                {
                    yield return new CharacterRange(savedStringPos, text.Length - savedStringPos);
                }
            }
        }

        /// <summary>
        /// Turns CRLF and lone CR into LF; CRLF is replaced first so it does not become two LFs.
        /// </summary>
        public static string NormalizeLineFeeds(string inputString)
        {
            if (string.IsNullOrEmpty(inputString) || inputString.IndexOfAny(new[] { '\n', '\r' }) < 0)
            {
                return inputString;
            }

            // U+000D U+000A CARRIAGE RETURN + LINE FEED = \r\n
            // U+000D CARRIAGE RETURN = \r (Mac OS)
            // U+000A LINE FEED = \n (*nix)
            return inputString.Replace("\r\n", "\n").Replace("\r", "\n");
        }

        /// <summary>
        /// Rotates the corners of a width × height box around the origin and returns the bounding
        /// box: 100 × 50 at 90 degrees gives leftMostX -50, dx 50, topMostY 0, dy 100.
        /// </summary>
        public static void CalcRectRotation(float width, float height, float angle,
            out float leftMostX, out float topMostY, out float dx, out float dy)
        {
            // 1. Make a list of rectangle corners first
            var p1 = new PointF(width, 0f);
            var p2 = new PointF(0f, height);
            var p3 = new PointF((width), (height));

            // 2. Rotate each of corner around 0
            var rp1 = new PointF();
            var rp2 = new PointF();
            var rp3 = new PointF();

            double angleCos = Math.Cos((angle) * Math.PI / 180);
            double angleSin = Math.Sin((angle) * Math.PI / 180);

            rp1.X = (float)(p1.X * angleCos - p1.Y * angleSin);
            rp1.Y = (float)(p1.X * angleSin + p1.Y * angleCos);

            rp2.X = (float)(p2.X * angleCos - p2.Y * angleSin);
            rp2.Y = (float)(p2.X * angleSin + p2.Y * angleCos);

            rp3.X = (float)(p3.X * angleCos - p3.Y * angleSin);
            rp3.Y = (float)(p3.X * angleSin + p3.Y * angleCos);

            // 3. Compute dX
            leftMostX = Math.Min(0, Math.Min(rp1.X, Math.Min(rp2.X, rp3.X)));
            dx = Math.Max(0, Math.Max(rp1.X, Math.Max(rp2.X, rp3.X))) - leftMostX;

            // 4. Compute dY
            topMostY = Math.Min(0, Math.Min(rp1.Y, Math.Min(rp2.Y, rp3.Y)));
            dy = Math.Max(0, Math.Max(rp1.Y, Math.Max(rp2.Y, rp3.Y))) - topMostY;
        }

        /// <summary>
        /// Draws one justified line; here backColorBrush fills the background and textBrush draws
        /// the glyphs, and textRect2 returns the pixel box used.
        /// </summary>
        private void RenderJustifiedPiece(GraphicsCache cache, Line lineDesc, RectangleF outRectDev, RectangleF textRect,
            Brush backColorBrush, Brush textBrush, ref Rectangle textRect2)
        {
            Graphics g = cache.Graphics;
            StringFormat stringFormat;

            int trimmedStartLength = 0;
            string text = lineDesc.GetText();
            string trimmedStartText = text.TrimStart();

            // Leading whitespace is counted so the selection can be shifted by it; the trailing
            // whitespace is removed from the drawn text.
            trimmedStartLength = text.Length - trimmedStartText.Length;
            string trimmedText = text.TrimEnd();
            if (trimmedText.Length == 0)
                return;

            SelectionRange selection = lineDesc.Selection;
            // The selection is moved by the leading whitespace and cut to the trimmed length, but
            // only when trailing whitespace was actually removed.
            if (!selection.IsEmpty && trimmedText != text)
            {
                selection = new SelectionRange(selection.Start + trimmedStartLength, selection.Length);
                if (selection.End >= trimmedText.Length)
                {
                    selection = new SelectionRange(selection.Start, trimmedText.Length - selection.Start);
                }
            }

            // The typographic format is used without character spacing and the generic default
            // with it, matching the measuring format.
            if (_characterSpacing == 0)
            {
                stringFormat = TuneStringFormat(StringFormatFactory.GetGenericTypographic(), cache.StringFormat);
            }
            else
            {
                stringFormat = TuneStringFormat(StringFormatFactory.GetGenericDefault(), cache.StringFormat);
            }

            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.FormatFlags = 0x0;
            if (_isRightToLeft)
                stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

            var charRanges = new[]
            {
                new CharacterRange(0, trimmedText.Length)
            };

            stringFormat.SetMeasurableCharacterRanges(charRanges);

            var strSize = g.MeasureCharacterRanges(trimmedText, Font, textRect, stringFormat)[0].GetBounds(g);

            if (CharacterSpacing != 0)
            {
                strSize.Width += MeasureCharacterSpacing(cache, trimmedText, _characterSpacing);
            }

            // Text wider than the box is drawn without justification and the transform is restored
            // from its clone.
            if (strSize.Width > outRectDev.Width)
            {
                double strain = (strSize.Width - outRectDev.Width) / outRectDev.Width;
                var tHX = g.Transform.Clone();
                g.Transform.Elements[0] = g.Transform.Elements[0] * (1 + (float)strain);

                textRect2 = new Rectangle(
                    (int)(textRect.Left + 0.5f),
                    (int)(textRect.Top),
                    (int)(textRect.Width + 0.999f),
                    (int)(textRect.Height + 0.999f));

                if (BackColor != Color.Transparent)
                {
                    g.FillRectangle(backColorBrush, textRect2);
                }

                DrawString(cache, trimmedText, Font, textBrush, textRect2, stringFormat, Justify.None, selection);
                g.Transform = tHX;
                stringFormat.Dispose();
                return;
            }

            textRect2 = new Rectangle(
                    (int)(textRect.Left + 0.5f),
                    (int)(textRect.Top),
                    (int)(textRect.Width + 0.999f),
                    (int)(textRect.Height + 0.999f));

            // Auto selects word justification; any other TextJustify value distributes space.
            var justify = _textJustify == TextJustify.Auto ? Justify.Justify : Justify.JustifyDistribute;
            DrawString(cache, trimmedText, Font, textBrush, textRect2, stringFormat, justify, selection);
            stringFormat.Dispose();
        }

        /// <summary>
        /// Decides whether a justified line ends its paragraph; for non-justified text, or a
        /// single-line layout, every line counts as a last line.
        /// </summary>
        public bool IsLastLineInParagraph(int line)
        {
            int lastLines = m_lines.Count;
            if (!(Alignment == TextAlignment.Justify && lastLines > 1))
            {
                return true;
            }

            if (line == lastLines - 1)
            {
                return true;
            }

            var hasEOL = false;
            // emptyLinesCount counts the following lines that have no pieces; if every later line
            // is empty, it equals i after the loop and the answer is true.
            var emptyLinesCount = line + 1;
            var i = line + 1;
            for (; i < lastLines; i++)
            {
                var previousLine = m_lines[i];
                if (previousLine == null) continue;
                if (previousLine.GetPieceCount() == 0)
                {
                    emptyLinesCount++;
                    continue;
                }

                emptyLinesCount = -1;
                string word = null;
                var piece = previousLine.GetPieceCount() > 0 ? previousLine.GetPiece(0) : null;

                if (piece != null)
                {
                    word = piece.Text;
                }

                // At the first line with pieces the answer is true only if it has exactly one
                // piece and that piece is CRLF or ends with it, or the line is a paragraph start.
                if (previousLine.GetPieceCount() != 1 || word == null || (word != "\r\n" && !word.EndsWith("\r\n") && !previousLine.IsParaStart))
                {
                    break;
                }

                hasEOL = true;
                break;
            }

            return emptyLinesCount == i ? true : hasEOL;
        }

        internal float GetEffectiveDpiX(GraphicsCache cache)
        {
            // Device DPI normally, and the fixed 100 while Printing is true.
            return !_printing ? cache.DpiX : PrintingDeviceXAndY;
        }

        internal float GetEffectiveDpiY(GraphicsCache cache)
        {
            return !_printing ? cache.DpiY : PrintingDeviceXAndY;
        }

        /// <summary>
        /// Shrinks the rectangle by the padding, converted from points: a left padding of 9 points
        /// moves X by 0.125 inch.
        /// </summary>
        private static RectangleF DeflateRect(RectangleF rect, PaddingEx padding)
        {
            rect.X += padding.Left / INCHTOPOINT;
            rect.Y += padding.Top / INCHTOPOINT;
            rect.Width -= padding.Horizontal / INCHTOPOINT;
            rect.Height -= padding.Vertical / INCHTOPOINT;
            return rect;
        }

        /// <summary>
        /// Areas below the tolerance are laid out once with the original font; NoWrap text shrinks
        /// in steps, wrapped text searches sizes by height.
        /// </summary>
        internal static Font ShrinkToFit(Func<Font, SizeF> formatText, Font font, float docWidth, float docHeight, WrapMode wrapMode, bool multiLine)
        {
            if (docWidth < ShrinkToFitPresicion || docHeight < ShrinkToFitPresicion)
            {
                formatText(font);
                return font;
            }

            if (wrapMode == WrapMode.NoWrap)
            {
                return ShrinkToFitNoWrap(formatText, font, docWidth, docHeight);
            }

            return ShrinkToFitWithWrap(formatText, font, docHeight);
        }

        /// <summary>
        /// Lays out with the font, then retries 0.5 point smaller until width and height fit or the
        /// size reaches 2 points; for example 10, 9.5, 9; every font except the initial one is
        /// disposed when replaced.
        /// </summary>
        private static Font ShrinkToFitNoWrap(Func<Font, SizeF> formatText, Font font, float docWidth, float docHeight)
        {
            var initialFont = font;
            while (true)
            {
                var size = formatText(font);
                if (size.Height <= docHeight && size.Width <= docWidth || font.SizeInPoints <= ShrinkToFitMinFontSize)
                {
                    break;
                }

                if (!ReferenceEquals(font, initialFont))
                {
                    font.Dispose();
                }

                // New fonts are built from OriginalFontName when set, otherwise from Name, with
                // the same style, charset and vertical flag.
                font = new Font(string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName,
                    font.SizeInPoints - 0.5f, font.Style, GraphicsUnit.Point, font.GdiCharSet, font.GdiVerticalFont);
            }

            return font;
        }

        private static Font ShrinkToFitWithWrap(Func<Font, SizeF> formatText, Font font, float docHeight)
        {
            // Sizes are tracked in half points: 11 pt becomes 22.
            var end = (int)Math.Floor(font.SizeInPoints * 2);
            var count = 0;
            return ShrinkToFitWordWrapRecursive(formatText, docHeight, font, font, null, end, end, 0, false, ref count);
        }

        /// <summary>
        /// Each call lays out the current font and estimates a new half-point size in proportion to
        /// docHeight / height, then recurses or returns the best font.
        /// </summary>
        private static Font ShrinkToFitWordWrapRecursive(Func<Font, SizeF> formatText, float docHeight,
            Font initialFont, Font font, Font lastFont, int initialSize, int size, int lastSizeStep, bool lastTuning, ref int count)
        {
            count++;
            var size2 = formatText(font);
            if (size2.Height < ShrinkToFitPresicion)
            {
                return font;
            }

            int sizeStep;
            // Example: 12 pt (24) gives height 3 for docHeight 2, so recCalc = 24 / 3 × 2 = 16 and
            // the first step jumps straight to 8 pt.
            var recCalc = (int)(size / size2.Height * docHeight);
            if (recCalc < size)
            {
                // A big shrink (3 or more half points) is made only on the first attempt; later
                // shrinks go one half point at a time, and never below 4 half points.
                sizeStep = size - recCalc >= 3 && lastFont == null ? recCalc - size : -1;

                if (recCalc < ShrinkToFitMinFontSize * 2)
                {
                    sizeStep = (int)(ShrinkToFitMinFontSize * 2) - size;
                }
            }
            else if (recCalc == size)
            {
                sizeStep = 0;
            }
            else
            {
                // Growth steps by 2 half points when the estimate allows and tuning has not
                // started, otherwise by 1, and never beyond the initial size.
                sizeStep = (recCalc - size >= 2) && !lastTuning ? 2 : 1;
                if (size + sizeStep > initialSize)
                {
                    sizeStep = initialSize - size;
                }
            }

            // Stops when no change is needed, when the first layout already fits, when height is
            // within the tolerance below docHeight, or when shrinking is asked for at the minimum.
            if (sizeStep == 0 ||
                (sizeStep > 0 && lastFont == null) ||
                (sizeStep > 0 && (docHeight >= size2.Height) && (docHeight - size2.Height < ShrinkToFitPresicion)) ||
                ((sizeStep < 0) && (size <= ShrinkToFitMinFontSize * 2)))
            {
                DisposeIntermediateFont(initialFont, font, lastFont);
                return font;
            }

            // Overshoot after growing: after a single-step growth the previous font is laid out
            // again and returned so m_lines matches it; otherwise tuning mode starts.
            if (lastFont != null && sizeStep < 0 && lastSizeStep > 0)
            {
                if (lastSizeStep == 1)
                {
                    DisposeIntermediateFont(initialFont, lastFont, font);
                    count++;
                    formatText(lastFont);
                    return lastFont;
                }

                lastTuning = true;
            }

            // In tuning mode, growing again right after a -1 step returns the current font.
            if (sizeStep > 0 && lastSizeStep < 0 && lastTuning && lastSizeStep == -1)
            {
                DisposeIntermediateFont(initialFont, font, lastFont);
                return font;
            }

            DisposeIntermediateFont(initialFont, font, lastFont);

            lastFont = font;
            font = new Font(
                string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName,
                (size + sizeStep) / 2f, font.Style, GraphicsUnit.Point, font.GdiCharSet, font.GdiVerticalFont);

            return ShrinkToFitWordWrapRecursive(formatText, docHeight, initialFont, font, lastFont, initialSize, size + sizeStep, sizeStep, lastTuning, ref count);
        }

        /// <summary>
        /// Disposes fontToDispose unless it is null or one of the two fonts still in use.
        /// </summary>
        private static void DisposeIntermediateFont(Font font1, Font font2, Font fontToDispose)
        {
            if (fontToDispose != null && !ReferenceEquals(fontToDispose, font1) && !ReferenceEquals(fontToDispose, font2))
            {
                fontToDispose.Dispose();
            }
        }

        /// <summary>
        /// Four side values in points; _set false means all sides equal _top, so Left, Right and
        /// Bottom read _top.
        /// </summary>
        public struct PaddingEx : IEquatable<PaddingEx>
        {
            private bool _set;
            private int _top;
            private int _left;
            private int _right;
            private int _bottom;

            public static readonly PaddingEx Empty;

            public PaddingEx(int all)
            {
                _set = false;
                _top = _left = _right = _bottom = all;
            }

            public PaddingEx(int left, int top, int right, int bottom)
            {
                _left = left;
                _top = top;
                _right = right;
                _bottom = bottom;

                _set = _top != _left || _top != _right || _top != _bottom;
            }

            public int All
            {
                // All returns -1 when the sides differ.
                get => _set ? -1 : _top;
                set
                {
                    // Setting All makes all four sides equal and marks the padding uniform.
                    if (All == value)
                        return;

                    _set = false;
                    _left = _top = _right = _bottom = value;
                }
            }
            public int Bottom
            {
                get => _set ? _bottom : _top;
                set
                {
                    // Each side setter ignores an equal value, then recomputes whether the sides
                    // differ.
                    if (Bottom == value)
                        return;

                    _bottom = value;
                    _set = _top != _left || _top != _right || _top != _bottom;
                }
            }
            public int Left
            {
                get => _set ? _left : _top;
                set
                {
                    if (Left == value)
                        return;

                    _left = value;
                    _set = _top != _left || _top != _right || _top != _bottom;
                }
            }
            public int Right
            {
                get => _set ? _right : _top;
                set
                {
                    if (Right == value)
                        return;

                    _right = value;
                    _set = _top != _left || _top != _right || _top != _bottom;
                }
            }
            public int Top
            {
                get => _top;
                set
                {
                    if (_top == value)
                        return;

                    _top = value;
                    _set = _top != _left || _top != _right || _top != _bottom;
                }
            }
            /// <summary>
            /// Horizontal and Vertical are sums in points; callers divide them by INCHTOPOINT.
            /// </summary>
            public int Horizontal => Left + Right;
            public int Vertical => Top + Bottom;
            public Size Size => new Size(Horizontal, Vertical);

            public static bool operator ==(PaddingEx p1, PaddingEx p2)
            {
                // Compares effective sides through the getters, not the raw fields.
                return p1.Left == p2.Left &&
                       p1.Top == p2.Top &&
                       p1.Right == p2.Right &&
                       p1.Bottom == p2.Bottom;
            }

            public static bool operator !=(PaddingEx p1, PaddingEx p2)
            {
                return !(p1 == p2);
            }

            public bool Equals(PaddingEx paddingExEx)
            {
                return paddingExEx == this;
            }

            public override bool Equals(object obj)
            {
                return (obj is PaddingEx) && (((PaddingEx)obj) == this);
            }

            /// <summary>
            /// Combines the raw fields with a multiplier of 29.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = _top;
                hashCode = 29 * hashCode + _left;
                hashCode = 29 * hashCode + _right;
                hashCode = 29 * hashCode + _bottom;
                return hashCode;
            }
        }

        #endregion Asian-specific text formatting
    }
}
