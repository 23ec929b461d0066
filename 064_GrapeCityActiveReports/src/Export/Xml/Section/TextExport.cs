/*
 * Exports a section document as delimited plain text. The Export overloads check their arguments,
 * wrap the output in a StreamWriter using the configured Encoding, filter the pages by range and
 * hand off to CommonExport. CommonExport renders each page into one reused buffer and writes it
 * out. For each page, GenPage builds positioned text objects and adds the evaluation message on
 * evaluation pages. It then measures the text widths, groups the objects into vertical spans and
 * splits those spans into lines. GenerateText writes each line as delimiter-separated fields,
 * quoting them where needed. The delimiter, quoting and empty-line properties are read on every
 * export, so changing them between exports changes the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Export.Xml.Internal;
using GrapeCity.ActiveReports.Export.Html;
using IOPath = System.IO.Path;
using SR = GrapeCity.ActiveReports.Export.Xml.AR.TextResources;
using GrapeCity.ActiveReports.Export.Text.Page;

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
    /// <summary>
    /// Class that implements exporting to text format
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [LocalizedDescription("Description_TextExport")]
    public sealed class TextExport : Component, IDocumentExport
    {
        /// <summary>
        /// ASCII encoding writes a '?' for any character it cannot represent, so non-ASCII report
        /// text is lost unless Encoding is changed.
        /// </summary>
        private static readonly Encoding EncodingDefault = Encoding.ASCII;

        private Encoding _encoding;
        private string _pageDelimiter;
        private const string PageDelimiterDefault = @"";
        private string _textDelimiter;
        private QuotationMode _quotationMode;
        private const string TextDelimiterDefault = @",";
        private const char QuotationSymbolDefault = '\"';
        private bool _supressEmptyLines;
        private const bool SuppressEmptyLinesDefault = true;
        private char _quotationSymbol;
        /// <summary>
        /// Holds the quotation symbol written twice. The QuotationSymbol setter keeps it in step
        /// with _quotationSymbol, and GenerateText uses it to escape the symbol inside quoted text.
        /// </summary>
        private string _escapedQuotationSymbol;
        private bool _pagination = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public TextExport()
        {
            _encoding = EncodingDefault;
            _pageDelimiter = PageDelimiterDefault;
            _textDelimiter = TextDelimiterDefault;
            _supressEmptyLines = SuppressEmptyLinesDefault;
            // This goes through the property rather than the field so that _escapedQuotationSymbol
            // is built at the same time.
            QuotationSymbol = QuotationSymbolDefault;
            _quotationMode = QuotationMode.DemandBased;
        }

        ///<summary>
        /// Specifies the preservation of hidden text when exporting a report that contains text overflowing from one page to another.
        ///</summary>
        [DefaultValue(PreserveHiddenText.Auto)]
        [LocalizedDescription("Desc_TextExport_PreserveHiddenText")]
        [LocalizedCategory("Category_TextExport_PreserveHiddenText")]
        [TypeConverter(typeof(EnumConverter))]
        public PreserveHiddenText PreserveHiddenText { get; set; }

        /// <summary>
        /// The Encoding used for writing the document into the output stream.
        /// </summary>
        [LocalizedDescription("Desc_TextExport_Encoding")]
        [LocalizedCategory("Category_TextExport_Encoding")]
        [TypeConverter(typeof(EncodingTypeConverter))]
        public Encoding Encoding
        {
            get { return _encoding; }
            set
            {
                // Null is rejected so the StreamWriter in Export always gets an encoding.
                if (value == null)
                    throw new ArgumentNullException(nameof(Encoding));
                _encoding = value;
            }
        }

        /// <summary>
        /// Delimiter for pages
        /// </summary>
        [LocalizedDescription("Desc_TextExport_PageDelimiter")]
        [LocalizedCategory("Category_TextExport_PageDelimiter")]
        [DefaultValue(PageDelimiterDefault)]
        public string PageDelimiter
        {
            get { return _pageDelimiter; }
            set
            {
                // A null value restores the default empty delimiter instead of being stored.
                if (value == null)
                    _pageDelimiter = PageDelimiterDefault;
                else
                    _pageDelimiter = value;
            }
        }

        /// <summary>
        /// Delimiter for the text strings
        /// </summary>
        [LocalizedDescription("Desc_TextExport_TextDelimiter")]
        [LocalizedCategory("Category_TextExport_TextDelimiter")]
        [DefaultValue(TextDelimiterDefault)]
        public string TextDelimiter
        {
            get { return _textDelimiter; }
            set
            {
                // Null becomes an empty string because GenerateText calls
                // text.Contains(_textDelimiter), which would throw on null. With an empty
                // delimiter, Contains is true for every string, so any non-empty text gets quoted
                // unless the quotation symbol is char.MinValue.
                if (value == null)
                    _textDelimiter = @"";
                else
                    _textDelimiter = value;
            }
        }

        /// <summary>
        /// Text qualifier symbol for fields that contain the delimiter
        /// </summary>
        [DefaultValue(QuotationSymbolDefault)]
        [LocalizedDescription("Desc_TextExport_QuotationSymbol")]
        [LocalizedCategory("Category_TextExport_QuotationSymbol")]
        public char QuotationSymbol
        {
            get { return _quotationSymbol; }
            set
            {
                // Setting char.MinValue turns quoting off entirely in GenerateText.
                _quotationSymbol = value;
                // The quote is escaped by doubling it; with '"'
                // the escaped form is "".
                _escapedQuotationSymbol = new string(value, 2);
            }
        }

        ///<summary>
        /// Specifies whether text values are enclosed in quotation symbols.
        ///</summary>
        [DefaultValue(QuotationMode.DemandBased)]
        [LocalizedDescription("Desc_TextExport_QuotationMode")]
        [LocalizedCategory("Category_TextExport_QuotationMode")]
        public QuotationMode QuotationMode
        {
            get { return _quotationMode; }
            set { _quotationMode = value; }
        }
        
        /// <summary>
        /// Supress empty lines flag
        /// </summary>
        [LocalizedDescription("Desc_TextExport_SupressEmptyLines")]
        [LocalizedCategory("Category_TextExport_SupressEmptyLines")]
        [DefaultValue(SuppressEmptyLinesDefault)]
        public bool SuppressEmptyLines
        {
            get { return _supressEmptyLines; }
            set { _supressEmptyLines = value; }
        }

        [Browsable(false)]
        [Obsolete("Text export does not support pagination at all.")]
        public bool Pagination
        {
            get { return _pagination; }
            set { _pagination = value; }
        }

        #region IDocumentExport Members

        /// <summary>
        /// Exports the document in text format to the specified file.
        /// </summary>
        public void Export(SectionDocument document, string filePath, string pageRange)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (filePath == null)
                throw new ArgumentNullException(nameof(filePath));
            // An empty path gets its own localized message, separate from the null check.
            if (string.Empty == filePath)
                throw new ArgumentException(SR.ArgumentCannotBeEmpty, nameof(filePath));
            // A relative path is resolved against the current directory. Any failure while
            // resolving it, such as an invalid path, is rethrown as an ArgumentException with the
            // original error as its inner exception.
            try
            {
                if (!IOPath.IsPathRooted(filePath))
                    filePath = IOPath.GetFullPath(filePath);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(SR.BadRelativePath, nameof(filePath), ex);
            }
            // FileMode.Create truncates an existing file. The using block closes the file even if
            // the export throws.
            using (FileStream outputStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
                Export(document, outputStream, pageRange);
        }

        /// <summary>
        /// Exports with an empty page range through the full file overload.
        /// </summary>
        public void Export(SectionDocument document, string filePath)
        {
            Export(document, filePath, string.Empty);
        }

        /// <summary>
        /// Exports with an empty page range through the full stream overload.
        /// </summary>
        public void Export(SectionDocument document, Stream outputStream)
        {
            Export(document, outputStream, string.Empty);
        }

        /// <summary>
        /// The StreamWriter is never disposed, so the caller's stream stays open and remains owned
        /// by the caller.
        /// </summary>
        public void Export(SectionDocument document, Stream outputStream, string pageRange)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (outputStream == null)
                throw new ArgumentNullException(nameof(outputStream));
            var writer = new StreamWriter(outputStream, Encoding);
            // The document is first converted to a filtered document, then narrowed to the
            // requested page range.
            var filteredDoc = FilteredDocumentFactory.FilterByPageRange(FilteredDocumentFactory.ConvertToFilteredDocument(document),
                pageRange);
            // Text layout, font resolution and compatibility mode come from the original document,
            // not from the filtered one.
            CommonExport(filteredDoc, writer, document.TextLayoutService, document.FontResolver, document.CompatibilityMode);
            // Flush is required because the writer buffers text and is never closed here.
            writer.Flush();
        }

        /// <summary>
        /// One buffer is reused for every page and cleared after it is written. The page delimiter
        /// goes after every page except the last. For three pages and the delimiter "|", the output
        /// is page1|page2|page3. A document with no pages writes nothing.
        /// </summary>
        private void CommonExport(IFilteredDocument filteredDocument, StreamWriter outputStream, ITextLayoutService textLayout, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
        {
            StringBuilder pageText = new StringBuilder(4096);

            if (filteredDocument.PagesCount > 0)
            {
                int count = 0;
                foreach (IFilteredPage page in filteredDocument.Pages)
                {
                    var isLast = count == filteredDocument.PagesCount - 1;

                    GenPage(page, pageText, textLayout, fontResolver, compatibilityMode);
                    if (!isLast)
                        pageText.Append(PageDelimiter);
                    outputStream.Write(pageText.ToString());
                    // Setting Length to zero empties the buffer but keeps its capacity for the
                    // next page.
                    pageText.Length = 0;
                    count++;
                }
            }
        }

        /// <summary>
        /// Turns the page's evaluation messages into one extra red PageObject placed at the page's
        /// evaluation bounds, using the page's last font. The messages are joined with CRLF, and
        /// nothing is added when the joined text is empty.
        /// </summary>
        private void AddEvaluationMessage(PageObjectBuilder.PageContext handlerContext, IList<PageObject> pageObjects, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
        {
            var image = new TextRenderState(handlerContext.CurrentPage, fontResolver, compatibilityMode);
            image.Reset();
            image.ForeColor = Color.Red;
            // Selects the last font in the page's font list.
            image.SelectFont((short)(handlerContext.CurrentPage.Fonts.Count - 1));
            image.ResolveCurrentFontFamilyName();

            var bounds = handlerContext.CurrentPage.EvaluationBounds;
            var evalMsg = new StringBuilder();
            foreach (var msg in handlerContext.CurrentPage.EvaluationMessage)
            {
                if (evalMsg.Length == 0)
                    evalMsg.Append(msg);
                else
                    evalMsg.Append("\r\n" + msg);
            }

            var evalMessage = evalMsg.ToString();

            if (string.IsNullOrEmpty(evalMessage))
                return;

            var layoutParams = new TextLayoutParams
            {
                Padding = new PaddingEx(image.Padding.Left, image.Padding.Top, image.Padding.Right, image.Padding.Bottom),
                TextAngle = image.TextAngle,
                WrapMode = image.WrapMode,
                EnableKinsoku = image.EnableKinsoku,
                HorizontalAlignment = image.TextAlignment,
                VerticalAlignment = image.VerticalTextAlignment,
                IsRtl = image.RightToLeft,
                CharacterSpacing = image.CharacterSpacing,
                LineSpacing = image.LineSpacing,
                IsVertical = image.VerticalText,
                MultiLine = true
            };

            // The available width is the bounds width divided by the render state's horizontal
            // scale.
            var maxWidth = bounds.Width / image.ScaleX;
            // With PreserveHiddenText.True, every message line is kept. Removing '\r' first lets
            // the CRLF-joined text split cleanly on '\n'. In any other mode, TrimTextLines keeps
            // only the lines that fit in the bounds.
            string[] strings = PreserveHiddenText == PreserveHiddenText.True ? evalMessage.Replace("\r", "").Split('\n').ToArray() :
                handlerContext.TextLayout.TrimTextLines(evalMessage, image.Font, maxWidth, bounds.Height, layoutParams).Strings;
            // Nothing is added if no line fits.
            if (strings == null || strings.Length == 0)
                return;

            // The bounds are moved from sheet coordinates into the printable area by subtracting
            // the margins, then shifted by the context's page object offset.
            bounds.X -= handlerContext.CurrentPage.Margins.Left;
            bounds.Y -= handlerContext.CurrentPage.Margins.Top;
            bounds.Offset(handlerContext.PageObjectOffset);

            var r = PageObjectBuilder.InchesBoundsToTwipsBounds(bounds);

            var n = strings.Length;
            var text = new StringBuilder();
            // The kept lines are joined with no separator between them.
            for (var i = 0; i < n; i++)
            {
                text.Append(strings[i]);
            }

            var obj = new PageObject
            {
                Rect = r,
                FontIndex = (short)image.CurrentFontIndex,
                Font = image.Font,
                ForeColor = image.ForeColor,
                BackColor = image.BackColor,
                Alignment = image.TextAlignment,
                Text = text.ToString(),
                Length = text.Length,
            };

            pageObjects.Add(obj);
        }

        /// <summary>
        /// Adapts an IFontResolver to the drawing font factory and scope interfaces. A weight of
        /// SemiBold or heavier counts as bold, and only the Italic style counts as italic. Fallback
        /// scope and EUDC come from the resolver if it implements IFontScope; otherwise they
        /// default to All and true.
        /// </summary>
        private sealed class CustomFontsFactory : Drawing.Core.IFontsFactory, Drawing.Core.IFontScope
        {
            private readonly IFontResolver _fontResolver;

            public CustomFontsFactory(IFontResolver fontResolver)
            {
                _fontResolver = fontResolver;
            }
            
            Documents.Text.FontCollection Drawing.Core.IFontsFactory.GetFonts(Drawing.FontInfo fontInfo)
            {
                return _fontResolver.GetFonts(fontInfo.Family, fontInfo.Weight >= Drawing.FontWeight.SemiBold, fontInfo.Style == Drawing.FontStyle.Italic);
            }

            Documents.Text.FontFallbackScope Drawing.Core.IFontScope.FontFallbackScope => (_fontResolver as Drawing.Core.IFontScope)?.FontFallbackScope ?? Documents.Text.FontFallbackScope.All;

            bool Drawing.Core.IFontScope.WithEudc => (_fontResolver as Drawing.Core.IFontScope)?.WithEudc ?? true;
        }

        /// <summary>
        /// The order matters. Objects are built first, then the evaluation message is appended, and
        /// an empty page returns early. Widths are measured before spans and lines are formed, so
        /// every object carries TextWidthTwips by then.
        /// </summary>
        private void GenPage(IFilteredPage page, StringBuilder buffer, ITextLayoutService textLayout, IFontResolver fontResolver, CompatibilityModes compatibilityMode)
        {
            var context = new PageObjectBuilder.PageContext(page, PointF.Empty, textLayout);
            IList<PageObject> pageObjects = PageObjectBuilder.BuildPageObjects(context, fontResolver, compatibilityMode, PreserveHiddenText);
            if (page.IsEval)
            {
                AddEvaluationMessage(context, pageObjects, fontResolver, compatibilityMode);
            }
            // This guard is required because GenerateVerticalSpans reads the last element without
            // checking for an empty list.
            if (pageObjects.Count < 1)
                return;
            BuildTextWidths(pageObjects, textLayout);
            IList<TextLine> lineList = GenerateLines(GenerateVerticalSpans(pageObjects, textLayout));
            GenerateText(buffer, lineList);
        }

        /// <summary>
        /// Works on a sorted copy so the caller's list keeps its order. It walks from the last
        /// object toward the first. Each object is added to the current span unless it has positive
        /// height and its bottom is no lower than the span's top plus that object's same-line
        /// threshold. When that happens, the span closes and a new one starts at that object. For
        /// example, with a span top of 1000 and a threshold of 60, an object with bottom 1050
        /// starts a new span, while one with bottom 1100 joins the current span.
        /// </summary>
        private List<VerticalSpan> GenerateVerticalSpans(IList<PageObject> pageObjects, ITextLayoutService textLayout)
        {
            List<PageObject> clonedPageObjects = new List<PageObject>(pageObjects);
            clonedPageObjects.Sort(PageObject.VerticalOrderComparer.Singleton);
            List<VerticalSpan> spanList = new List<VerticalSpan>();
            int index = clonedPageObjects.Count - 1;
            bool oneSpanDone = false;
            while (!oneSpanDone)
            {
                PageObject poi = clonedPageObjects[index];
                int ytop = poi.Rect.Top;
                VerticalSpan currentSpan = new VerticalSpan();
                currentSpan.Add(poi);
                oneSpanDone = true;
                for (int next = index - 1; next >= 0; next--)
                {
                    PageObject nextPoi = clonedPageObjects[next];
                    var sameLineThreshold = GetSameLineThreshold(nextPoi.Font, textLayout);
                    // Zero-height objects never close a span, so they always join the current one.
                    if (0 < nextPoi.Rect.Height) // ignore text boxes with no height
                    {
                        if (nextPoi.Rect.Bottom <= ytop + sameLineThreshold)
                        {
                            index = next;
                            currentSpan.Top = ytop;
                            currentSpan.Bottom = poi.Rect.Bottom;
                            spanList.Add(currentSpan);
                            oneSpanDone = false;
                            break;
                        }
                    }
                    currentSpan.Add(nextPoi);
                    // The span's top tracks the highest top seen so far, while its bottom stays
                    // that of the object that started the span.
                    if (nextPoi.Rect.Top < ytop)
                        ytop = nextPoi.Rect.Top;
                }
                if (oneSpanDone)
                {
                    currentSpan.Top = ytop;
                    currentSpan.Bottom = poi.Rect.Bottom;
                    spanList.Add(currentSpan);
                }
            }

            return spanList;
        }

        /// <summary>
        /// Same line threshold calculation. Overlapping bands here...
        /// 
        /// Txt chars top |xx XX|..
        ///               | xx  |
        ///               | xx  |
        ///               | xx  | - overlapped band
        /// Another chars |XXXXX|..
        /// </summary>
        private int GetSameLineThreshold(Document.Drawing.Font font, ITextLayoutService textLayout)
        {
            // The threshold is one third of the font's line height, rounded down. A line height of
            // 200 gives 66.
            var fontHeight = ((ITextLineHeightService)textLayout).GetLineHeight(font);
            return (int)Math.Floor(fontHeight / 3.0f);
        }

        /// <summary>
        /// Line Generation
        /// </summary>
        private static IList<TextLine> GenerateLines(List<VerticalSpan> spanList)
        {
            // Splits each span into lines. This empties every span in place.
            List<TextLine> lineList = new List<TextLine>();
            //Now sort each span into lines. 
            foreach (VerticalSpan span in spanList)
            {
                //Sort objects by rect height
                span.SortHeightDescending();
                //Go through building up the lines
                for (int i = 0; 0 <= i; ) // i = 0 indicates more line possible, i = -1 is loop termination
                {
                    // Each pass seeds a new line with the last remaining object after the sort.
                    // The loop ends once the span is empty.
                    i = span.Count - 1; //Start with the tallest
                    if (i < 0)
                        break;
                    TextLine line = new TextLine();
                    lineList.Add(line);
                    line.Add(span[i]);
                    span.RemoveAt(i);
                    i--;
                    // Walking backward means that removing index j leaves the indices still to be
                    // visited unchanged.
                    for (int j = i; 0 <= j; j--)
                    {
                        PageObject other = span[j];
                        int maxYCanvas = line.GetMaxExtentCanvas();
                        int ydiff = Math.Abs(other.MaxY - maxYCanvas);
                        // ydiff is the candidate's height minus the distance between its MaxY and
                        // the line's lowest extent. The candidate qualifies when twice ydiff is at
                        // least the line height. For example, with a line height of 240, a height
                        // of 200 and a MaxY 60 apart, ydiff is 140 and 280 is at least 240, so it
                        // qualifies.
                        ydiff = other.Height - ydiff;
                        int lineHeight = line.GetMaxHeightTwips();
                        if ((0 >= lineHeight)
                            || (lineHeight <= (ydiff << 1)))
                        {
                            line.SortLeftAscending();
                            int k;
                            for (k = 0; k < line.Count; k++)
                            {
                                PageObject toTest = line[k];
                                // Overlap is called on the object further right, with the one
                                // further left as its argument. An overlap above 20 with any
                                // object already on the line rejects the candidate, which then
                                // stays in the span for a later line.
                                int overlap = (toTest.Rect.Left > other.Rect.Left) ? toTest.Overlap(other) : other.Overlap(toTest);
                                if (20 < overlap)
                                    break;
                            }
                            if (k == line.Count)
                            { //ok to add it
                                line.Add(span[j]);
                                span.RemoveAt(j);
                            }
                        }
                    }
                }
            }
            //Now sort each line by left and calculate the bounds
            foreach (TextLine line in lineList)
            {
                // Within each line, the objects are put in horizontal order, which becomes the
                // field order in the output.
                if (1 < line.Count)
                    line.Sort(PageObject.HorizontalOrderComparer.Singleton);
                //Objects overlapping lines may not have same top and bottom. Use min top and max bottom
                line.Top = int.MaxValue;
                for (int i = 0; i < line.Count; i++)
                    if (line.Top > line[i].Rect.Top)
                        line.Top = line[i].Rect.Top;
                // The line height runs from the highest top down to the lowest extent of the line.
                line.Height = line.GetMaxExtentCanvas() - line.Top;
            }
            //Now sort the lines vertically
            lineList.Sort(TextLine.TextLineOrderComparer.Singleton);
            return lineList;
        }

        /// <summary>
        /// Generate the text from the lines
        /// </summary>
        private void GenerateText(StringBuilder buffer, IList<TextLine> lineList)
        {
            // Writes every line as fields separated by TextDelimiter and ending in CRLF. An object
            // with null or empty text still gets a delimiter, so the column positions stay the
            // same.
            bool bFirst = true;
            TextLine previousLine = null;
            foreach (TextLine line in lineList)
            {
                //Check if I need to emit a few empty lines
                if (!bFirst && !SuppressEmptyLines)
                {
                    // When empty lines are not suppressed, one blank line is written for every
                    // whole 160 units of gap between the previous line's bottom and this line's
                    // top. A gap of 400 gives 2 blank lines. A zero or negative gap gives none.
                    int delta = (line.Top - (previousLine.Top + previousLine.Height)) / 160;
                    for (int i = 0; i < delta; i++)
                        buffer.Append("\r\n");
                }
                bFirst = false;
                //Emit text for current line
                bool bFirstInLine = true;
                foreach (PageObject po in line)
                {
                    if (!bFirstInLine)
                        buffer.Append(TextDelimiter);
                    bFirstInLine = false;
                    string text = po.Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        // A field is quoted when a non-zero symbol is set and the text contains
                        // the delimiter, CR, LF or the symbol itself, or when the mode is Allways.
                        // Quotes inside are doubled, so a"b becomes "a""b".
                        if (QuotationSymbol != char.MinValue &&
                            (text.Contains(_textDelimiter) || text.Contains("\n") || text.Contains("\r") || text.Contains(QuotationSymbol) ||
                             QuotationMode == QuotationMode.Allways))
                        {
                            buffer.Append(_quotationSymbol);
                            buffer.Append(text.Replace(_quotationSymbol.ToString(), _escapedQuotationSymbol));
                            buffer.Append(_quotationSymbol);
                        }
                        else
                            buffer.Append(text);
                    }
                }
                //End with carriage return, line-feed
                buffer.Append("\r\n");
                previousLine = line;
            }
        }

        /// <summary>
        /// Build up the TextWidth fields so we load the text correctly
        /// </summary>
        private void BuildTextWidths(IList<PageObject> pageObjects, ITextLayoutService textLayout)
        {
            // Null text gets a width of 0. Any other text is measured as a single block with no
            // wrapping and unlimited width, and its width is converted from inches to twips.
            foreach (PageObject poi in pageObjects)
            {
                string str = poi.Text;
                if (null == str)
                {
                    poi.TextWidthTwips = 0;
                    continue;
                }
                var textSize = textLayout.Layout(str, poi.Font, float.MaxValue, new TextLayoutParams() { WrapMode = WrapMode.NoWrap, MultiLine = true }).Size;
                poi.TextWidthTwips = PageObjectBuilder.InchesToTwips(textSize.Width);
            }
        }

        /// <summary>
        /// The HTML output overload is not supported by this exporter and always throws.
        /// </summary>
        void IDocumentExport.Export(SectionDocument document, IOutputHtml outputHandler, string pageRange)
        {
            throw new NotImplementedException("Can only be called from HtmlExport");
        }

        #endregion
    }

    /// <summary>
    /// A serializable exception type for text export. The third constructor restores an instance
    /// during deserialization.
    /// </summary>
    [Serializable]
    public class TextExportException : System.ApplicationException
    {
        public TextExportException(string message) : base(message)
        {
        }

        public TextExportException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public TextExportException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
