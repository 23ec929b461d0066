/*
 * Lays out rich text held as a character buffer, together with its paragraph, run, style, color,
 * font, picture, table and hyperlink tables, into measured lines, then draws those lines either
 * with GDI+ onto a Graphics or onto a DrawCanvas page in inches. Format and FormatRegion walk the
 * buffer run by run, measure text with GDI+ on a throwaway 1x1 bitmap, break it into TextLine2
 * objects made of positioned LinePiece2 pieces, and sum line heights into DocumentHeight. Tables
 * are found by control characters in the buffer; FormatTableRegion formats each cell by calling
 * FormatRegion again, and the fields _genTableStripes, _cellLines and _cellAlignment carry state
 * between those nested calls. Render, RenderToPage and FindLinePositionLessEqual read only the
 * _lines list that a building format pass fills, so a formatting pass has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using DeviceInfo = GrapeCity.ActiveReports.Core.Document.DeviceInfo;
using UnitType = GrapeCity.ActiveReports.Core.Document.JaldaFen.Table.UnitType;
using DrawCanvas = GrapeCity.ActiveReports.Document.Section.DrawCanvas;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;

namespace GrapeCity.ActiveReports.Win.Internal
{
    /// <summary>
    /// Holds references to the document tables passed in, the line list built by formatting and a
    /// font cache. Clone gives the copy its own cloned tables and a new list over the same line
    /// objects.
    /// </summary>
    internal sealed class TextFlowLayout : ICloneable
    {
        #region Private data

        private const float DefaultTabWidthIn = 0.5f;
        /// <summary>
        /// Tolerance used by RenderToPage when it compares a line's start with endY, so a line
        /// starting within 1e-5 inch of the limit is already treated as past it.
        /// </summary>
        private const float FloatRoundError = 1e-5f;
        /// <summary>
        /// Fractions of the current run's line height used as the baseline shift, positive for
        /// superscript and negated for subscript, in FormatRegion.
        /// </summary>
        private const float Subscriptshiftscaler = 0.1381836f;
        private const float SuperscriptShiftScaler = 0.47705078f;
        /// <summary>
        /// Converts twip-based paragraph values (indents, space before and after, line spacing) to
        /// inches; 720 twips become 0.5 inch.
        /// </summary>
        private const float TwipsPerInch = 1440;
        /// <summary>
        /// Device information handed to ReportTable.PerformLayout when a table's size is settled
        /// during formatting.
        /// </summary>
        private DeviceInfo _info;
        /// <summary>
        /// Shared by every GetFontForCharFormat call, so the same face, size and style give back
        /// the same Font object across runs and lines.
        /// </summary>
        private readonly FontCache _fontCache = new FontCache();
        /// <summary>
        /// Justification override for the cell being formatted: FormatTableRegion sets it from the
        /// cell and puts back 6 afterwards, and FormatRegion treats 6 as no override.
        /// </summary>
        private byte _cellAlignment = 6;
        private float _documentHeight;
        /// <summary>
        /// True while FormatRegion builds the lines inside table cells; new lines then also go to
        /// _cellLines, and FormatRegion keeps the existing _lines instead of starting a new list.
        /// </summary>
        private bool _genTableStripes;
        /// <summary>
        /// Lines of the cell being formatted. FormatTableRegion nulls it before each cell and hands
        /// the list to the cell afterwards; FormatRegion creates it on the cell's first line when
        /// stripes are being built.
        /// </summary>
        private ArrayList _cellLines;
        private IList<int> _colorTable; // color definitions
        private readonly IList<FontInfo2> _fontTable;
        /// <summary>
        /// Output of a building format pass: one TextLine2 per laid-out line, table lines included,
        /// in top-to-bottom order, read by both render paths and by FindLinePositionLessEqual.
        /// </summary>
        private List<TextLine2> _lines;
        private ParagraphPropertyList _paraList; // paragraph properties
        private RichTextDocument.PictureTable _pictureTable; // pictures
        private StyleSheet2 _styleSheet; // style sheet for document
        private TableList _tableList; // contains tables that are there in this instance
        private TextBuffer _textBuffer; // text of document
        /// <summary>
        /// Character-formatting runs over the text buffer, looked up by character position in
        /// FormatRegion.
        /// </summary>
        private TextRunList _textRuns;
        /// <summary>
        /// Link targets indexed by CharacterProperties.hrefIndex; a negative index means the run
        /// has no link.
        /// </summary>
        private IList<string> _hyperlinks;

        #endregion

        #region Constructors

        /// <summary>
        /// Used by Clone: creates an instance holding only the shared font table, and Clone fills
        /// the other fields.
        /// </summary>
        public TextFlowLayout(IList<FontInfo2> fontTable) => _fontTable = fontTable;

        /// <summary>
        /// Stores references to the caller's tables as they are; nothing is copied or measured
        /// until Format or FormatRegion runs.
        /// </summary>
        public TextFlowLayout(DeviceInfo info, StyleSheet2 styleSheet, IList<FontInfo2> fontTable,
            ParagraphPropertyList paraList, TextRunList textRuns, TextBuffer textBuffer,
            RichTextDocument.PictureTable pictureTable, IList<int> colorTable, TableList tableList,
            IList<string> hyperlinks)
        {
            _info = info;
            _styleSheet = styleSheet;
            _paraList = paraList;
            _textRuns = textRuns;
            _textBuffer = textBuffer;
            _fontTable = fontTable;
            _colorTable = colorTable;
            _pictureTable = pictureTable;
            _tableList = tableList;
            _hyperlinks = hyperlinks;
        }

        #endregion

        /// <summary>
        /// Drops the references to the document tables. The font table, hyperlinks, device info and
        /// built lines stay, but Format and FormatRegion need the dropped tables, so they can't be
        /// used after this call.
        /// </summary>
        public void Dispose()
        {
            _styleSheet = null;
            _paraList = null;
            _colorTable = null;
            _textBuffer = null;
            _textRuns = null;
            _pictureTable = null;
            _tableList = null;
        }
        #region Public properties

        public float DocumentHeight { get => _documentHeight;
            set => _documentHeight = value;
        }

        #endregion

        /// <summary>
        /// Maps a color-table index to a Color; any index at or past the table's end yields black.
        /// The stored int goes to Color.FromArgb, so its top byte becomes the alpha.
        /// </summary>
        private Color GetColorByIndex(int index)
        {
            if (index >= _colorTable.Count)
                return Color.Black;

            var color = _colorTable[index];
            if (color == 0x10101)
                color = 0;

            return Color.FromArgb(color);
        }

        /// <summary>
        /// Formats the whole buffer, index 0 through its last character, from the origin; multiLine
        /// decides whether text wraps onto further lines. It builds _lines and stores the total
        /// height in inches.
        /// </summary>
        public void Format(float width, bool multiLine)
        {
            var location = PointF.Empty;

            DocumentHeight = FormatRegion(location, width, 0, (int) (_textBuffer.Length - 1), true, multiLine).Height;
        }

        /// <summary>
        /// Returns the top, in inches, of the line that holds the vertical offset value, adding
        /// line heights from 0. For table lines it steps row by row and, for a row that straddles
        /// the offset, line by line through that row's tallest cell. It changes table state (row
        /// split flags and ResetComingRows), so repeated calls can return different values.
        /// Example: lines of 0.2, 0.2 and 0.3 inch with value 0.45 return 0.4, the top of the third
        /// line.
        /// </summary>
        public float FindLinePositionLessEqual(float value)
        {
            // Before any building format pass there are no lines, so every offset maps to 0.
            if (_lines == null)
                return 0;

            var count = _lines.Count;
            var pos = 0f;
            for (var i = 0; i < count; i++)
            {
                var line = _lines[i];
                if (line.isTableLine == false)
                {
                    // A plain line is returned as soon as value falls inside it, giving that
                    // line's top.
                    if (value < pos + line.lineHeight)
                        return pos;
                    pos += line.lineHeight;
                }
                else
                {
                    // A table line wholly above value is stepped over by its total height, like a
                    // plain line.
                    if (value >= pos + line.lineHeight)
                    {
                        pos += line.lineHeight;
                        continue;
                    }

                    // The table line's first piece carries the table index stored by AddTable; if
                    // no table matches, the line counts only as plain height.
                    var table = _tableList.GetTableAtPos(line.GetPiece(0).tableIndex);
                    if (table == null)
                    {
                        pos += line.lineHeight;
                        continue;
                    }

                    var rowHeight = 0f;
                    for (var j = 0; j < table.Rows.Count; j++)
                    {
                        var row = (ReportTableRow)table.Rows[j];
                        if (row.Visible == false)
                            continue;

                        var lineAdded = false;
                        var cellMeasured = false;
                        // The layout row gives the row bounds from the table's last layout pass,
                        // which are compared directly with the running position pos.
                        var lRow = table.GetLayoutRow(j, out _);
                        // Only a row whose laid-out top is above pos and whose bottom is below
                        // value is searched cell line by cell line; other rows are stepped over
                        // whole.
                        if (lRow.Bounds.Y < pos)
                        {
                            if (value < lRow.Bounds.Bottom /* off boundry */)
                            {
                                var tempY = pos;
                                // The cell with the most lines decides where text lines fall
                                // inside the row; when there is no such cell the row scan stops.
                                TableCell2 cell = ReportTable.GetCellWithMaxLines(row);
                                if (cell == null)
                                    break;

                                // Space above the first cell line: the cell's bottom border, the
                                // table's bottom spacing, and the row's top spacing, padding and
                                // border.
                                var offset = 0f;
                                offset += cell.Attributes.BorderBottomThickness;
                                offset += table.CellSpacingBottom;
                                offset += row.CellSpacing.Top.Value;
                                offset += row.CellPadding.Top.Value;
                                offset += row.BorderWidth.Top;

                                pos += offset;

                                for (int k = cell.Lines.Count, l = 0; l < k; l++)
                                {
                                    float lineHeight = ((TextLine2) cell.Lines[l]).lineHeight;
                                    if (value < pos + lineHeight)
                                    {
                                        lineAdded = true;
                                        break;
                                    }

                                    pos += lineHeight;
                                }

                                // A cell line holding value was found and pos is its top. The
                                // first time the row is split here it is flagged, later rows are
                                // reset, and pos is returned. For a row already split, a call
                                // while isFirstSplitDone is set clears the flag and returns tempY,
                                // the position before the top offsets; otherwise it returns pos.
                                if (lineAdded)
                                {
                                    if (row.hasSplit == false)
                                    {
                                        if (pos < lRow.Bounds.Bottom)
                                        {
                                            row.hasSplit = true;
                                            row.isFirstSplitDone = true;
                                            // reset the remaining rows
                                            table.ResetComingRows(j);
                                            return pos;
                                        }
                                    }

                                    if (row.hasSplit && pos < lRow.Bounds.Bottom)
                                    {
                                        if (row.isFirstSplitDone)
                                        {
                                            row.isFirstSplitDone = false;
                                            return (tempY);
                                        }
                                        return (pos);
                                    }
                                }

                                cellMeasured = true;
                            }
                        }

                        // Rows not searched line by line add their laid-out height plus the
                        // table's and row's bottom spacing, padding and border.
                        if (cellMeasured == false)
                        {
                            rowHeight = 0;
                            rowHeight += lRow.Bounds.Height;
                            rowHeight += table.CellSpacingBottom;
                            rowHeight += row.CellSpacing.Bottom.Value;
                            rowHeight += row.CellPadding.Bottom.Value;
                            rowHeight += row.BorderWidth.Bottom;
                        }

                        if (value < pos + rowHeight)
                        {
                            return pos;
                        }

                        pos += rowHeight;
                    }
                }
            }

            // If value lies past every line, the total height of all lines is returned.
            return pos;
        }

        /// <summary>
        /// Lays out characters start through end inclusive in a box width inches wide and returns
        /// the size used: Height sums the line heights, Width is the largest right edge reached by
        /// a tab-free piece, both in inches. With buildLines the lines are stored, in _lines and,
        /// while _genTableStripes is set, also in _cellLines; without it the call only measures,
        /// which tab alignment uses. With multiLine false it stops once the first line closes. A
        /// table start marker in the text leads to FormatTableRegion, which calls back here for
        /// each cell.
        /// </summary>
        public SizeF FormatRegion(PointF location, float width, int start, int end, bool buildLines, bool multiLine)
        {
            // Empty text or no runs gives an empty size and leaves _lines as it was.
            if (_textBuffer.Length == 0 || _textRuns.Count == 0)
                return SizeF.Empty;

            var result = SizeF.Empty;
            TextSegment bullet = null;

            float posX = 0;
            float totalHeight = 0;
            var layoutSize = SizeF.Empty;
            TextLine2 line = null;
            var paraStart = true;
            // The ey* values are the current run's metrics in inches; the *Max values hold the
            // largest ascent, descent and leading seen on the open line and set its height when it
            // closes.
            float eyLineHeight = 0;
            float eyAscent = 0;
            float eyDescent = 0;
            float eyLeading = 0;
            float eySupSuboffset = 0;
            float eyAscentMax = 0;
            float eyDescentMax = 0;
            float eyLeadingMax = 0;
            string str = null;

            var segmentStart = 0;
            var lineCount = 0;
            var runEnd = 0;
            ParagraphPropertyList.ParagraphEntry para = null;
            ParagraphProperties papCached = null;
            CharacterProperties charProps = null;
            Font font = null;

            Color color = Color.Black;
            var backColor = Color.Empty;
            string hyperlink = null;
            // A top-level building call starts a new line list; during cell formatting the list is
            // kept so cell lines can be appended and later removed by FormatTableRegion.
            if (buildLines && !_genTableStripes)
            {
                _lines = new List<TextLine2>();
            }

            // GDI+ measuring needs a Graphics, which a 1x1 bitmap provides; its DpiX converts
            // between layout inches and measured pixels throughout.
            var bitmap = new Bitmap(1, 1);
            var graphics = Graphics.FromImage(bitmap);
            var bulletDone = false;
            var stopFormatting = false;
            var position = start;
            // Outer loop: when position reaches runEnd, the next stretch of uniform formatting is
            // loaded into str; the inner loop then places str onto lines piece by piece.
            while (position <= end)
            {
                var prevPara = para;
                // Paragraph entry for this position; a paragraph's text runs through CharPosition,
                // so the next paragraph starts at CharPosition + 1.
                para = _paraList.GetPap(position);
                if (position == start || position >= runEnd)
                {
                    // Crossing into a new paragraph: the previous paragraph's space-after, still
                    // held in papCached, is added to the last line's height and to the total, and
                    // the line maxima and bullet flag reset. Example: dyaAfter 120 twips adds 120
                    // / 1440 = 0.0833 inch.
                    if (prevPara != null && position == prevPara.CharPosition + 1)
                    {
                        if (lineCount > 0)
                        {
                            if (buildLines)
                            {
                                _lines[_lines.Count - 1].lineHeight += papCached.dyaAfter / TwipsPerInch;
                                totalHeight += papCached.dyaAfter / TwipsPerInch;
                            }
                            else
                            {
                                totalHeight += papCached.dyaAfter / TwipsPerInch;
                            }
                        }

                        eyAscentMax = eyDescentMax = eyLeadingMax = 0;
                        bulletDone = false;
                    }

                    // Run covering position, or the next run after it when position sits in a gap
                    // between runs.
                    var textRun = _textRuns.FindTextRun(position) ?? _textRuns.FindNextRun(position);
                    if (textRun == null)
                        runEnd++;
                    else
                    {
                        // A gap before the next run ends at that run's start and uses the
                        // paragraph style's character properties; otherwise the stretch ends with
                        // the run. It is then clipped to the paragraph end and to end + 1.
                        // Example: a run with Start 10 and Len 10, a paragraph ending at 14 and
                        // position 12 give runEnd min(20, 15) = 15, so str covers characters 12 to
                        // 14.
                        runEnd = textRun.Start > position ? textRun.Start : textRun.Start + textRun.Len;
                        if (para.CharPosition + 1 < runEnd)
                            runEnd = para.CharPosition + 1;
                    }

                    if (runEnd > end + 1)
                        runEnd = end + 1;
                    // Rejects a run whose span has negative length or reaches past the buffer.
                    if (textRun != null && (textRun.Start > textRun.Start + textRun.Len ||
                                            textRun.Start + textRun.Len > _textBuffer.Length))
                        throw new RenderException("Incorrect textrun coordinates");
                    // Paragraph properties: the style's own object when the paragraph has no
                    // modifications, else a new copy of the style's properties with the
                    // modifications applied on top.
                    if (para.m_papmod == null)
                        papCached = _styleSheet[para.m_styleIndex].m_pap;
                    else
                    {
                        papCached = new ParagraphProperties();
                        _styleSheet[para.m_styleIndex].m_pap.CopyTo(papCached);
                        para.m_papmod.ApplyParaFormat(papCached);
                    }

                    var chp = _styleSheet[para.m_styleIndex].m_pap.CharacterProps;
                    // Text before the run's start has no run formatting, so it gets a fresh copy
                    // of the style's character properties; text inside the run uses the cached
                    // merge of style and run.
                    if (textRun == null || position < textRun.Start)
                    {
                        charProps = new CharacterProperties();
                        chp.CopyTo(charProps);
                    }
                    else
                    {
                        charProps = _textRuns.GetCachedChp(chp, textRun);
                    }

                    color = GetColorByIndex(charProps.textColor);
                    // Background index 0 means no background, stored as Color.Empty, which both
                    // render paths test before filling.
                    backColor = charProps.backColor == 0 ? Color.Empty : GetColorByIndex(charProps.backColor);
                    font = GetFontForCharFormat(charProps);
                    var fontFamily = font.FontFamily;
                    var lineSpacing = fontFamily.GetLineSpacing(font.Style);
                    // Scale from font design units to inches: points / 72 gives inches per em,
                    // divided by the em height. Example: a 12-point font with em height 2048 and
                    // line spacing 2400 gives 12 / 72 / 2048 * 2400 = 0.195 inch of line height.
                    var scale = font.SizeInPoints / 72f / fontFamily.GetEmHeight(font.Style);
                    eyLineHeight = lineSpacing * scale;
                    eyAscent = fontFamily.GetCellAscent(font.Style) * scale;
                    eyDescent = fontFamily.GetCellDescent(font.Style) * scale;
                    // A supersubscript value of 1 raises the text by a fraction of the line
                    // height; any other non-zero value lowers it. The shift is added to each
                    // piece's yOffset.
                    if (charProps.supersubscript != 0)
                    {
                        if (charProps.supersubscript == 1)
                            eySupSuboffset = SuperscriptShiftScaler * eyLineHeight;
                        else
                            eySupSuboffset = -Subscriptshiftscaler * eyLineHeight;
                    }
                    else
                    {
                        eySupSuboffset = 0;
                    }

                    // Leading is what the line spacing leaves after ascent and descent. The maxima
                    // are kept across runs, so a taller run anywhere on the line raises the whole
                    // line.
                    eyLeading = eyLineHeight - (eyDescent + eyAscent);
                    if (eyAscent > eyAscentMax)
                    {
                        eyAscentMax = eyAscent;
                    }

                    if (eyDescent > eyDescentMax)
                    {
                        eyDescentMax = eyDescent;
                    }

                    if (eyLeading > eyLeadingMax)
                    {
                        eyLeadingMax = eyLeading;
                    }

                    segmentStart = position;
                    str = _textBuffer.GetChars(position, runEnd - position);
                    // A negative href index means no link; otherwise the target is taken from
                    // _hyperlinks at that index.
                    hyperlink = charProps.hrefIndex < 0 ? null : _hyperlinks[(int) charProps.hrefIndex];
                    if (charProps.bCaps)
                    {
                        str = str.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // position jumps to runEnd; hidden text is consumed here without producing any
                    // piece.
                    position += runEnd - position;
                    if (charProps.bHidden)
                        continue;
                }

                // Inner loop: consumes str, closing lines as they fill. fitChars is how many
                // characters of str GDI+ fits into the rest of the line.
                var fitChars = 0;
                var lineStartX = 0f;
                while (str.Length != 0)
                {
                    // First line of a table cell while stripes are built: the cell's line list
                    // starts here, and the line is a paragraph start with first-line indentation.
                    if (_cellLines == null && _genTableStripes)
                    {
                        _cellLines = new ArrayList();
                        line = new TextLine2();
                        if (buildLines)
                        {
                            _lines.Add(line);
                            _cellLines.Add(line);
                        }

                        lineCount++;
                        line.bParaStart = true;
                        lineStartX = (papCached.dxaLeft + papCached.dxaFirst) / TwipsPerInch;
                        posX = lineStartX;
                        paraStart = false;
                    }

                    // No open line: start one at left plus first-line indent for a paragraph's
                    // first line, and at just the left indent otherwise. Example: dxaLeft 720 and
                    // dxaFirst -360 put a first line at 0.25 inch and later lines at 0.5 inch.
                    if (line == null)
                    {
                        line = new TextLine2();
                        if (buildLines)
                        {
                            _lines.Add(line);
                            if (_genTableStripes)
                            {
                                _cellLines.Add(line);
                            }
                        }

                        lineCount++;
                        if (paraStart)
                        {
                            line.bParaStart = true;
                            lineStartX = (papCached.dxaLeft + papCached.dxaFirst) / TwipsPerInch;
                            posX = lineStartX;
                        }
                        else
                        {
                            lineStartX = papCached.dxaLeft / TwipsPerInch;
                            posX = lineStartX;
                        }

                        paraStart = false;
                    }

                    // Room left on the line in pixels: width minus current x and right indent,
                    // times DpiX. The height is one font line plus one pixel, so with LineLimit
                    // GDI+ measures only what fits on a single line.
                    layoutSize.Width = (width - posX - papCached.dxaRight / TwipsPerInch) * graphics.DpiX;
                    layoutSize.Height = font.GetHeight(graphics) + 1;
                    var stringFormat = new StringFormat(StringFormat.GenericTypographic)
                    {
                        FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit |
                                      StringFormatFlags.NoClip
                    };
                    if (papCached.nowordwrap)
                    {
                        stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
                    }

                    stringFormat.Alignment = StringAlignment.Near;
                    // Inside a cell whose justification isn't 6, the cell's value replaces the
                    // paragraph's justification.
                    if (_cellAlignment != 6 && _genTableStripes)
                    {
                        papCached.Justification = _cellAlignment;
                    }

                    switch (papCached.Justification)
                    {
                        case 1:
                            stringFormat.Alignment |= StringAlignment.Center;
                            break;
                        case 2:
                            stringFormat.Alignment |= StringAlignment.Far;
                            break;
                    }

                    if (papCached.righttoleft)
                    {
                        line.righttoleft = 1;
                    }

                    var textSize = SizeF.Empty;
                    var isPicture = false;
                    var pictureOffset = 0f;
                    // A character with code 1 at the segment start marks a table. This first pass
                    // formats the cells with buildLines false only to size them; if the scan stops
                    // on the code-6 end marker, the table is laid out, a line holding it is added
                    // with the table's height, and position and segmentStart are put back so the
                    // block below sees the same marker.
                    if (_textBuffer.GetChar(segmentStart) == 1)
                    {
                        var savedStart = segmentStart;
                        var savedPosition = position;
                        var table = _tableList.GetTableAtPos(segmentStart);
                        // No table at this position ends placement of the current run.
                        if (table == null)
                            break;
                        if (buildLines)
                        {
                            line = new TextLine2();
                            _lines.Add(line);
                        }

                        // Layout stays suspended while each cell sets its minimum size and is
                        // resumed before PerformLayout runs once.
                        table.SuspendLayout();
                        segmentStart = FormatTableRegion(table, location, width - papCached.dxaRight / TwipsPerInch,
                            segmentStart, -1, false, true);
                        if (_textBuffer.GetChar(segmentStart) == 6)
                        {
                            table.ResumeLayout();
                            table.PerformLayout(_info);
                            position = savedPosition;
                            segmentStart = savedStart;
                            if (buildLines)
                            {
                                line.lineHeight += table.GetHeight();
                                line.AddTable(posX, table.ContentPosition);
                                line = new TextLine2();
                                _lines.Add(line);
                                lineCount++;
                            }
                        }
                        else
                        {
                            table.ResumeLayout();
                        }
                    }

                    // Second pass over the same table: with _genTableStripes set, the cells are
                    // formatted again with buildLines true so each cell gets its own lines, which
                    // FormatTableRegion then removes from _lines. The scan must end on code 6,
                    // otherwise formatting stops with a RenderException.
                    if (_textBuffer.GetChar(segmentStart) == 1)
                    {
                        var table = _tableList.GetTableAtPos(segmentStart);
                        if (table == null)
                            break;
                        _genTableStripes = true;
                        segmentStart = FormatTableRegion(table, location, width - papCached.dxaRight / TwipsPerInch,
                            segmentStart, -1, true, true);
                        if (_textBuffer.GetChar(segmentStart) != 6)
                        {
                            throw new RenderException("Table problem: at pos " + segmentStart + " in m_text");
                        }

                        // Step past the end marker, open a new paragraph-start line after the
                        // table and add the table's height to the total.
                        segmentStart++;
                        position = segmentStart;
                        position++;
                        _genTableStripes = false;
                        _cellLines = null;
                        line = new TextLine2();
                        _lines.Add(line);
                        line.bParaStart = true;
                        lineCount++;
                        str = string.Empty;
                        totalHeight += table.Bounds.Height;
                    }
                    else
                    {
                        // A special character with code 0 stands for a picture whose size in
                        // inches comes from the picture table. It is placed on an empty line even
                        // when too wide, moved to the next line if it would cross width, and
                        // placed otherwise.
                        if (charProps.fSpec != 0 && str[0] == '\u0000')
                        {
                            textSize = _pictureTable.GetPictureSize(segmentStart);
                            if (posX == lineStartX)
                            {
                                fitChars = 1;
                            }
                            else if (posX + textSize.Width > width)
                            {
                                fitChars = 0;
                            }
                            else
                            {
                                fitChars = 1;
                            }

                            if (fitChars > 0)
                            {
                                var item = _pictureTable.GetItemAtCharPos(segmentStart);
                                // A picture that reaches the right edge, or is a metafile, raises
                                // the line's ascent to its height; other pictures keep the ascent
                                // and record in pictureOffset how far they rise above it.
                                if (item != null && (posX + textSize.Width >= width ||
                                                     item.Info.pictType == PictureHeader.PictureType.EMF ||
                                                     item.Info.pictType == PictureHeader.PictureType.WMETAFILE))
                                {
                                    eyAscentMax = Math.Max(eyAscentMax, textSize.Height);
                                }
                                else
                                {
                                    pictureOffset = eyAscentMax < textSize.Height ? textSize.Height - eyAscentMax : 0;
                                }
                            }

                            // The picture size is turned into pixels like measured text, with DpiX
                            // used for both width and height.
                            textSize.Width *= graphics.DpiX;
                            textSize.Height *= graphics.DpiX;
                            isPicture = true;
                        }
                        else
                        {
                            // Numbered or bulleted paragraph: the number text is placed once per
                            // paragraph, guarded by bulletDone, then the text start moves right by
                            // the largest of the number's width, pnindent, and the distance to the
                            // left indent. Example: number width 0.1 inch, pnindent 360 twips
                            // (0.25 inch), dxaLeft 720 and posX 0.25 give max(0.1, 0.25, 0.25) =
                            // 0.25, so text starts at 0.5.
                            var numbering = papCached.m_bulletFormat;
                            if (numbering.IsNumbered && !bulletDone)
                            {
                                bulletDone = true;
                                if (numbering.pnlevel != 0)
                                {
                                    // A numbering format without its own size takes the current
                                    // run's size.
                                    if (papCached.m_bulletFormat.NumberingCharProps.fontSizeH == 0)
                                    {
                                        numbering.NumberingCharProps.fontSizeH = charProps.fontSizeH;
                                    }

                                    var bulletFont = GetFontForCharFormat(numbering.NumberingCharProps);
                                    bullet = new TextSegment
                                    {
                                        Str = numbering.pntext,
                                        CharFormat = charProps,
                                        FontFamily = bulletFont.FontFamily,
                                        StartX = posX
                                    };
                                    var bulletChars = 0;
                                    var bulletStyle = new TextStyle2(color, backColor, bulletFont.Size, stringFormat);
                                    var bulletWidth =
                                        ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref bulletChars,
                                            ref eyAscentMax, ref eyDescentMax);
                                    float indent;
                                    var numberIndent = numbering.pnindent / TwipsPerInch;
                                    if (numberIndent < bulletWidth)
                                    {
                                        indent = bulletWidth;
                                    }
                                    else
                                    {
                                        indent = numberIndent;
                                    }

                                    // leftIndent is the distance from posX to the paragraph's left
                                    // indent, so text after the number lines up with that indent
                                    // when it is farther than the number's own width.
                                    var leftIndent = papCached.dxaLeft / TwipsPerInch - posX;
                                    if (indent < leftIndent)
                                    {
                                        indent = leftIndent;
                                    }

                                    posX += indent;
                                    lineStartX += indent;
                                    line.contentWidth += indent;
                                    layoutSize.Width = (width - posX - papCached.dxaRight / TwipsPerInch) *
                                                       graphics.DpiX;
                                    bullet = null;
                                }
                            }

                            // Line feeds become '\r', so the single search for '\r' below finds
                            // every hard break in the string.
                            str = NormalizeLineFeeds(str);
                            if (font.GdiCharSet == 128)
                            {
                                stringFormat.Trimming = StringTrimming.Word;
                            }

                            // GDI+ reports in fitChars how many characters fit in the single-line
                            // box; a hard break within that span cuts fitChars at the break so the
                            // line ends there.
                            textSize = graphics.MeasureString(str, font, layoutSize, stringFormat, out fitChars, out _);
                            var crIndex = str.IndexOf('\r');
                            if (crIndex != -1 && crIndex < fitChars)
                            {
                                fitChars = crIndex;
                            }

                            // When GDI+ reports that the whole string fits but its right end would
                            // pass the full width, nothing is taken, so the string moves to a new
                            // line. The comparison is done in decimal.
                            var maxWidth = (decimal) (width * graphics.DpiX);
                            if ((decimal) (posX * graphics.DpiX + textSize.Width) > maxWidth && str.Length == fitChars)
                            {
                                fitChars = 0;
                            }

                            // When no hard break ended the fit: if the fitted part has no space,
                            // the line isn't at x 0 and the string didn't fit whole, nothing is
                            // taken, so a word isn't split after earlier content on the line.
                            if (crIndex != fitChars)
                            {
                                var fitted = str.Substring(0, fitChars);
                                var lastSpace = fitted.LastIndexOf(" ");
                                if (lastSpace != -1)
                                {
                                    if (lastSpace > fitChars)
                                    {
                                        fitChars = 0;
                                    }
                                    else if (fitted.Length > fitChars)
                                    {
                                        fitChars = 0;
                                    }
                                }
                                else if (posX != 0f && fitChars < str.Length)
                                {
                                    fitChars = 0;
                                }
                            }
                        }
                    }

                    // Nothing fits, or x is already past the width. If the line has content it is
                    // closed: its height is set from the maxima, line spacing and space-before,
                    // and counted, and the maxima restart from the current run. On an empty line
                    // the code falls through so the text is placed anyway.
                    if (fitChars == 0 || posX >= width)
                    {
                        if (posX != lineStartX)
                        {
                            line.lineHeight = eyAscentMax + eyDescentMax + eyLeadingMax;
                            CalcLineSpacing(papCached.lineSpacing, eyAscentMax, ref line);
                            if (line.bParaStart)
                            {
                                var spaceBefore = papCached.dyaBefore / TwipsPerInch;
                                line.lineHeight += spaceBefore;
                                line.baseLinePos += spaceBefore;
                            }

                            totalHeight += line.lineHeight;
                            line = null;
                            // Single-line mode stops the whole format once the first line closes.
                            if (!multiLine)
                            {
                                stopFormatting = true;
                                break;
                            }

                            eyAscentMax = eyAscent;
                            eyDescentMax = eyDescent;
                            eyLeadingMax = eyLeading;
                            // A lone '\r' left after closing the line only flags the next line as
                            // a paragraph start; a '\r' followed by text is dropped and the text
                            // continues on a new paragraph-start line.
                            if (str.Length == 1 && str[0] == '\r')
                            {
                                paraStart = true;
                                str = string.Empty;
                                continue;
                            }

                            if (str.Length > 0 && str[0] == '\r')
                            {
                                paraStart = true;
                                str = str.Substring(1);
                                continue;
                            }

                            continue;
                        }
                    }

                    // Tabs are looked for only within the fitted characters; a tab there splits
                    // the text into the part before it and what follows the tab stop.
                    var hasTab = false;
                    int tabIndex;
                    for (tabIndex = 0; tabIndex < fitChars; tabIndex++)
                    {
                        if (str.Length > tabIndex && str[tabIndex] == '\t')
                        {
                            hasTab = true;
                            break;
                        }
                    }

                    // Tab-free pieces update the reported width with their right edge in pixels,
                    // which is turned back into inches at the end.
                    if (!hasTab && textSize.Width > result.Width)
                    {
                        result.Width = posX * graphics.DpiX + textSize.Width;
                    }

                    if (hasTab)
                    {
                        float yOffset;
                        // Text before the tab becomes a piece whose text carries the tab; the
                        // line's height, alignment and right indent are settled from the current
                        // maxima first.
                        if (tabIndex != 0)
                        {
                            var tabText = str.Substring(0, tabIndex);
                            var tabTextSize = graphics.MeasureString(tabText, font, layoutSize, stringFormat,
                                out fitChars, out _);
                            line.lineHeight = eyAscentMax + eyDescentMax + eyLeadingMax;
                            CalcLineSpacing(papCached.lineSpacing, eyAscentMax, ref line);
                            if (line.bParaStart)
                            {
                                var spaceBefore = papCached.dyaBefore / TwipsPerInch;
                                line.lineHeight += spaceBefore;
                                line.baseLinePos += spaceBefore;
                            }

                            line.justify = papCached.Justification;
                            line.rightIndent = papCached.dxaRight / TwipsPerInch;
                            yOffset = CalculateYOffset(eyAscent, eyDescent, charProps.vPosition, ref eyAscentMax,
                                ref eyDescentMax);
                            var advance = bullet == null;
                            var tabTextWidth = tabTextSize.Width / graphics.DpiX;
                            if (buildLines)
                            {
                                // A lone middle dot (U+00B7) before a tab is placed as a bullet at
                                // its own start; posX moves by its measured width only and not
                                // again by tabTextWidth.
                                if (IsBullet(tabText))
                                {
                                    if (bullet == null)
                                    {
                                        bullet = new TextSegment
                                        {
                                            StartX = posX,
                                            Supersubshift = eySupSuboffset,
                                            Str = tabText,
                                            CharFormat = charProps,
                                            FontFamily = font.FontFamily
                                        };
                                    }

                                    var bulletWidth =
                                        graphics.MeasureString(bullet.Str, font, layoutSize, stringFormat, out fitChars,
                                            out _).Width / graphics.DpiX;
                                    var bulletYOffset = CalculateYOffset(eyAscent, eyDescent, charProps.vPosition,
                                        ref eyAscentMax, ref eyDescentMax);
                                    line.AddPiece(bullet.Str + "\t", bullet.StartX, bulletWidth, eyLineHeight,
                                        bulletYOffset + bullet.Supersubshift, font, color, backColor);
                                    bullet = null;
                                    advance = false;
                                    posX += bulletWidth;
                                }
                                else
                                {
                                    if (bullet != null)
                                    {
                                        var bulletStyle = new TextStyle2(color, backColor, font.Size, stringFormat);
                                        ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref fitChars,
                                            ref eyAscentMax, ref eyDescentMax);
                                        bullet = null;
                                        advance = true;
                                    }

                                    line.AddPiece(tabText + "\t", posX, tabTextWidth, eyLineHeight,
                                        yOffset + eySupSuboffset, font, color, backColor);
                                }
                            }

                            line.contentWidth += tabTextSize.Width / graphics.DpiX;
                            if (advance)
                            {
                                posX += tabTextWidth;
                            }
                        }
                        else
                        {
                            line.justify = papCached.Justification;
                            line.rightIndent = papCached.dxaRight / TwipsPerInch;
                            yOffset = CalculateYOffset(eyAscent, eyDescent, charProps.vPosition, ref eyAscentMax,
                                ref eyDescentMax);
                            if (buildLines)
                            {
                                line.AddPiece("\t", posX, 0, eyLineHeight, yOffset + eySupSuboffset, font, color,
                                    backColor);
                            }
                        }

                        // FindTabStop looks up the next stop after the current x, offset by the
                        // region's left edge. The low three bits of tabType give the alignment and
                        // the next three bits the leader.
                        if (papCached.FindTabStop(posX + location.X, papCached.dxaLeft, out var tabPos,
                                out var tabType))
                        {
                            var startX = posX;
                            var tabAlign = (byte) (tabType & 7);
                            var tabLeader = (byte) ((tabType >> 3) & 7);
                            // Alignment 0 or 4 moves x straight to the stop.
                            if (tabAlign == 0 || tabAlign == 4)
                            {
                                posX = tabPos;
                            }
                            else if (tabAlign == 2)
                            {
                                // Alignment 2 right-aligns the text that follows the tab, up to
                                // the next tab or '\r' and no further than end. That text is
                                // measured with a measure-only, single-line FormatRegion call, and
                                // x moves so the text ends at the stop, provided it fits between x
                                // and the stop.
                                var nextStop = segmentStart + tabIndex + 1;
                                while (nextStop < end)
                                {
                                    if (_textBuffer.GetChar(nextStop) == '\t' || _textBuffer.GetChar(nextStop) == '\r')
                                        break;
                                    nextStop++;
                                }

                                // tabX is the stop measured from the line's start x.
                                var tabX = tabPos - lineStartX;
                                var regionLocation = location;
                                regionLocation.X = posX;
                                var regionSize = FormatRegion(regionLocation, width - papCached.dxaRight / TwipsPerInch - posX,
                                    segmentStart + tabIndex + 1, nextStop, false, false);
                                if (regionSize.Width <= tabX - posX)
                                {
                                    // Leader fill: the pattern for the leader code is repeated as
                                    // many whole times as fit the gap before the right-aligned
                                    // text.
                                    if (tabLeader != 0)
                                    {
                                        var leaderWidth = tabX - regionSize.Width - posX;
                                        string leader;
                                        switch (tabLeader)
                                        {
                                            case 1:
                                                leader = ". ";
                                                break;
                                            case 2:
                                                leader = "- ";
                                                break;
                                            case 3:
                                                leader = "_";
                                                break;
                                            case 5:
                                                leader = "= ";
                                                break;
                                            default:
                                                leader = ". ";
                                                break;
                                        }

                                        var leaderSize = graphics.MeasureString(leader, font, layoutSize, stringFormat,
                                            out _, out _);
                                        var leaderPixels = leaderWidth * graphics.DpiX;
                                        // Whole copies only. Example: a 1 inch gap at 96 dpi is 96
                                        // pixels; a pattern measuring 6 pixels repeats 96 / 6 = 16
                                        // times.
                                        var leaderCount = (int) (leaderPixels / leaderSize.Width);
                                        if (leaderCount > 0)
                                        {
                                            var leaderText = string.Empty;
                                            for (var n = 0; n < leaderCount; n++)
                                            {
                                                leaderText += leader;
                                            }

                                            leaderSize = graphics.MeasureString(leaderText, font, layoutSize,
                                                stringFormat, out _, out _);
                                            // What the whole copies leave becomes a start offset
                                            // in inches, so the leader ends against the text; a
                                            // negative remainder becomes 0.
                                            var leaderOffset = leaderPixels - leaderSize.Width;
                                            if (leaderOffset < 0f)
                                            {
                                                leaderOffset = 0f;
                                            }
                                            else
                                            {
                                                leaderOffset /= graphics.DpiX;
                                            }

                                            if (bullet != null)
                                            {
                                                var bulletStyle = new TextStyle2(color, backColor, font.Size,
                                                    stringFormat);
                                                ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle,
                                                    ref fitChars, ref eyAscentMax, ref eyDescentMax);
                                                bullet = null;
                                            }

                                            line.AddPiece(leaderText, posX + leaderOffset, leaderSize.Width,
                                                eyLineHeight, yOffset + eySupSuboffset, font, color, backColor);
                                        }
                                    }

                                    // Right-aligned text then starts at tabX minus its width.
                                    posX = tabX - regionSize.Width;
                                }
                            }
                            else if (tabAlign == 1)
                            {
                                // Alignment 1 centers the following text on the stop: x moves back
                                // by half the text's measured width, if that half fits between x
                                // and the stop.
                                var nextStop = segmentStart + tabIndex + 1;
                                while (nextStop < end)
                                {
                                    if (_textBuffer.GetChar(nextStop) == '\t' || _textBuffer.GetChar(nextStop) == '\r')
                                        break;
                                    nextStop++;
                                }

                                var tabX = tabPos - lineStartX;
                                var regionLocation = location;
                                regionLocation.X = posX;
                                var regionSize = FormatRegion(regionLocation, width - papCached.dxaRight / TwipsPerInch - posX,
                                    segmentStart + tabIndex + 1, nextStop, false, false);
                                if (regionSize.Width / 2f <= tabX - posX)
                                {
                                    posX = tabX - regionSize.Width / 2f;
                                }
                            }
                            else if (tabAlign == 3)
                            {
                                // Alignment 3 aligns on a decimal point. Digits after the tab are
                                // scanned for a '.', and any other character ends the scan. When a
                                // point is found only the text through decimalPos + 1 is measured
                                // and right-aligned to the stop; otherwise the text up to the next
                                // tab or '\r' is.
                                var nextStop = segmentStart + tabIndex + 1;
                                var decimalPos = nextStop;
                                var hasDecimal = false;
                                while (decimalPos < end)
                                {
                                    if (_textBuffer.GetChar(decimalPos) == '.')
                                    {
                                        hasDecimal = true;
                                        break;
                                    }

                                    if (!char.IsNumber(_textBuffer.GetChar(decimalPos)))
                                    {
                                        break;
                                    }

                                    decimalPos++;
                                }

                                while (nextStop < end)
                                {
                                    if (_textBuffer.GetChar(nextStop) == '\t' || _textBuffer.GetChar(nextStop) == '\r')
                                        break;
                                    nextStop++;
                                }

                                var tabX = tabPos - lineStartX;
                                var regionLocation = location;
                                regionLocation.X = posX;
                                SizeF regionSize;
                                if (hasDecimal)
                                {
                                    regionSize = FormatRegion(regionLocation, width - papCached.dxaRight / TwipsPerInch - posX,
                                        segmentStart + tabIndex + 1, decimalPos + 1, false, false);
                                }
                                else
                                {
                                    regionSize = FormatRegion(regionLocation, width - papCached.dxaRight / TwipsPerInch - posX,
                                        segmentStart + tabIndex + 1, nextStop, false, false);
                                }

                                if (regionSize.Width <= tabX - posX)
                                {
                                    posX = tabX - regionSize.Width;
                                }
                            }

                            // Only a forward move counts toward the line's content width.
                            var tabAdvance = posX - startX;
                            if (tabAdvance > 0f)
                            {
                                line.contentWidth += tabAdvance;
                            }
                        }
                        else
                        {
                            var startX = posX;
                            // Without a defined stop, x moves to the next half-inch boundary
                            // strictly beyond it; the DpiX factors cancel. Example: 0.3 gives
                            // (int)(0.8 / 0.5) = 1, so 0.5; 0.5 gives (int)(1.0 / 0.5) = 2, so
                            // 1.0.
                            posX = 0.5f * graphics.DpiX * (int) ((posX + 0.5f) / 0.5f) / graphics.DpiX;
                            var tabAdvance = posX - startX;
                            if (tabAdvance > 0f)
                            {
                                line.contentWidth += tabAdvance;
                            }
                        }

                        str = str.Substring(tabIndex + 1);
                        segmentStart += tabIndex + 1;
                    }
                    else
                    {
                        // All that is left fits: the whole string becomes one piece, or a picture,
                        // on the current line, which stays open for the next run, and the inner
                        // loop ends.
                        if (fitChars >= str.Length)
                        {
                            line.lineHeight = eyAscentMax + eyDescentMax + eyLeadingMax;
                            CalcLineSpacing(papCached.lineSpacing, eyAscentMax, ref line);
                            if (line.bParaStart)
                            {
                                var spaceBefore = papCached.dyaBefore / TwipsPerInch;
                                line.lineHeight += spaceBefore;
                                line.baseLinePos += spaceBefore;
                            }

                            line.justify = papCached.Justification;
                            line.rightIndent = papCached.dxaRight / TwipsPerInch;
                            var pieceYOffset = CalculateYOffset(eyAscent, eyDescent, charProps.vPosition,
                                ref eyAscentMax, ref eyDescentMax);
                            var pieceWidth = textSize.Width / graphics.DpiX;
                            if (buildLines)
                            {
                                // Cell lines and body lines get the same piece or picture here;
                                // the two branches differ only in which lists already hold the
                                // line.
                                if (_genTableStripes)
                                {
                                    var cellYOffset = pieceYOffset + eySupSuboffset;
                                    if (!isPicture)
                                    {
                                        if (bullet != null)
                                        {
                                            var bulletStyle = new TextStyle2(color, backColor, font.Size, stringFormat);
                                            ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref fitChars,
                                                ref eyAscentMax, ref eyDescentMax);
                                            bullet = null;
                                        }

                                        line.AddPiece(str, posX, pieceWidth, eyLineHeight, cellYOffset, font, color,
                                            backColor, hyperlink);
                                    }
                                    else
                                    {
                                        // A picture piece records the picture index at this
                                        // character and its offset above the ascent.
                                        line.AddPicture(posX, pictureOffset, _pictureTable.GetPictureIndex(segmentStart));
                                    }
                                }
                                else if (!isPicture)
                                {
                                    if (bullet != null)
                                    {
                                        var bulletStyle = new TextStyle2(color, backColor, font.Size, stringFormat);
                                        ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref fitChars,
                                            ref eyAscentMax, ref eyDescentMax);
                                        bullet = null;
                                    }

                                    line.AddPiece(str, posX, pieceWidth, eyLineHeight, pieceYOffset + eySupSuboffset,
                                        font, color, backColor, hyperlink);
                                }
                                else
                                {
                                    line.AddPicture(posX, pictureOffset, _pictureTable.GetPictureIndex(segmentStart));
                                }
                            }

                            posX += pieceWidth;
                            line.contentWidth += pieceWidth;
                            break;
                        }

                        // Only part of the string fits. consumed is what goes on this line; when
                        // nothing fitted but the string starts with '\r', just the break is
                        // consumed.
                        line.contentWidth += textSize.Width / graphics.DpiX;
                        var consumed = fitChars;
                        var suppressParaStart = false;
                        if (consumed == 0 && str.Length > 0 && str[0] == '\r')
                        {
                            consumed = 1;
                            // When more follows that '\r', the next line isn't flagged as a
                            // paragraph start by the code below.
                            suppressParaStart = str.Length != 1;
                        }

                        // Nothing can be consumed on an empty line: the whole remaining string is
                        // placed as one piece reaching past the width, the line closes, and the
                        // run's leftover text isn't carried into the next pass.
                        if (consumed == 0)
                        {
                            line.lineHeight = eyAscentMax + eyDescentMax + eyLeadingMax;
                            CalcLineSpacing(papCached.lineSpacing, eyAscentMax, ref line);
                            if (line.bParaStart)
                            {
                                var spaceBefore = papCached.dyaBefore / TwipsPerInch;
                                line.lineHeight += spaceBefore;
                                line.baseLinePos += spaceBefore;
                            }

                            line.justify = papCached.Justification;
                            line.rightIndent = papCached.dxaRight / TwipsPerInch;
                            // The baseline offset is worked out inline the same way
                            // CalculateYOffset does: a vertical position in points shifts it by
                            // vPosition / 72 inch and grows the line's ascent or descent to fit.
                            var baseOffset = eyAscent;
                            if (charProps.vPosition != 0)
                            {
                                var vOffset = charProps.vPosition / 72f;
                                if (vOffset > 0f)
                                {
                                    if (eyAscent + vOffset > eyAscentMax)
                                    {
                                        eyAscentMax = eyAscent + vOffset;
                                    }
                                }
                                else if (eyDescent - vOffset > eyDescentMax)
                                {
                                    eyDescentMax = eyDescent - vOffset;
                                }

                                baseOffset += vOffset;
                            }

                            if (buildLines)
                            {
                                if (_genTableStripes)
                                {
                                    var cellYOffset = baseOffset + eySupSuboffset;
                                    if (!isPicture)
                                    {
                                        if (bullet != null)
                                        {
                                            var bulletStyle = new TextStyle2(color, backColor, font.Size, stringFormat);
                                            ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref fitChars,
                                                ref eyAscentMax, ref eyDescentMax);
                                            bullet = null;
                                        }

                                        line.AddPiece(str, posX, textSize.Width / graphics.DpiX, eyLineHeight,
                                            cellYOffset, font, color, backColor, hyperlink);
                                    }
                                    else
                                    {
                                        line.AddPicture(posX, pictureOffset, _pictureTable.GetPictureIndex(segmentStart));
                                    }
                                }
                                else if (!isPicture)
                                {
                                    if (bullet != null)
                                    {
                                        var bulletStyle = new TextStyle2(color, backColor, font.Size, stringFormat);
                                        ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref fitChars,
                                            ref eyAscentMax, ref eyDescentMax);
                                        bullet = null;
                                    }

                                    line.AddPiece(str, posX, textSize.Width / graphics.DpiX, eyLineHeight,
                                        baseOffset + eySupSuboffset, font, color, backColor, hyperlink);
                                }
                                else
                                {
                                    line.AddPicture(posX, pictureOffset, _pictureTable.GetPictureIndex(segmentStart));
                                }
                            }

                            totalHeight += line.lineHeight;
                            line = null;
                            if (!multiLine)
                            {
                                stopFormatting = true;
                                break;
                            }

                            if (str.Length == 1 && str[0] == '\r')
                            {
                                paraStart = true;
                            }

                            // The next line's maxima start from the current run's metrics.
                            eyAscentMax = eyAscent;
                            eyDescentMax = eyDescent;
                            eyLeadingMax = eyLeading;
                            break;
                        }

                        // Partial line: the fitted part becomes a piece, the line's height is
                        // counted, and the line closes, except when a picture isn't followed by
                        // '\r', where the line stays open and x moves past the picture.
                        line.lineHeight = eyAscentMax + eyDescentMax + eyLeadingMax;
                        CalcLineSpacing(papCached.lineSpacing, eyAscentMax, ref line);
                        if (line.bParaStart)
                        {
                            var spaceBefore = papCached.dyaBefore / TwipsPerInch;
                            line.lineHeight += spaceBefore;
                            line.baseLinePos += spaceBefore;
                        }

                        line.justify = papCached.Justification;
                        line.rightIndent = papCached.dxaRight / TwipsPerInch;
                        var partYOffset = CalculateYOffset(eyAscent, eyDescent, charProps.vPosition,
                            ref eyAscentMax, ref eyDescentMax);
                        if (buildLines)
                        {
                            if (_genTableStripes)
                            {
                                var cellYOffset = partYOffset + eySupSuboffset;
                                if (!isPicture)
                                {
                                    if (bullet != null)
                                    {
                                        var bulletStyle = new TextStyle2(color, backColor, font.Size, stringFormat);
                                        ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref fitChars,
                                            ref eyAscentMax, ref eyDescentMax);
                                        bullet = null;
                                    }

                                    line.AddPiece(str.Substring(0, consumed), posX, textSize.Width / graphics.DpiX,
                                        eyLineHeight, cellYOffset, font, color, backColor, hyperlink);
                                }
                                else
                                {
                                    line.AddPicture(posX, pictureOffset, _pictureTable.GetPictureIndex(segmentStart));
                                }
                            }
                            else if (!isPicture)
                            {
                                if (bullet != null)
                                {
                                    var bulletStyle = new TextStyle2(color, backColor, font.Size, stringFormat);
                                    ApplyBullet(graphics, line, layoutSize, bullet, bulletStyle, ref fitChars,
                                        ref eyAscentMax, ref eyDescentMax);
                                    bullet = null;
                                }

                                line.AddPiece(str.Substring(0, consumed), posX, textSize.Width / graphics.DpiX,
                                    eyLineHeight, partYOffset + eySupSuboffset, font, color, backColor, hyperlink);
                            }
                            else
                            {
                                line.AddPicture(posX, pictureOffset, _pictureTable.GetPictureIndex(segmentStart));
                            }
                        }

                        totalHeight += line.lineHeight;
                        if (isPicture && segmentStart < _textBuffer.Length - 1 &&
                            _textBuffer.GetChar(segmentStart + 1) != '\r')
                        {
                            var pictureWidth = textSize.Width / graphics.DpiX;
                            posX += pictureWidth;
                            line.contentWidth += pictureWidth;
                        }
                        else
                        {
                            // The line is closed: it stays in the list with its height counted,
                            // and the maxima restart from the current run.
                            line = null;
                            if (!multiLine)
                            {
                                stopFormatting = true;
                                break;
                            }

                            eyAscentMax = eyAscent;
                            eyDescentMax = eyDescent;
                            eyLeadingMax = eyLeading;
                        }

                        // A line that ends on a break starts a new paragraph unless suppressed
                        // above.
                        if (consumed > 0)
                        {
                            var lastChar = str[consumed - 1];
                            if (lastChar == '\n' || lastChar == '\r')
                            {
                                if (!suppressParaStart)
                                {
                                    paraStart = true;
                                }
                            }
                            else if (consumed < str.Length - 1)
                            {
                                // A break just after the fitted text is consumed too when at least
                                // one more character follows it, so the next line doesn't begin
                                // with it.
                                lastChar = str[consumed];
                                if (lastChar == '\n' || lastChar == '\r')
                                {
                                    consumed++;
                                }
                            }
                        }

                        // Drop the placed characters; a lone '\r' left over only flags the next
                        // line as a paragraph start.
                        str = str.Substring(consumed);
                        segmentStart += consumed;
                        if (str.Length == 1 && str[0] == '\r')
                        {
                            paraStart = true;
                            str = string.Empty;
                        }
                    }
                }

                if (stopFormatting)
                    break;
            }

            // A line still open at the end is counted so the returned height covers it.
            if (line != null)
            {
                totalHeight += line.lineHeight;
            }

            // Width was gathered in pixels; dividing by DpiX gives inches like the height.
            result.Height = totalHeight;
            result.Width = result.Width / graphics.DpiX;
            graphics.Dispose();
            bitmap.Dispose();
            return result;
        }

        /// <summary>
        /// Adds the number or bullet text as a piece at its saved start x, using a new font of the
        /// bullet's family at the style's size, raises the line's ascent and descent maxima to fit
        /// it, and returns its width in inches. charsFitted receives the GDI+ fit count.
        /// </summary>
        private static float ApplyBullet(Graphics graphics, TextLine2 line, SizeF layoutSize, TextSegment bullet,
            TextStyle2 style, ref int charsFitted, ref float ascentMax, ref float descentMax)
        {
            var font = new Font(bullet.FontFamily, style.FontSize);
            var scale = font.SizeInPoints / 72f / bullet.FontFamily.GetEmHeight(font.Style);
            var lineHeight = bullet.FontFamily.GetLineSpacing(font.Style) * scale;
            var ascent = bullet.FontFamily.GetCellAscent(font.Style) * scale;
            var descent = bullet.FontFamily.GetCellDescent(font.Style) * scale;
            if (ascentMax < ascent)
            {
                ascentMax = ascent;
            }

            if (descentMax < descent)
            {
                descentMax = descent;
            }

            var width = graphics.MeasureString(bullet.Str, font, layoutSize, style.StringFormat, out charsFitted,
                out _).Width / graphics.DpiX;
            float yOffset = CalculateYOffset(ascent, descent, bullet.CharFormat.vPosition, ref ascentMax,
                ref descentMax);
            line.AddPiece(bullet.Str + "\t", bullet.StartX, width, lineHeight, yOffset + bullet.Supersubshift, font,
                style.TextColor, style.BackColor);
            return width;
        }

        /// <summary>
        /// True only for a single middle-dot character.
        /// </summary>
        private static bool IsBullet(string text)
        {
            return text.Length == 1 && text[0] == '\u00B7';
        }

        /// <summary>
        /// Returns the distance, in inches, from the line's reference to the text baseline: the
        /// ascent, plus valign / 72 when valign is set. A positive valign raises the ascent
        /// maximum, a negative one the descent maximum. Example: ascent 0.15 and valign 6 give 0.15
        /// + 6 / 72 = 0.233, and eyAscent becomes at least 0.233.
        /// </summary>
        private static float CalculateYOffset(float ascent, float descent, int valign, ref float eyAscent,
            ref float eyDescent)
        {
            var baselineOffset = ascent;
            if (valign != 0)
            {
                var yOffset = valign / 72f;
                if (yOffset > 0f)
                {
                    if (ascent + yOffset > eyAscent)
                        eyAscent = ascent + yOffset;
                }
                else if (descent - yOffset > eyDescent)
                {
                    eyDescent = descent - yOffset;
                }

                baselineOffset += yOffset;
            }

            return baselineOffset;
        }

        /// <summary>
        /// Walks the buffer from just after a table's start marker to its code-6 end marker and
        /// formats every cell met, returning the end marker's position, or the buffer length if the
        /// walk runs off the end. Codes drive a row and column counter: 2 advances the row, 5
        /// resets the column, 3 advances the column and formats that cell. While _genTableStripes
        /// is set, lines appended to _lines during the walk are removed afterwards, leaving them
        /// only in each cell's Lines.
        /// </summary>
        private int FormatTableRegion(ReportTable table, PointF location, float width, int position, int endPosition,
            bool buildLines, bool multiLine)
        {
            var column = -1;
            var row = -1;
            var count = 0;
            position++;
            // Remembers where cell lines begin in _lines so they can be cut back out.
            if (_genTableStripes)
                count = _lines.Count;
            // The character after the table's start marker begins the scan.
            var ch = _textBuffer.GetChar(position);
            while (true)
            {
                switch (ch)
                {
                    case '\u0001':
                        break;
                    case '\u0002':
                        row++;
                        break;
                    case '\u0005':
                        column = -1;
                        break;
                    case '\u0003':
                    {
                        column++;
                        // A cell code with no matching cell is skipped without formatting.
                        var cellAt = table.GetCellAt(row, column);
                        if (cellAt == null)
                        {
                            position++;
                            ch = _textBuffer.GetChar(position);
                            continue;
                        }

                        var cellLocation = location;
                        cellLocation.X = 0f;
                        // The cell's layout width comes from GetContentlayoutWidth, or from the
                        // cell's xWidth in inches when that yields 0.
                        width = cellAt.GetContentlayoutWidth(width, table.isDesignTime);
                        if (width == 0f)
                        {
                            width = TableCell2.CalculateValue(null, cellAt.TableCellInfo.xWidth, UnitType.Inches);
                        }

                        // Each cell starts with no line list and with its own justification; 6 is
                        // put back afterwards so text outside cells isn't affected.
                        _cellLines = null;
                        _cellAlignment = cellAt.TableCellInfo.justification;
                        var sizeF = FormatRegion(cellLocation, width, cellAt.CurrentPosition, cellAt.EndPosition - 1,
                            buildLines, multiLine);
                        _cellAlignment = 6;
                        // In the sizing pass each cell reports its measured size with the row's
                        // height to set its minimum size.
                        if (!_genTableStripes)
                        {
                            cellAt.SetMinSize(sizeF, ((ReportTableRow) table.Rows[row]).TableRowInfo.m_height);
                        }

                        // In the sizing pass _cellLines stays null, so the cell's lines are
                        // cleared; the building pass gives the cell its line list.
                        cellAt.Lines = _cellLines;
                        break;
                    }
                }

                position++;
                // Running off the buffer returns at once, without trimming _lines.
                if (position >= _textBuffer.Length)
                {
                    return position;
                }

                ch = _textBuffer.GetChar(position);
                // Reaching the end marker stops the walk with position on it, which the callers
                // check for code 6.
                if (ch == '\u0006')
                    break;
            }

            if (_genTableStripes)
            {
                // Only the lines appended since the walk began are removed; earlier lines stay.
                var removeCount = _lines.Count - count;
                _lines.RemoveRange(count, removeCount);
            }

            return position;
        }

        /// <summary>
        /// Builds or reuses the Font for a run: face from the font table (a default FontInfo2 when
        /// there is no table), style from bold, italic, strike and any underline, size as half of
        /// fontSizeH (1 when that is 0 or less), shrunk for super- or subscript. Any exception
        /// yields 10-point regular Arial. Example: fontSizeH 24 gives 12 points, and as subscript
        /// 12 * 0.65 = 7.8.
        /// </summary>
        private Font GetFontForCharFormat(CharacterProperties charFormat)
        {
            try
            {
                FontInfo2 fontInfo;
                if (_fontTable == null)
                {
                    fontInfo = new FontInfo2();
                }
                else
                {
                    // The font index is used as is; an exception from the lookup lands in the
                    // Arial fallback.
                    fontInfo = _fontTable[(int) charFormat.iFontIndex];
                }

                var fontStyle = FontStyle.Regular;
                if (charFormat.bBold)
                {
                    fontStyle |= FontStyle.Bold;
                }

                if (charFormat.bItalic)
                {
                    fontStyle |= FontStyle.Italic;
                }

                if (charFormat.bStrike)
                {
                    fontStyle |= FontStyle.Strikeout;
                }

                if (charFormat.underlineStyle != 0)
                {
                    fontStyle |= FontStyle.Underline;
                }

                var faceName = fontInfo.m_faceName;
                // Empty face names and Helvetica map to Arial, Courier to Courier New.
                if (string.IsNullOrEmpty(faceName) || faceName == "Helvetica")
                {
                    faceName = "Arial";
                }
                else if (faceName == "Courier")
                {
                    faceName = "Courier New";
                }

                float size = charFormat.fontSizeH <= 0 ? 1f : charFormat.fontSizeH / 2f;
                if (charFormat.supersubscript != 0)
                {
                    size *= 0.65f;
                }

                return _fontCache.GetFont(faceName, size, fontStyle, (byte) fontInfo.charSet);
            }
            catch (Exception)
            {
                return _fontCache.GetFont("Arial", 10, FontStyle.Regular);
            }
        }

        /// <summary>
        /// Sets the baseline to baseLine and applies paragraph line spacing to the natural height
        /// already in line.lineHeight. With fMultLinespace the height scales by dyaLine / 240, so
        /// 360 gives 1.5 lines. A positive dyaLine is a minimum in twips: a natural 0.2 inch with
        /// dyaLine 432 becomes 0.3 inch and the baseline moves down 0.1.
        /// </summary>
        private static void CalcLineSpacing(LineSpacing2 spacing, float baseLine, ref TextLine2 line)
        {
            line.baseLinePos = baseLine;
            if (spacing.fMultLinespace)
            {
                var factor = spacing.dyaLine / 240f;
                line.lineHeight *= factor;
            }
            else if (spacing.dyaLine != 0)
            {
                if (spacing.dyaLine < 0)
                {
                    // A negative dyaLine is an exact height of -dyaLine twips, and the baseline
                    // moves by the height change. Example: -288 sets 0.2 inch, and a natural 0.25
                    // line moves its baseline up by 0.05.
                    var exact = -spacing.dyaLine / TwipsPerInch;
                    if (exact > line.lineHeight)
                    {
                        line.baseLinePos += exact - line.lineHeight;
                    }
                    else
                    {
                        line.baseLinePos += exact - line.lineHeight;
                    }

                    line.lineHeight = exact;
                }
                else
                {
                    var atLeast = spacing.dyaLine / TwipsPerInch;
                    if (atLeast > line.lineHeight)
                    {
                        var extra = atLeast - line.lineHeight;
                        line.lineHeight = atLeast;
                        line.baseLinePos += extra;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the formatted lines into area, given in inches, on a GDI+ Graphics, converting to
        /// device pixels with g's DPI. Lines are drawn top down from the area's top until one
        /// starts below the area's bottom or the drawn height reaches height inches; startY and
        /// height also go to table rendering. Low-quality text hints are switched to
        /// ClearTypeGridFit for the call and restored afterwards.
        /// </summary>
        public void Render(Graphics g, RectangleF area, float startY, float height)
        {
            var pixelArea = new RectangleF(area.Left * g.DpiX, area.Top * g.DpiY, area.Width * g.DpiX,
                area.Height * g.DpiY);
            if (_lines == null)
                return;
            var hintChanged = false;
            // The original hint is saved so it can be restored at the end.
            var textRenderingHint = g.TextRenderingHint;
            if (textRenderingHint == TextRenderingHint.SystemDefault ||
                textRenderingHint == TextRenderingHint.SingleBitPerPixel ||
                textRenderingHint == TextRenderingHint.SingleBitPerPixelGridFit)
            {
                hintChanged = true;
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            }

            var layoutRectangle = RectangleF.Empty;
            layoutRectangle.Y = area.Top;
            // GenericTypographic formatting leaves out the padding GDI+ adds around strings by
            // default.
            var stringFormat = new StringFormat(StringFormat.GenericTypographic) {FormatFlags = 0};
            var count = _lines.Count;
            layoutRectangle.Y = pixelArea.Top;
            for (var i = 0; i < count; i++)
            {
                var line = _lines[i];
                // Area bottom in pixels; a line starting below it ends drawing.
                var bottom = area.Bottom * g.DpiY;
                if (layoutRectangle.Y > bottom)
                    break;
                var pieceCount = line.GetPieceCount();
                var isLastLine = false;
                // For a justified line (justify 3), the last line of a paragraph, one followed by
                // a paragraph start or by no line, is drawn left-aligned instead of spread.
                if (line.justify == 3)
                {
                    if (i < count - 1)
                    {
                        if (_lines[i + 1].bParaStart)
                        {
                            isLastLine = true;
                        }
                    }
                    else if (i == count - 1)
                    {
                        isLastLine = true;
                    }
                }

                // Justified lines with more than one piece and no pictures go to
                // RenderJustifiedLine as a whole; everything else is drawn piece by piece.
                if (line.justify == 3 && pieceCount > 1 && !isLastLine && !line.ContainsImages)
                {
                    RenderJustifiedLine(g, layoutRectangle, stringFormat, pixelArea, line);
                }
                else
                {
                    var firstX = 0f;
                    for (var j = 0; j < pieceCount; j++)
                    {
                        var piece = line.GetPiece(j);
                        if (j == 0)
                        {
                            firstX = piece.OffsetX * g.DpiX;
                        }

                        // Each piece's box starts at its x offset and runs to the area's right
                        // edge; its height is the piece's stored line height, cut at the area's
                        // bottom.
                        layoutRectangle.X = pixelArea.Left + piece.OffsetX * g.DpiX;
                        layoutRectangle.Width = pixelArea.Width - piece.OffsetX * g.DpiX;
                        layoutRectangle.Height = piece.fontHeightInch * g.DpiY;
                        if (layoutRectangle.Y + layoutRectangle.Height > bottom)
                        {
                            layoutRectangle.Height = bottom - layoutRectangle.Y;
                        }

                        stringFormat.FormatFlags = 0;
                        // Right alignment (justify 2) shifts every piece by the free width to the
                        // left of the content: area width minus content width, less the first
                        // piece's x.
                        if (line.justify == 2)
                        {
                            var rightOffset = (area.Width - line.contentWidth) * g.DpiY - firstX;
                            if (j == pieceCount - 1)
                            {
                                if (pieceCount == 1)
                                {
                                    stringFormat.Alignment = StringAlignment.Near;
                                }
                                else
                                {
                                    stringFormat.Alignment = StringAlignment.Far;
                                    stringFormat.FormatFlags |= StringFormatFlags.FitBlackBox;
                                }

                                layoutRectangle.X += rightOffset;
                                layoutRectangle.Width -= rightOffset;
                            }
                            else
                            {
                                stringFormat.Alignment = StringAlignment.Near;
                                layoutRectangle.X += rightOffset;
                                layoutRectangle.Width -= rightOffset;
                                layoutRectangle.X -= line.rightIndent;
                            }
                        }

                        // A table piece, with a table index and no picture, draws its table at the
                        // piece's location in inches.
                        if (piece.tableIndex != -1 && piece.pictureIndex == -1)
                        {
                            var location = new PointF(layoutRectangle.X / g.DpiX, layoutRectangle.Y / g.DpiY);
                            _tableList.RenderToGraphics(g, piece.tableIndex, location, startY, height);
                        }
                        else if (piece.pictureIndex == -1)
                        {
                            var y = layoutRectangle.Y;
                            // Text is lowered from the line top to its baseline position, line
                            // baseline minus the piece's yOffset, in pixels; the original y is put
                            // back after drawing.
                            layoutRectangle.Y += (line.baseLinePos - piece.yOffset) * g.DpiY;
                            if (line.justify != 1 && line.justify != 2 && line.justify != 3 ||
                                line.justify == 3 & isLastLine)
                            {
                                // Left-aligned text, and the last line of a justified paragraph,
                                // is drawn at the box's top-left point.
                                stringFormat.Alignment = StringAlignment.Near;
                                var point = new PointF(layoutRectangle.Left, layoutRectangle.Top);
                                var brush = new SolidBrush(piece.color);
                                // A background is filled at the line top with the measured text
                                // size before the text is drawn over it.
                                if (piece.backColor != Color.Empty)
                                {
                                    var brush2 = new SolidBrush(piece.backColor);
                                    var sizeF = g.MeasureString(piece.Text, piece.font, point, stringFormat);
                                    g.FillRectangle(brush2, point.X, y, sizeF.Width, sizeF.Height);
                                    brush2.Dispose();
                                }
                                g.DrawString(piece.Text, piece.font, brush, point, stringFormat);
                                brush.Dispose();
                            }
                            else if (line.justify == 2)
                            {
                                // Right-aligned pieces are drawn into the box without trailing
                                // whitespace; right-to-left lines add the direction flag.
                                var text = piece.Text.TrimEnd(Array.Empty<char>());
                                if (text.Length != 0)
                                {
                                    if (line.righttoleft != 0)
                                    {
                                        stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                                    }

                                    var brush2 = new SolidBrush(piece.color);
                                    if (piece.backColor != Color.Empty)
                                    {
                                        var brush3 = new SolidBrush(piece.backColor);
                                        g.FillRectangle(brush3, layoutRectangle.Left, y, piece.width,
                                            line.lineHeight);
                                        brush3.Dispose();
                                    }
                                    g.DrawString(text, piece.font, brush2, layoutRectangle, stringFormat);
                                    brush2.Dispose();
                                }
                            }
                            else if (line.justify == 1)
                            {
                                // Centered pieces lose trailing whitespace and shift right by half
                                // the free width of the line.
                                stringFormat.Alignment = StringAlignment.Center;
                                var trimmedText = piece.Text.TrimEnd(Array.Empty<char>());
                                if (trimmedText.Length != 0)
                                {
                                    stringFormat = new StringFormat(StringFormat.GenericTypographic)
                                    {
                                        Alignment = StringAlignment.Near,
                                        FormatFlags = 0
                                    };
                                    if (line.righttoleft != 0)
                                    {
                                        stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                                    }

                                    var centerOffset = (pixelArea.Width - line.contentWidth * g.DpiX - firstX) / 2f;
                                    layoutRectangle.Width -= centerOffset;
                                    layoutRectangle.X += centerOffset;
                                    var brush2 = new SolidBrush(piece.color);
                                    if (piece.backColor != Color.Empty)
                                    {
                                        var brush4 = new SolidBrush(piece.backColor);
                                        g.FillRectangle(brush4, layoutRectangle.Left, y, piece.width,
                                            line.lineHeight);
                                        brush4.Dispose();
                                    }

                                    g.DrawString(trimmedText, piece.font, brush2, layoutRectangle, stringFormat);
                                    brush2.Dispose();
                                }
                            }
                            else if (line.justify == 3)
                            {
                                // Justified line drawn piece by piece, that is with one piece or
                                // with pictures. Text wider than the area is drawn under a
                                // horizontal scale of 1 + excess / area width, and the transform
                                // is restored afterwards; otherwise the free width is shared among
                                // the whitespace gaps.
                                var text = piece.Text;
                                if (j == pieceCount - 1)
                                {
                                    text = text.TrimEnd(Array.Empty<char>());
                                }

                                stringFormat = new StringFormat(StringFormat.GenericTypographic)
                                {
                                    Alignment = StringAlignment.Near, FormatFlags = 0
                                };
                                var brush2 = new SolidBrush(piece.color);
                                var ranges = new[] {new CharacterRange(0, text.Length)};
                                // The whole text is one measurable range, so its drawn bounds can
                                // be compared with the area width.
                                stringFormat.SetMeasurableCharacterRanges(ranges);
                                if (text.Length != 0)
                                {
                                    var bounds = g.MeasureCharacterRanges(text, piece.font, layoutRectangle, stringFormat)[0]
                                        .GetBounds(g);
                                    if (bounds.Width > pixelArea.Width)
                                    {
                                        var scale = (bounds.Width - pixelArea.Width) / pixelArea.Width;
                                        var transform = g.Transform.Clone();
                                        g.ScaleTransform(1f + scale, 1f);
                                        g.DrawString(text, piece.font, brush2, layoutRectangle, stringFormat);
                                        g.Transform = transform;
                                    }
                                    else
                                    {
                                        // Each run of whitespace counts as one gap: "a  b c" has
                                        // two gaps.
                                        var spaceCount = 0;
                                        for (var k = 0; k < text.Length; k++)
                                        {
                                            if (char.IsWhiteSpace(text[k]))
                                            {
                                                spaceCount++;
                                                while (k != text.Length - 1 && char.IsWhiteSpace(text[k + 1]))
                                                {
                                                    k++;
                                                }
                                            }
                                        }

                                        // Without gaps the text can't be spread; the last piece of
                                        // a multi-piece line is drawn flush right.
                                        if (spaceCount == 0)
                                        {
                                            if (pieceCount > 1 && j == pieceCount - 1)
                                            {
                                                var stringFormat2 = (StringFormat) stringFormat.Clone();
                                                stringFormat2.Alignment = StringAlignment.Far;
                                                g.DrawString(text, piece.font, brush2, layoutRectangle, stringFormat2);
                                                stringFormat = stringFormat2;
                                            }
                                            else
                                            {
                                                g.DrawString(text, piece.font, brush2, layoutRectangle, stringFormat);
                                            }
                                        }
                                        else
                                        {
                                            // Gap positions are the first index of each whitespace
                                            // run. Words are cut at those positions, so every word
                                            // but the first carries the whitespace before it into
                                            // its measured width. Free width is the available
                                            // width minus all word widths, and each gap gets
                                            // freeWidth / spaceCount. Example: 400 pixels and
                                            // words measuring 50, 60 and 60 leave 230, so each of
                                            // two gaps adds 115.
                                            var spacePositions = new int[spaceCount];
                                            var spaceIndex = 0;
                                            for (var l = 0; l < text.Length; l++)
                                            {
                                                if (char.IsWhiteSpace(text[l]))
                                                {
                                                    spacePositions[spaceIndex++] = l;
                                                    while (l != text.Length - 1 && char.IsWhiteSpace(text[l + 1]))
                                                    {
                                                        l++;
                                                    }
                                                }
                                            }

                                            var textStart = 0;
                                            var left = layoutRectangle.Left;
                                            var formatFlags = stringFormat.FormatFlags;
                                            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                                            float freeWidth;
                                            if (pieceCount == 1)
                                            {
                                                freeWidth = pixelArea.Width;
                                            }
                                            else
                                            {
                                                // With several pieces the spreading happens inside
                                                // this piece's own width instead of the whole area.
                                                freeWidth = piece.width * g.DpiX;
                                                layoutRectangle.Width = freeWidth;
                                            }

                                            for (var m = 0; m < spaceCount; m++)
                                            {
                                                var word = text.Substring(textStart, spacePositions[m] - textStart);
                                                if (word.Length != 0)
                                                {
                                                    ranges = new[] {new CharacterRange(0, word.Length)};
                                                    stringFormat.SetMeasurableCharacterRanges(ranges);
                                                    bounds = g.MeasureCharacterRanges(word, piece.font, layoutRectangle,
                                                            stringFormat)[0]
                                                        .GetBounds(g);
                                                    freeWidth -= bounds.Width;
                                                }

                                                textStart = spacePositions[m];
                                            }

                                            var lastWord = text.Substring(textStart);
                                            if (lastWord.Length != 0)
                                            {
                                                ranges = new[] {new CharacterRange(0, lastWord.Length)};
                                                stringFormat.SetMeasurableCharacterRanges(ranges);
                                                bounds = g.MeasureCharacterRanges(lastWord, piece.font, layoutRectangle,
                                                    stringFormat)[0].GetBounds(g);
                                                freeWidth -= bounds.Width;
                                                textStart = 0;
                                                for (var n = 0; n < spaceCount; n++)
                                                {
                                                    var word = text.Substring(textStart, spacePositions[n] - textStart);
                                                    if (word.Length != 0)
                                                    {
                                                        ranges = new[] {new CharacterRange(0, word.Length)};
                                                        stringFormat.SetMeasurableCharacterRanges(ranges);
                                                        var bounds2 = g.MeasureCharacterRanges(word, piece.font,
                                                                layoutRectangle, stringFormat)[0]
                                                            .GetBounds(g);
                                                        g.DrawString(word, piece.font, brush2,
                                                            new PointF(left, layoutRectangle.Top), stringFormat);
                                                        left += bounds2.Width + freeWidth / spaceCount;
                                                    }

                                                    textStart = spacePositions[n];
                                                }

                                                stringFormat.FormatFlags = formatFlags;
                                                // The last word is drawn flush with the right edge:
                                                // the area's right edge for a single piece, the
                                                // piece box's right edge otherwise.
                                                if (pieceCount == 1)
                                                {
                                                    g.DrawString(lastWord, piece.font, brush2,
                                                        new PointF(pixelArea.Right - bounds.Width,
                                                            layoutRectangle.Top), stringFormat);
                                                }
                                                else
                                                {
                                                    g.DrawString(lastWord, piece.font, brush2,
                                                        new PointF(layoutRectangle.Right - bounds.Width,
                                                            layoutRectangle.Top), stringFormat);
                                                }
                                            }
                                        }
                                    }
                                }

                                brush2.Dispose();
                            }

                            layoutRectangle.Y = y;
                        }
                        else
                        {
                            // A picture's y comes from the picture table, given the line top plus
                            // the piece offset and the line's baseline, in inches.
                            var y2 = _pictureTable.CalculateImageYOffset(piece.pictureIndex,
                                layoutRectangle.Y / g.DpiY + piece.yOffset, line.baseLinePos);
                            _pictureTable.Render(g, piece.pictureIndex, layoutRectangle.X, y2 * g.DpiY);
                        }
                    }
                }

                // Move down by the line height; drawing stops once the drawn height reaches height
                // inches.
                layoutRectangle.Y += line.lineHeight * g.DpiY;
                if (layoutRectangle.Y - pixelArea.Top >= height * g.DpiY)
                {
                    break;
                }
            }

            if (hintChanged)
            {
                g.TextRenderingHint = textRenderingHint;
            }
        }

        /// <summary>
        /// A 1x1 bitmap supplies the Graphics that the justified path uses for measuring; both are
        /// disposed after the call.
        /// </summary>
        public void RenderToPage(DrawCanvas ps, PointF location, float width, float startY, float endY)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                RenderToPage(graphics, ps, location, width, startY, endY);
            }
        }

        /// <summary>
        /// Emits the lines to the canvas in inches, with no DPI conversion. Line tops are laid out
        /// from location.Y - startY, so each line sits at its offset from startY; lines ending
        /// above location.Y are skipped, and drawing stops at the first line starting past endY.
        /// Piece heights are cut at location.Y + endY - startY.
        /// </summary>
        private void RenderToPage(Graphics g, DrawCanvas ps, PointF location, float width, float startY, float endY)
        {
            if (_lines == null)
                return;
            var clipRect = new RectangleF(location.X, location.Y, width, endY - startY);
            var layoutRectangle = RectangleF.Empty;
            layoutRectangle.Y = location.Y - startY;
            var count = _lines.Count;
            for (var i = 0; i < count; i++)
            {
                var line = _lines[i];
                if (layoutRectangle.Y + line.lineHeight < location.Y)
                {
                    layoutRectangle.Y += line.lineHeight;
                    continue;
                }

                if (layoutRectangle.Y - (location.Y) + startY + FloatRoundError > endY)
                {
                    break;
                }

                // botMargin is the canvas y of the page window's bottom.
                var botMargin = location.Y + endY - startY;
                var pieceCount = line.GetPieceCount();
                var isLastLine = false;
                if (line.justify == 3)
                {
                    if (i < count - 1)
                    {
                        if (_lines[i + 1].bParaStart)
                        {
                            isLastLine = true;
                        }
                    }
                    else if (i == count - 1)
                    {
                        isLastLine = true;
                    }
                }

                // Non-final justified lines without pictures go to RenderJustifiedLineToPage,
                // which needs g for measuring.
                if (line.justify == 3 && isLastLine == false && g != null && line.ContainsImages == false)
                {
                    RenderJustifiedLineToPage(layoutRectangle, line, g, clipRect, ps);
                }
                else
                {
                    var firstX = 0f;
                    for (var j = 0; j < pieceCount; j++)
                    {
                        var piece = line.GetPiece(j);
                        if (j == 0)
                        {
                            firstX = piece.OffsetX;
                        }

                        // Piece boxes here are exactly the piece width, unlike the GDI+ path,
                        // which runs them to the area's right edge.
                        layoutRectangle.X = clipRect.Left + piece.OffsetX;
                        layoutRectangle.Width = piece.width;
                        layoutRectangle.Height = piece.fontHeightInch;
                        if (layoutRectangle.Y + layoutRectangle.Height > botMargin)
                        {
                            layoutRectangle.Height = botMargin - layoutRectangle.Y;
                        }

                        // Right-aligned pieces shift by the unused width, never by a negative
                        // amount, less the right indent.
                        if (line.justify == 2)
                        {
                            var rightOffset = clipRect.Width - line.contentWidth - firstX;
                            if (rightOffset <= 0f)
                            {
                                rightOffset = 0f;
                            }

                            layoutRectangle.X += rightOffset;
                            layoutRectangle.X -= line.rightIndent;
                        }

                        // Tables render through the table list within the page window startY to
                        // endY.
                        if (piece.tableIndex != -1 && piece.pictureIndex == -1)
                        {
                            var startPoint = new PointF(layoutRectangle.X, layoutRectangle.Y);
                            _tableList.RenderToPage(ps, piece.tableIndex, location, startPoint, width, startY, endY);
                        }
                        else if (piece.pictureIndex == -1)
                        {
                            layoutRectangle.Y += line.baseLinePos - piece.yOffset;
                            // Trailing whitespace is trimmed to decide whether there is anything
                            // to draw, except on spread justified lines where spaces count.
                            var text = string.IsNullOrEmpty(piece.Text)
                                ? string.Empty
                                : piece.Text.TrimEnd(Array.Empty<char>());
                            if (line.justify == 3 && isLastLine == false)
                            {
                                text = piece.Text;
                            }

                            if (text.Length != 0)
                            {
                                RectangleF rect;
                                var skip = false;
                                // Left alignment, and the last line of a justified paragraph, gets
                                // a box 0.1 inch wider than the piece; right alignment keeps the
                                // box; center shifts it by half the free width; a justified single
                                // piece stretches to the width left after its offset.
                                if (line.justify != 1 && line.justify != 2 && line.justify != 3 ||
                                    line.justify == 3 & isLastLine)
                                {
                                    ps.TextAlignment = TextAlignment.Left;
                                    rect = new RectangleF(layoutRectangle.Left, layoutRectangle.Top,
                                        layoutRectangle.Width + 0.1f, layoutRectangle.Height);
                                }
                                else
                                {
                                    switch (line.justify)
                                    {
                                        case 2:
                                            ps.TextAlignment = TextAlignment.Right;
                                            rect = new RectangleF(layoutRectangle.Left, layoutRectangle.Top,
                                                layoutRectangle.Width, layoutRectangle.Height);
                                            break;
                                        case 1:
                                            var centerOffset = (clipRect.Width - line.contentWidth - firstX) / 2f;
                                            ps.TextAlignment = TextAlignment.Center;
                                            rect = new RectangleF(layoutRectangle.Left + centerOffset, layoutRectangle.Top,
                                                layoutRectangle.Width, layoutRectangle.Height);
                                            break;
                                        case 3:
                                            ps.TextAlignment = TextAlignment.Justify;
                                            if (pieceCount == 1)
                                            {
                                                rect = new RectangleF(layoutRectangle.Left, layoutRectangle.Top,
                                                    width - piece.OffsetX, layoutRectangle.Height);
                                            }
                                            else
                                            {
                                                rect = new RectangleF(layoutRectangle.Left, layoutRectangle.Top,
                                                    layoutRectangle.Width, layoutRectangle.Height);
                                            }

                                            break;
                                        default:
                                            rect = default;
                                            skip = true;
                                            break;
                                    }
                                }

                                if (skip == false)
                                {
                                    // Canvas colors are assigned only when they change. Centered
                                    // lines fill the shifted box, others the unshifted piece box.
                                    if (piece.backColor != Color.Empty)
                                    {
                                        if (ps.BackColor != piece.backColor)
                                        {
                                            ps.BackColor = piece.backColor;
                                        }

                                        if (line.justify == 1)
                                        {
                                            ps.FillRect(rect.Left, rect.Top, rect.Width, rect.Height);
                                        }
                                        else
                                        {
                                            ps.FillRect(layoutRectangle.Left, layoutRectangle.Top, layoutRectangle.Width,
                                                layoutRectangle.Height);
                                        }
                                    }

                                    if (ps.ForeColor != piece.color)
                                    {
                                        ps.ForeColor = piece.color;
                                    }

                                    ps.Font = FontExtensions.ToSection(piece.font);
                                    ps.RightToLeft = line.righttoleft != 0;
                                    // A piece with a hyperlink passes its target to DrawText along
                                    // with the text.
                                    if (!string.IsNullOrEmpty(piece.hyperlink))
                                    {
                                        ps.DrawText(new[] {piece.Text}, rect.Left, rect.Top, rect.Width, rect.Height,
                                            piece.hyperlink);
                                    }
                                    else
                                    {
                                        ps.DrawText(new[] {piece.Text}, rect.Left, rect.Top, rect.Width, rect.Height);
                                    }
                                }
                            }

                            // Undo the baseline drop so the next piece starts from the line top.
                            layoutRectangle.Y -= line.baseLinePos - piece.yOffset;
                        }
                        else
                        {
                            var pictureOffset = 0f;
                            // Centered pictures shift right by half the line's free width.
                            if (line.justify == 1)
                            {
                                pictureOffset = (clipRect.Width - line.contentWidth) / 2f;
                            }

                            var yOffset = _pictureTable.CalculateImageYOffset(piece.pictureIndex,
                                layoutRectangle.Y + piece.yOffset, line.baseLinePos);
                            _pictureTable.RenderToPage(ps, piece.pictureIndex, layoutRectangle.Left + pictureOffset, yOffset);
                        }
                    }
                }

                layoutRectangle.Y += line.lineHeight;
            }
        }

        /// <summary>
        /// Spreads a line's words across the clip width on a GDI+ Graphics: first it sums the
        /// measured width of every word and counts whitespace, then shares the leftover width
        /// equally among the whitespace characters and draws word by word. Piece x offsets use a
        /// fixed 96 pixels per inch. A first piece of one character plus a tab is treated as a
        /// bullet that keeps its place, and spreading starts at the second piece.
        /// </summary>
        private static void RenderJustifiedLine(Graphics g, RectangleF rect, StringFormat format, RectangleF clipRect,
            TextLine2 line)
        {
            var pieceCount = line.GetPieceCount();
            if (pieceCount == 0)
            {
                return;
            }

            var spaceCount = 0;
            var sizeF = SizeF.Empty;
            var formatFlags = format.FormatFlags;
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            var piece = line.GetPiece(0);
            var contentStart = piece.OffsetX * 96f;
            // A leading tab piece is two characters, the second a tab; its text stays where
            // formatting put it and the free width is counted from the next piece's x.
            var leadingTab = pieceCount > 1 && piece.Text.Length == 2 && piece.Text.Substring(1) == "\t";
            if (leadingTab)
            {
                contentStart = line.GetPiece(1).OffsetX * 96f;
            }

            var freeWidth = clipRect.Width - contentStart;
            // The first and last pieces with content bound the spread text, so whitespace before
            // the first and after the last gets no share.
            var firstContentIndex = FindFirstContentIndex(line.TextPieces, leadingTab);
            var lastContentIndex = FindLastContentIndex(line.TextPieces, leadingTab);
            for (var i = 0; i < pieceCount; i++)
            {
                if (i == 0 && leadingTab)
                {
                    continue;
                }

                var piece2 = line.GetPiece(i);
                sizeF.Width = piece2.width * 96f;
                sizeF.Height = (float) (int) Math.Ceiling(piece2.font.GetHeight(g));
                var pieceText = GetPieceText(piece2.Text, i, firstContentIndex, lastContentIndex);
                // Every whitespace character counts, so two spaces in a row take two shares.
                spaceCount += GetWhiteSpaceCount(pieceText);
                var text = piece2.Text.Trim();
                if (text.Length == 0)
                {
                    // A whitespace-only last piece marks the piece before it as the last one,
                    // which RenderJustifiedLineToPage reads when placing the final word.
                    if (i == pieceCount - 1 && i - 1 >= 0)
                    {
                        line.GetPiece(i - 1).IsLastPiece = true;
                    }

                    continue;
                }

                // Words are split on single spaces only; empty entries from repeated spaces are
                // skipped.
                var words = text.Split(' ');
                var wordCount = words.Length;
                rect.Width = sizeF.Width;
                rect.Height = piece2.font.Height;
                for (var j = 0; j < wordCount; j++)
                {
                    var word = words[j];
                    if (word.Length == 0)
                    {
                        continue;
                    }

                    var ranges = new[] {new CharacterRange(0, word.Length)};
                    format.SetMeasurableCharacterRanges(ranges);
                    ranges[0] = new CharacterRange(0, word.Length);
                    var bounds = g.MeasureCharacterRanges(word, piece2.font, rect, format)[0].GetBounds(g);
                    freeWidth -= bounds.Width;
                }
            }

            // Example: 500 pixels of free width from the content start, words totalling 380 pixels
            // and 4 whitespace characters give 30 pixels per space.
            var spaceWidth = spaceCount == 0 ? 0f : freeWidth / spaceCount;
            var x = rect.X + piece.OffsetX * 96f;
            for (var k = 0; k < pieceCount; k++)
            {
                var piece3 = line.GetPiece(k);
                if (k == 1 & leadingTab)
                {
                    x = rect.X + piece3.OffsetX * 96f;
                }

                sizeF.Width = piece3.width * 96f;
                sizeF.Height = piece3.font.Height;
                var pieceText2 = GetPieceText(piece3.Text, k, firstContentIndex, lastContentIndex);
                if (pieceText2.Length != 0)
                {
                    rect.Width = sizeF.Width;
                    rect.Height = piece3.font.Height;
                    var startX = x;
                    var endX = 0f;
                    var underline = piece3.font.Underline;
                    var y = rect.Y;
                    rect.Y += (line.baseLinePos - piece3.yOffset) * g.DpiY;
                    Font font;
                    // Underlined text is drawn with a copy of the font without underline, and one
                    // line is drawn under the whole piece from its first word to its last, so the
                    // underline also spans the widened gaps.
                    if (underline)
                    {
                        var fontStyle = FontStyle.Regular;
                        if (piece3.font.Bold)
                        {
                            fontStyle |= FontStyle.Bold;
                        }

                        if (piece3.font.Italic)
                        {
                            fontStyle |= FontStyle.Italic;
                        }

                        if (piece3.font.Strikeout)
                        {
                            fontStyle |= FontStyle.Strikeout;
                        }

                        font = new Font(piece3.font, fontStyle);
                    }
                    else
                    {
                        font = new Font(piece3.font, piece3.font.Style);
                    }

                    // Drawing walks words and single whitespace characters: each whitespace item
                    // moves x by one share, each word is drawn at x and x moves by its measured
                    // width.
                    var list = SplitWordsAndSingleWhiteSpace(pieceText2);
                    for (var l = 0; l < list.Count; l++)
                    {
                        var word = list[l];
                        if (word.Trim().Length == 0)
                        {
                            x += spaceWidth;
                        }
                        else
                        {
                            var ranges = new[] {new CharacterRange(0, word.Length)};
                            format.SetMeasurableCharacterRanges(ranges);
                            ranges[0] = new CharacterRange(0, word.Length);
                            var bounds = g.MeasureCharacterRanges(word, piece3.font, rect, format)[0].GetBounds(g);
                            var brush = new SolidBrush(piece3.color);
                            g.DrawString(word, font, brush, new PointF(x, rect.Y), format);
                            x += bounds.Width;
                            brush.Dispose();
                        }
                    }

                    endX = x;
                    if (underline)
                    {
                        var emHeight = piece3.font.FontFamily.GetEmHeight(piece3.font.Style);
                        var scale = (double) piece3.font.SizeInPoints / emHeight;
                        var descent = (float) (piece3.font.FontFamily.GetCellDescent(piece3.font.Style) * scale);
                        var fontHeight = piece3.font.GetHeight(g);
                        // The underline sits at rect.Y plus the font height minus half the
                        // descent, where descent is the cell descent times points per design unit;
                        // the pen is 0.08 times the point size wide.
                        var underlineY = rect.Y + fontHeight - descent / 2f;
                        var pen = new Pen(piece3.color) {Width = piece3.font.SizeInPoints * 0.08f};
                        var point = Point.Truncate(new PointF(startX, underlineY));
                        var point2 = Point.Truncate(new PointF(endX, underlineY));
                        g.DrawLine(pen, point, point2);
                        pen.Dispose();
                    }

                    rect.Y = y;
                    font.Dispose();
                }
            }

            format.FormatFlags = formatFlags;
        }

        /// <summary>
        /// Counts every whitespace character; null gives 0.
        /// </summary>
        internal static int GetWhiteSpaceCount(string sLine)
        {
            return sLine?.Count(char.IsWhiteSpace) ?? 0;
        }

        /// <summary>
        /// Splits into words and single whitespace characters, each whitespace character its own
        /// item: "ab  c" gives "ab", " ", " ", "c". Empty input gives an empty list.
        /// </summary>
        internal static List<string> SplitWordsAndSingleWhiteSpace(string sLine)
        {
            var list = new List<string>();
            var stringBuilder = new System.Text.StringBuilder();
            foreach (var c in sLine)
            {
                if (!char.IsWhiteSpace(c))
                {
                    stringBuilder.Append(c);
                    continue;
                }

                if (stringBuilder.Length != 0)
                {
                    list.Add(stringBuilder.ToString());
                    stringBuilder.Length = 0;
                }

                list.Add(c.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            if (stringBuilder.Length != 0)
            {
                list.Add(stringBuilder.ToString());
            }

            return list;
        }

        /// <summary>
        /// Trims leading whitespace from pieces at or before the first content piece and trailing
        /// whitespace from pieces at or after the last, so a line's outer spaces get no spreading
        /// share. When no piece has content both indexes are -1, so every piece is only
        /// end-trimmed.
        /// </summary>
        internal static string GetPieceText(string sPieceText, int index, int firstIndex, int lastIndex)
        {
            var text = sPieceText;
            if (index <= firstIndex)
            {
                text = text.TrimStart(Array.Empty<char>());
            }

            if (index >= lastIndex)
            {
                text = text.TrimEnd(Array.Empty<char>());
            }

            return text;
        }

        /// <summary>
        /// Index of the first piece with non-whitespace text, skipping index 0 when it is a leading
        /// bullet tab; -1 if there is none.
        /// </summary>
        internal static int FindFirstContentIndex(IList<TextLine2.LinePiece2> textPieces, bool isFirstTabOnly)
        {
            for (var i = 0; i < textPieces.Count; i++)
            {
                if (HasContent(textPieces[i].Text, isFirstTabOnly, i))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Piece 0 never counts as content when the line starts with a bullet tab; other pieces
        /// count when they have non-whitespace text.
        /// </summary>
        private static bool HasContent(string text, bool isFirstTabOnly, int idx)
        {
            if (idx == 0 & isFirstTabOnly)
            {
                return false;
            }

            return text.Trim().Length != 0;
        }

        /// <summary>
        /// Index of the last piece with non-whitespace text, under the same rule; -1 if there is
        /// none.
        /// </summary>
        internal static int FindLastContentIndex(IList<TextLine2.LinePiece2> textPieces, bool isFirstTabOnly)
        {
            for (var i = textPieces.Count - 1; i >= 0; i--)
            {
                if (HasContent(textPieces[i].Text, isFirstTabOnly, i))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Canvas version of RenderJustifiedLine: words are measured with g.MeasureString in pixels
        /// at a fixed 96 per inch, and coordinates are divided by 96 before going to the canvas.
        /// The last word of the line's last piece, or of a piece marked IsLastPiece, is drawn in a
        /// box reaching the clip's right edge. With a background, each word is filled separately,
        /// each but the piece's last word together with the gap after it.
        /// </summary>
        internal static void RenderJustifiedLineToPage(RectangleF rect, TextLine2 line, Graphics g, RectangleF clipRect,
            DrawCanvas ps)
        {
            var pieceCount = line.GetPieceCount();
            if (pieceCount == 0)
            {
                return;
            }

            var spaceCount = 0;
            var sizeF = SizeF.Empty;
            var format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            var piece = line.GetPiece(0);
            var contentStart = piece.OffsetX * 96f;
            var leadingTab = pieceCount > 1 && piece.Text.Length == 2 && piece.Text.Substring(1) == "\t";
            if (leadingTab)
            {
                contentStart = line.GetPiece(1).OffsetX * 96f;
            }

            // clipRect is in inches here, so its width is turned into the same 96-per-inch pixels
            // as the measured words.
            var freeWidth = clipRect.Width * 96f - contentStart;
            var firstContentIndex = FindFirstContentIndex(line.TextPieces, leadingTab);
            var lastContentIndex = FindLastContentIndex(line.TextPieces, leadingTab);
            for (var i = 0; i < pieceCount; i++)
            {
                if (i == 0 && leadingTab)
                {
                    continue;
                }

                var piece2 = line.GetPiece(i);
                sizeF.Width = piece2.width * 96f;
                sizeF.Height = piece2.font.GetHeight(g) + 1f;
                var pieceText = GetPieceText(piece2.Text, i, firstContentIndex, lastContentIndex);
                spaceCount += GetWhiteSpaceCount(pieceText);
                var text = piece2.Text.Trim();
                if (text.Length == 0)
                {
                    if (i == pieceCount - 1 && i - 1 >= 0)
                    {
                        line.GetPiece(i - 1).IsLastPiece = true;
                    }

                    continue;
                }

                var words = text.Split(' ');
                var wordCount = words.Length;
                rect.Width = sizeF.Width;
                rect.Height = piece2.font.GetHeight(g) + 1f;
                for (var j = 0; j < wordCount; j++)
                {
                    var word = words[j];
                    if (word.Length == 0)
                    {
                        continue;
                    }

                    // Word widths here come from MeasureString with the typographic format, in
                    // pixels.
                    var width = g.MeasureString(word, piece2.font, rect.Size, format).Width;

                    freeWidth -= width;
                }
            }

            var spaceWidth = spaceCount == 0 ? 0f : freeWidth / spaceCount;
            // x starts at rect.X plus the first piece's offset, turned into pixels.
            var x = (rect.X + piece.OffsetX) * 96f;
            for (var k = 0; k < pieceCount; k++)
            {
                var piece3 = line.GetPiece(k);
                if (k == 1 & leadingTab)
                {
                    x = (rect.X + piece3.OffsetX) * 96f;
                }

                sizeF.Width = piece3.width * 96f;
                sizeF.Height = piece3.font.GetHeight(g) + 1f;
                var pieceText2 = GetPieceText(piece3.Text, k, firstContentIndex, lastContentIndex);
                if (pieceText2.Length != 0)
                {
                    rect.Width = sizeF.Width;
                    rect.Height = piece3.font.GetHeight(g) + 1f;
                    var startX = x;
                    var endX = 0f;
                    var underline = piece3.font.Underline;
                    var y = rect.Y;
                    rect.Y += line.baseLinePos - piece3.yOffset;
                    if (ps.ForeColor != piece3.color)
                    {
                        ps.ForeColor = piece3.color;
                    }

                    if (piece3.backColor != Color.Empty && ps.BackColor != piece3.backColor)
                    {
                        ps.BackColor = piece3.backColor;
                    }

                    // hasBackColor makes each word, with its gap, get its own background
                    // rectangle.
                    var hasBackColor = false;
                    if (piece3.backColor != Color.Empty)
                    {
                        if (ps.BackColor != piece3.backColor)
                        {
                            ps.BackColor = piece3.backColor;
                        }

                        hasBackColor = true;
                    }

                    ps.TextAlignment = TextAlignment.Justify;
                    Font font;
                    if (underline)
                    {
                        var fontStyle = FontStyle.Regular;
                        if (piece3.font.Bold)
                        {
                            fontStyle |= FontStyle.Bold;
                        }

                        if (piece3.font.Italic)
                        {
                            fontStyle |= FontStyle.Italic;
                        }

                        if (piece3.font.Strikeout)
                        {
                            fontStyle |= FontStyle.Strikeout;
                        }

                        font = new Font(piece3.font, fontStyle);
                    }
                    else
                    {
                        font = new Font(piece3.font, piece3.font.Style);
                    }

                    // The canvas gets a clone of the local font, which is disposed after the
                    // piece.
                    ps.Font = FontExtensions.ToSection((Font) font.Clone());
                    var fillX = x;
                    var list = SplitWordsAndSingleWhiteSpace(pieceText2);
                    var lastIndex = list.FindLastIndex(item => item.Trim().Length != 0);
                    for (var l = 0; l < list.Count; l++)
                    {
                        var word = list[l];
                        if (word.Trim().Length == 0)
                        {
                            x += spaceWidth;
                        }
                        else
                        {
                            var width = g.MeasureString(word, piece3.font, rect.Size, format).Width;
                            var brush = new SolidBrush(piece3.color);
                            var isLastWord = lastIndex == l;
                            // Final word of the line: its box runs from x to the clip's right
                            // edge.
                            if (isLastWord && (k == pieceCount - 1 || piece3.IsLastPiece))
                            {
                                var layoutRectangle = RectangleF.Empty;
                                layoutRectangle.X = x;
                                layoutRectangle.Y = rect.Y;
                                layoutRectangle.Width = clipRect.Right * 96f - x;
                                layoutRectangle.Height = piece3.font.GetHeight(g) + 1f;
                                if (hasBackColor)
                                {
                                    ps.FillRect(fillX / 96f, rect.Top, width / 96f, rect.Height / 96f);
                                    fillX += width;
                                }

                                ps.DrawText(new[] {word}, layoutRectangle.X / 96f, layoutRectangle.Top,
                                    rect.Width / 96f, layoutRectangle.Height / 96f);
                            }
                            else
                            {
                                if (hasBackColor)
                                {
                                    var fillWidth = width;
                                    if (!isLastWord)
                                    {
                                        fillWidth += spaceWidth;
                                    }

                                    ps.FillRect(fillX / 96f, rect.Top, fillWidth / 96f, rect.Height / 96f);
                                    fillX += fillWidth;
                                }

                                // Other words are drawn in a box as wide as the piece plus 2
                                // pixels, in inches.
                                ps.DrawText(new[] {word}, x / 96f, rect.Top, (rect.Width + 2f) / 96,
                                    rect.Height / 96);
                            }

                            x += width;
                            brush.Dispose();
                        }
                    }

                    endX = x;
                    if (underline)
                    {
                        var emHeight = piece3.font.FontFamily.GetEmHeight(piece3.font.Style);
                        var scale = (double) piece3.font.SizeInPoints / emHeight;
                        var descent = (float) (piece3.font.FontFamily.GetCellDescent(piece3.font.Style) * scale);
                        var height = piece3.font.GetHeight(g);
                        // The underline y is rect.Y in pixels plus the font height minus the full
                        // descent; it and the span ends are turned back into inches for the
                        // canvas.
                        var underlineY = rect.Y * 96f + height - descent;
                        ps.PenWidth = (short) (piece3.font.SizeInPoints * 0.08f);
                        var startPoint = new PointF(startX / 96f, underlineY / 96f);
                        var endPoint = new PointF(endX / 96f, underlineY / 96f);
                        ps.DrawLine(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
                    }

                    rect.Y = y;
                    font.Dispose();
                }
            }
        }

        /// <summary>
        /// Gives the copy its own clones of the stylesheet, paragraph list, text, runs, pictures
        /// and tables, plus new lists holding the same colors, hyperlinks and TextLine2 objects;
        /// the font table is shared. Fields not copied here, such as the device info, stay at their
        /// defaults in the copy.
        /// </summary>
        public object Clone()
        {
            var clone = new TextFlowLayout(_fontTable);
            if (_styleSheet != null)
            {
                clone._styleSheet = (StyleSheet2) _styleSheet.Clone();
            }

            if (_paraList != null)
            {
                clone._paraList = (ParagraphPropertyList) _paraList.Clone();
            }

            if (_colorTable != null)
            {
                clone._colorTable = new List<int>(_colorTable);
            }

            if (_textBuffer != null)
            {
                clone._textBuffer = (TextBuffer) _textBuffer.Clone();
            }

            if (_textRuns != null)
            {
                clone._textRuns = (TextRunList) _textRuns.Clone();
            }

            if (_pictureTable != null)
            {
                clone._pictureTable = (RichTextDocument.PictureTable) _pictureTable.Clone();
            }

            if (_tableList != null)
            {
                clone._tableList = (TableList) _tableList.Clone();
            }

            if (_lines != null)
            {
                clone._lines = new List<TextLine2>(_lines);
            }

            if (_hyperlinks != null)
            {
                clone._hyperlinks = new List<string>(_hyperlinks);
            }

            clone._documentHeight = _documentHeight;
            return clone;
        }

        #region Internal properties

        /// <summary>
        /// The built line list itself, not a copy; null before any building format pass.
        /// </summary>
        internal List<TextLine2> Lines => _lines;

        #endregion

        /// <summary>
        /// Marked conditional on DEBUG, so calls to it are left out unless DEBUG is defined; it
        /// only reads each piece.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        internal void DebugLines(TextLine2 line)
        {
            var pieceCount = line.GetPieceCount();
            for (var i = 0; i < pieceCount; i++)
            {
                line.GetPiece(i);
            }
        }

        /// <summary>
        /// Empty, and conditional on DEBUG like DebugLines.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        internal void DebugString(string str)
        {
        }

        // Replaces \r\n and \n with \r.
        private static string NormalizeLineFeeds(string text)
        {
            // Text with no line feed or return comes back as is, without the two Replace passes.
            if (string.IsNullOrEmpty(text) || text.IndexOfAny(new[] {'\n', '\r'}) < 0)
                return text;
            return text.Replace("\r\n", "\r").Replace("\n", "\r");
        }

        /// <summary>
        /// Pending number or bullet text: where it starts on the line, its font family, character
        /// format and baseline shift, as used by ApplyBullet.
        /// </summary>
        private class TextSegment
        {
            public CharacterProperties CharFormat;
            public FontFamily FontFamily;
            public string Str;
            public float Supersubshift;
            public float Width;
            public float StartX;
        }

        /// <summary>
        /// Caches fonts by a string key of family name, size and style. A face that fails to
        /// construct falls back to Arial at the same size and style, and that fallback is stored
        /// under the requested key, so later requests get it without retrying.
        /// </summary>
        private class FontCache
        {
            private readonly Hashtable _hash = new Hashtable();

            public Font GetFont(string familyName, float emSize, FontStyle style)
            {
                // Example key: family Arial, size 12 and style Bold give "Arial12Bold".
                var key = familyName + emSize + style;
                if (_hash.Contains(key))
                {
                    return (Font) _hash[key];
                }

                try
                {
                    var font = new Font(familyName, emSize, style);
                    _hash[key] = font;
                    return font;
                }
                catch (Exception)
                {
                    var font = new Font("Arial", emSize, style);
                    _hash[key] = font;
                    return font;
                }
            }

            /// <summary>
            /// Same cache with point units and a GDI charset; the key is built the same way and
            /// doesn't include the charset.
            /// </summary>
            public Font GetFont(string familyName, float emSize, FontStyle style, byte gdiCharSet)
            {
                var key = familyName + emSize + style;
                if (_hash.Contains(key))
                {
                    return (Font) _hash[key];
                }

                try
                {
                    var font = new Font(familyName, emSize, style, GraphicsUnit.Point, gdiCharSet);
                    _hash[key] = font;
                    return font;
                }
                catch (Exception)
                {
                    var font = new Font("Arial", emSize, style);
                    _hash[key] = font;
                    return font;
                }
            }
        }

        /// <summary>
        /// Bundles the colors, size and string format passed to ApplyBullet.
        /// </summary>
        private struct TextStyle2
        {
            public readonly Color BackColor;
            public readonly float FontSize;
            public readonly StringFormat StringFormat;
            public readonly Color TextColor;

            public TextStyle2(Color textColor, Color backColor, float fontSize, StringFormat stringFormat)
            {
                TextColor = textColor;
                BackColor = backColor;
                FontSize = fontSize;
                StringFormat = stringFormat;
            }
        }

        /// <summary>
        /// One laid-out line: its pieces in order, height and baseline in inches, content width,
        /// alignment code (1 center, 2 right, 3 justified in the render paths), right indent, and
        /// flags for paragraph start, right-to-left text and a table line.
        /// </summary>
        internal sealed class TextLine2
        {
            private readonly List<LinePiece2> _pieces = new List<LinePiece2>();
            /// <summary>
            /// Distance from the line top to the baseline; text pieces are drawn at baseLinePos
            /// minus their yOffset.
            /// </summary>
            public float baseLinePos;
            public bool bParaStart;
            /// <summary>
            /// Sum of piece widths and tab advances, used to place right-aligned and centered
            /// lines.
            /// </summary>
            public float contentWidth;
            public bool isTableLine;
            public byte justify;
            public float lineHeight;
            public float rightIndent;
            public byte righttoleft;

            /// <summary>
            /// The fourth argument is stored as fontHeightInch, the box height used when drawing;
            /// callers here pass the run's line height.
            /// </summary>
            public void AddPiece(string pieceText, float x, float width, float eyAscent, float yPos, Font font,
                Color colorTextFont, Color colorBackFont, string hyperlink)
            {
                var piece = new LinePiece2
                {
                    color = colorTextFont,
                    backColor = colorBackFont,
                    yOffset = yPos,
                    OffsetX = x,
                    width = width,
                    Text = pieceText,
                    font = font,
                    fontHeightInch = eyAscent,
                    hyperlink = hyperlink
                };
                _pieces.Add(piece);
            }

            public void AddPiece(string pieceText, float x, float width, float eyAscent, float yPos, Font font,
                Color colorTextFont, Color colorBackFont)
            {
                AddPiece(pieceText, x, width, eyAscent, yPos, font, colorTextFont, colorBackFont, null);
            }

            /// <summary>
            /// Picture pieces carry no text or font; the render paths recognize them by a
            /// pictureIndex other than -1.
            /// </summary>
            public void AddPicture(float x, float yOffset, int pictureIndex)
            {
                var piece = new LinePiece2 {pictureIndex = pictureIndex, OffsetX = x, yOffset = yOffset};
                _pieces.Add(piece);
            }

            /// <summary>
            /// Marks the whole line as a table line, which FindLinePositionLessEqual checks; the
            /// piece has no picture and points at the table.
            /// </summary>
            public void AddTable(float x, int index)
            {
                isTableLine = true;
                var piece = new LinePiece2 {pictureIndex = -1, tableIndex = index, OffsetX = x};
                _pieces.Add(piece);
            }

            public int GetPieceCount()
            {
                return _pieces.Count;
            }

            public LinePiece2 GetPiece(int index)
            {
                return _pieces[index];
            }

            /// <summary>
            /// Read-only view over the live piece list.
            /// </summary>
            public IList<LinePiece2> TextPieces => _pieces.AsReadOnly();

            private string DebugLine()
            {
                var value = string.Format("pieceCount:{0};lineHeight:{1};baseLinePos:{2};", _pieces.Count,
                    lineHeight, baseLinePos);

                return value;
            }

            internal void DebugInfo()
            {
            }

            /// <summary>
            /// True when any piece is a picture; justified spreading is skipped for such lines.
            /// </summary>
            internal bool ContainsImages
            {
                get
                {
                    foreach (var piece in _pieces)
                    {
                        if (piece != null && piece.pictureIndex != -1)
                            return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// A positioned run of text, a picture or a table. OffsetX, width and yOffset are in
            /// inches, and yOffset is subtracted from the line's baseline to get the draw y. Index
            /// fields use -1 for none.
            /// </summary>
            internal sealed class LinePiece2
            {
                public int pictureIndex = -1;
                public int tableIndex = -1;
                public Color backColor;
                public Color color;
                public Font font;
                public float fontHeightInch;
                public string Text;
                public TextRun2 textRun;
                public float width;
                public float OffsetX;
                public float yOffset;
                public string hyperlink;
                /// <summary>
                /// Set by the justified renderers when the following piece is whitespace only and
                /// last on the line.
                /// </summary>
                public bool IsLastPiece;

                private string DebugPiece()
                {
                    var value = "";
                    float size = -1;
                    int style = -1;
                    if (font != null)
                    {
                        value = font.Name;
                        size = font.Size;
                        style = (int) font.Style;
                    }

                    var str = string.Format(
                        "pieceX:{0};yOffset:{1};fontName:{2};fontSize:{3};fontStyle:{4};foreColor:{5};backColor:{6}",
                        OffsetX, yOffset, value, size, style, color.Name, backColor.Name);

                    return str;
                }

                internal void DebugInfo()
                {
                }
            }
        }
    }
}
