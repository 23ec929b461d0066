/*
 * Lays out and paints one run of inline text from a styled document element. The constructor reads
 * the CSS white-space, word-wrap, word-break and text-align values into enum fields, and these
 * steer every later step. GetLayoutText normalizes the text and caches the minimum and maximum
 * content widths that the layout engine reads. TrySplit cuts the run at the available width into a
 * head box and a tail box, which TryCreateFragment builds. MeasureContent sets the box size, and
 * Draw paints the background, the inline borders, the background image and the text into bounds
 * from GetDrawBounds.
 */
using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using StringAlignment = System.Drawing.StringAlignment;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using StringAlignmentEx = GrapeCity.ActiveReports.Drawing.StringAlignmentEx;
using GrapeCity.ActiveReports.Rendering.RenderingTree;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Inline layout box for a text range; most of its state is computed once in the constructor or
    /// lazily by GetLayoutText.
    /// </summary>
    internal class TextBox2 : LayoutBox2
    {
        /// <summary>
        /// Source range; Text reads it and applies text-transform, so every measurement uses the
        /// transformed string.
        /// </summary>
        private readonly TextContent textContent;
        /// <summary>
        /// Built on first use by ResolvedBoxStyle; read for margins, borders and edge sizes.
        /// </summary>
        private BoxStyle boxStyle;
        private WhiteSpace whiteSpace;
        private WordWrap wordWrap;
        private WordBreak wordBreak;
        private TextAlign textAlign;
        /// <summary>
        /// Width of the first unbreakable line; stays 0 until GetLayoutText runs with a non-null
        /// font.
        /// </summary>
        private float minimumWidth;
        /// <summary>
        /// Set once by GetLayoutText; while null, MinimumContentWidth reports 0.
        /// </summary>
        private Lazy<float> minimumContentWidth;
        /// <summary>
        /// In every mode except Normal this holds the same Lazy instance as minimumContentWidth, so
        /// both report one value.
        /// </summary>
        private Lazy<float> maximumContentWidth;
        /// <summary>
        /// Whitespace-processed text cached by GetLayoutText; an empty result is not cached, so it
        /// is recomputed on each call.
        /// </summary>
        private string normalizedText;

        public TextBox2(TextContent textRange, ILayoutBox container, RenderContext context)
            : base(textRange, container, BoxType.Inline, context)
        {
            textContent = textRange;
            // With a null style the four mode fields keep their enum defaults.
            var style = ComputedStyle();
            ApplyBackgroundImage(style);
            if (style != null)
            {
                // An empty or missing value leaves the field unchanged; an unrecognized value maps
                // to the Normal member.
                string str = style.GetPropertyValue("white-space");
                if (!string.IsNullOrEmpty(str))
                    whiteSpace = str switch
                    {
                        "pre" => WhiteSpace.Pre,
                        "pre-wrap" => WhiteSpace.PreWrap,
                        "pre-line" => WhiteSpace.PreLine,
                        "nowrap" => WhiteSpace.NoWrap,
                        _ => WhiteSpace.Normal
                    };
                str = style.GetPropertyValue("word-wrap");
                if (!string.IsNullOrEmpty(str))
                {
                    wordWrap = str switch
                    {
                        "break-word" => WordWrap.BreakWord,
                        _ => WordWrap.Normal
                    };
                }
                str = style.GetPropertyValue("word-break");
                if (!string.IsNullOrEmpty(str))
                    wordBreak = str switch
                    {
                        "keep-all" => WordBreak.KeepAll,
                        "break-word" => WordBreak.BreakWord,
                        "break-all" => WordBreak.BreakAll,
                        _ => WordBreak.Normal
                    };
                str = style.GetPropertyValue("text-align");
                if (!string.IsNullOrEmpty(str))
                    textAlign = str switch
                    {
                        "right" => TextAlign.Right,
                        "center" => TextAlign.Center,
                        "justify" => TextAlign.Justify,
                        "justify-all" => TextAlign.JustifyAll,
                        _ => TextAlign.Left
                    };
            }
        }

        /// <summary>
        /// Builds a BoxStyle from the computed style on first access and returns the same instance
        /// afterwards.
        /// </summary>
        private BoxStyle ResolvedBoxStyle
        {
            get
            {
                if (boxStyle == null)
                    boxStyle = new BoxStyle(ComputedStyle(), this);
                return boxStyle;
            }
        }

        internal bool IsNormalWhiteSpace => whiteSpace == WhiteSpace.Normal;

        public string Text
        {
            get
            {
                // capitalize uppercases only the first character of the whole range, not of each
                // word; for an empty range the switch falls through and returns the text
                // unchanged.
                string str = ComputedStyle().GetPropertyValue("text-transform");
                switch (str)
                {
                    case "capitalize":
                        if (textContent.TextLength == 1)
                            return textContent.Text.ToUpper();
                        if (textContent.TextLength > 1)
                            return textContent.Text.Substring(0, 1).ToUpper() + textContent.Text.Substring(1);
                        break;
                    case "uppercase":
                        return textContent.Text.ToUpper();
                    case "lowercase":
                        return textContent.Text.ToLower();
                }
                return textContent.Text;
            }
        }

        public override float MinimumWidth => minimumWidth;

        public override float MinimumContentWidth => minimumContentWidth?.Value ?? 0.0f;

        public override float MaximumContentWidth => maximumContentWidth?.Value ?? 0.0f;

        /// <summary>
        /// Returns the text the layout engine works with and, on the first call with a non-null
        /// font, records minimumWidth plus the lazy content widths. The string measured for
        /// minimumWidth is the first line or first breakable piece, while the returned string can
        /// be longer. A null font still gives the text but leaves the widths unset.
        /// </summary>
        internal string GetLayoutText(FontInfo font)
        {
            switch (whiteSpace)
            {
                case WhiteSpace.Pre:
                {
                    // Pre keeps the text as written, and only the part up to the first line end is
                    // returned and measured.
                    if (string.IsNullOrEmpty(normalizedText))
                        normalizedText = TextLayoutHelper.PreserveText(Text, false);
                    string str1 = normalizedText;
                    int num1 = TextLayoutHelper.FindNextLineEnd(0, str1);
                    // A line end inside the string cuts there. If there is none, the first newline
                    // is tried. A break at index 0 becomes a single space so the line still has
                    // width.
                    if (num1 < 0 || num1 > str1.Length)
                    {
                        if (num1 < 0)
                        {
                            int num2 = TextLayoutHelper.FindNextNewline(0, str1);
                            if (num2 >= 0)
                            {
                                str1 = str1.Substring(0, num2);
                                if (num2 == 0)
                                    str1 = " ";
                            }
                        }
                    }
                    else
                    {
                        str1 = str1.Substring(0, num1);
                        if (num1 == 0)
                            str1 = " ";
                    }
                    if (minimumContentWidth == null && font != null)
                    {
                        var textMetrics = Context.MetricsProvider.MeasureString(font, str1, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
                        minimumWidth = textMetrics.Width;
                        minimumContentWidth = new Lazy<float>(() => minimumWidth);
                    }
                    if (maximumContentWidth == null && font != null)
                        maximumContentWidth = minimumContentWidth;
                    return str1;
                }
                case WhiteSpace.NoWrap:
                {
                    // NoWrap never breaks, so the whole collapsed string is the minimum width and
                    // also the maximum.
                    if (string.IsNullOrEmpty(normalizedText))
                        normalizedText = TextLayoutHelper.NormalizeWhitespaceCollapsed(Text, false);
                    string text = normalizedText;
                    string str2 = text;
                    if (minimumContentWidth == null && font != null)
                    {
                        var textMetrics = Context.MetricsProvider.MeasureString(font, text, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
                        minimumWidth = textMetrics.Width;
                        minimumContentWidth = new Lazy<float>(() => minimumWidth);
                    }
                    if (maximumContentWidth == null && font != null)
                        maximumContentWidth = minimumContentWidth;
                    return str2;
                }
                case WhiteSpace.PreWrap:
                {
                    // PreWrap keeps the text unchanged and chooses the first break point: the
                    // explicit line end or newline (num), or the first space break (index).
                    if (string.IsNullOrEmpty(normalizedText))
                        normalizedText = TextLayoutHelper.PreserveTextUnchanged(Text, false);
                    string s = normalizedText;
                    string textToReturn = s;
                    int num = TextLayoutHelper.FindNextLineEnd(0, s);
                    if (num < 0)
                        num = TextLayoutHelper.FindNextNewline(0, s);
                    int index = TextLayoutHelper.GetFirstLineLength(s, out bool hasSpaceBreak);
                    bool flag = true;
                    // flag stays true when the explicit break comes first. Example: with a line
                    // end at 5 and GetFirstLineLength returning 2 with a space break, 2 < 5 makes
                    // flag false, so s becomes the first 2 characters and textToReturn stays
                    // whole.
                    if (num == -1)
                    {
                        if (hasSpaceBreak)
                            flag = false;
                    }
                    else if (hasSpaceBreak && index < num)
                        flag = false;
                    if (flag)
                    {
                        if (num >= 0 && num <= s.Length)
                        {
                            // A break at 0 measures a single space while textToReturn stays whole;
                            // a later line end also shortens the returned text.
                            if (num == 0)
                                s = " ";
                            else
                            {
                                s = s.Substring(0, num);
                                textToReturn = s;
                            }
                        }
                    }
                    else if (index >= 0 && index < s.Length)
                    {
                        if (index == 0)
                            s = " ";
                        else
                            s = s.Substring(0, index);
                    }
                    if (minimumContentWidth == null && font != null)
                    {
                        var textMetrics = Context.MetricsProvider.MeasureString(font, s, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
                        minimumWidth = textMetrics.Width;
                        // minimumWidth covers only the first piece. The content width is the
                        // widest line of the returned text, measured only when first read, with a
                        // thread-safe Lazy.
                        minimumContentWidth = new Lazy<float>(() => TextLayoutHelper.MeasureMaxLineWidth(Context.MetricsProvider, textToReturn, font), true);
                    }
                    if (maximumContentWidth == null && font != null)
                        maximumContentWidth = minimumContentWidth;
                    return textToReturn;
                }
                case WhiteSpace.PreLine:
                {
                    // PreLine collapses spaces but keeps newlines; the whole normalized string is
                    // measured once for both widths.
                    if (string.IsNullOrEmpty(normalizedText))
                        normalizedText = TextLayoutHelper.NormalizeWhitespaceKeepNewlines(Text, false);
                    string text = normalizedText;
                    string str3 = text;
                    if (minimumContentWidth == null && font != null)
                    {
                        var textMetrics = Context.MetricsProvider.MeasureString(font, text, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
                        minimumWidth = textMetrics.Width;
                        minimumContentWidth = new Lazy<float>(() => minimumWidth);
                    }
                    if (maximumContentWidth == null && font != null)
                        maximumContentWidth = minimumContentWidth;
                    return str3;
                }
                default:
                {
                    // Normal mode: the first piece up to GetFirstLineLength sets minimumWidth, and
                    // the full text stays in textToReturn.
                    if (string.IsNullOrEmpty(normalizedText))
                        normalizedText = TextLayoutHelper.NormalizeWhitespace(Text, false);
                    string s = normalizedText;
                    string textToReturn = s;
                    int index = TextLayoutHelper.GetFirstLineLength(s, out bool _);
                    if (index >= 0 && index < s.Length)
                    {
                        if (index == 0)
                            s = " ";
                        else
                            s = s.Substring(0, index);
                    }
                    if (minimumContentWidth == null && font != null)
                    {
                        var textMetrics = Context.MetricsProvider.MeasureString(font, s, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
                        minimumWidth = textMetrics.Width;
                        // The minimum content width is the widest line of the full text, found on
                        // first read. The maximum content width is the full text measured on one
                        // unbounded line.
                        minimumContentWidth = new Lazy<float>(() => TextLayoutHelper.MeasureMaxLineWidth(Context.MetricsProvider, textToReturn, font), true);
                    }
                    if (maximumContentWidth == null && font != null)
                    {
                        var textMetrics = Context.MetricsProvider.MeasureString(font, textToReturn, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
                        maximumContentWidth = new Lazy<float>(() => textMetrics.Width);
                    }
                    return textToReturn;
                }
            }
        }

        /// <summary>
        /// Splits the run so that head fits in width and tail holds the rest. It returns false only
        /// when no break point is found in a box that is not the first on its line. head and tail
        /// are new fragments, not this box.
        /// </summary>
        public override bool TrySplit(float width, FontInfo font, bool firstBox, out LayoutBox2 head, out LayoutBox2 tail)
        {
            head = null;
            bool flag = true;
            LayoutBox2 inlineParent = Container as LayoutBox2;
            // Inside an inline parent the right margin (index 1, in the order top, right, bottom,
            // left) is taken from the width first, so the head leaves room for it.
            if (inlineParent != null && inlineParent.DisplayType == BoxType.Inline)
                width -= ResolvedBoxStyle.Margins[1];
            // Unlike GetLayoutText this does not use normalizedText; it re-normalizes with the
            // firstBox flag.
            string s = GetNormalizedText(firstBox);
            string str1 = string.Empty;
            // NoWrap has no case here, so the whole text becomes the head and no tail is made.
            switch (whiteSpace)
            {
                case WhiteSpace.Pre:
                    int n = TextLayoutHelper.FindNextLineEnd(0, s);
                    // When the line end lies past the end of the string, the text is left whole.
                    if (n < 0 || n > s.Length)
                    {
                        if (n >= 0)
                            break;
                        n = TextLayoutHelper.FindNextNewline(0, s);
                        if (n < 0)
                            break;
                        // Without a line end, the head ends before the first newline and the tail
                        // starts just after it, so the newline itself is dropped.
                        if (s.Length > n + 1)
                            str1 = s.Substring(n + 1);
                        s = s.Substring(0, n);
                        if (n != 0)
                            break;
                        s = " ";
                        break;
                    }
                    // When a line end is found, the tail skips the two characters after it and the
                    // head is the text before it; a break at 0 makes the head one space.
                    if (s.Length > n + 2)
                        str1 = s.Substring(n + 2);
                    s = s.Substring(0, n);
                    if (n != 0)
                        break;
                    s = " ";
                    break;
                case WhiteSpace.Normal:
                case WhiteSpace.PreWrap:
                case WhiteSpace.PreLine:
                    bool wordsplit = false;
                    int firstSplitPosition = -1;
                    // With break-word wrapping or break-all, the split comes from character
                    // wrapping. FirstSplitPosition is moved back by one so it points at the last
                    // character kept, and values of 1 or less mean no split.
                    if (wordWrap == WordWrap.BreakWord || wordBreak == WordBreak.BreakAll)
                    {
                        firstSplitPosition = TextLayoutHelper.MeasureTextWithWrapMode(Context.MetricsProvider, s, font, width, float.MaxValue, WrapMode.CharWrap).FirstSplitPosition;
                        firstSplitPosition = firstSplitPosition > 1 ? --firstSplitPosition : -1;
                        wordsplit = true;
                    }
                    else if (wordBreak == WordBreak.BreakWord)
                    {
                        // word-break: break-word uses the same adjustment, but with word wrapping.
                        firstSplitPosition = TextLayoutHelper.MeasureTextWithWrapMode(Context.MetricsProvider, s, font, width, float.MaxValue, WrapMode.WordWrap).FirstSplitPosition;
                        firstSplitPosition = firstSplitPosition > 1 ? --firstSplitPosition : -1;
                        wordsplit = true;
                    }
                    else
                    {
                        // Default path: FitLineToWidth may rewrite s and reports through wordsplit
                        // whether the break falls inside a word.
                        firstSplitPosition = TextLayoutHelper.FitLineToWidth(Context.MetricsProvider, ref s, width, font, firstBox, out wordsplit);
                        int hyphenPosition = TextLayoutHelper.FindSoftHyphen(s);
                        // A soft hyphen can move the break forward when a word split was found and
                        // keep-all is not set.
                        if (hyphenPosition >= 0 && firstSplitPosition > -1 && wordBreak != WordBreak.KeepAll)
                        {
                            int i = TextLayoutHelper.MeasureTextWithWrapMode(Context.MetricsProvider, s, font, width, float.MaxValue, WrapMode.CharWrap).FirstSplitPosition;
                            i = i > 1 ? --i : -1;
                            // The hyphen is searched between the word break and the character-wrap
                            // limit. Example: a split at 3, a limit of 8 and a hyphen at offset 2
                            // give a split of 3+2+1=6; "-" is inserted at 6 and the head becomes
                            // s[0..6], which includes the visible hyphen.
                            if (firstSplitPosition < i)
                            {
                                hyphenPosition = TextLayoutHelper.FindSoftHyphen(s.Substring(firstSplitPosition, i - firstSplitPosition));
                                if (hyphenPosition > -1)
                                {
                                    firstSplitPosition = firstSplitPosition + hyphenPosition + 1;
                                    s = s.Insert(firstSplitPosition, "-");
                                }
                            }
                        }
                    }
                    // No usable split position was found inside the string.
                    if (firstSplitPosition < 0 || firstSplitPosition >= s.Length)
                    {
                        // When a word split was reported, the whole text goes to the head and flag
                        // stays true.
                        if (!wordsplit)
                        {
                            // A first box must still place something, so it falls back to the
                            // first space break: the tail is the rest with leading whitespace
                            // trimmed, and a break at 0 gives a one-space head.
                            if (firstBox)
                            {
                                firstSplitPosition = TextLayoutHelper.GetFirstLineLength(s, out wordsplit);
                                if (wordsplit)
                                {
                                    if (s.Length > firstSplitPosition)
                                    {
                                        str1 = s.Substring(firstSplitPosition).TrimStart(Array.Empty<char>());
                                        if (firstSplitPosition > 0)
                                            s = s.Substring(0, firstSplitPosition);
                                    }
                                    if (firstSplitPosition == 0)
                                        s = " ";
                                }
                                flag = true;
                                break;
                            }
                            // A later box with no break point reports failure so that nothing is
                            // split off.
                            flag = false;
                            break;
                        }
                        break;
                    }
                    // Skips the spaces after the split so the tail does not begin with them.
                    // Example: in "hello world" with a split at 4, s[5] is a space and s[6] is
                    // not, so num=2, the tail is "world" and the head is "hello".
                    int num = 1;
                    for (; firstSplitPosition + num < s.Length && TextLayoutHelper.IsSpaceCharacter(s[firstSplitPosition + num]); ++num) ;
                    if (s.Length > firstSplitPosition + num)
                        str1 = wordsplit ? s.Substring(firstSplitPosition + num) : s;
                    s = s.Substring(0, firstSplitPosition + 1);
                    break;
            }
            if (TryCreateFragment(font, s, out LayoutBox2 lineSplitText, false))
                head = lineSplitText;
            // The tail is built with hyperneed set, which clears its IsFloated (left-edge) flag.
            // The head's IsPositioned (right-edge) flag is cleared, so inline borders and margins
            // are not repeated at the cut.
            if (TryCreateFragment(font, str1, out LayoutBox2 hyphenIsNeeded, true))
            {
                head.IsPositioned = false;
                tail = hyphenIsNeeded;
                return flag;
            }
            tail = null;
            return flag;
        }

        /// <summary>
        /// Returns false with box null for empty text. Otherwise it wraps the text in a new content
        /// range on the same element, copies this box's layout state and runs GetLayoutText so the
        /// fragment's widths are ready. Callers rely on this to skip an empty head or tail.
        /// </summary>
        private bool TryCreateFragment(FontInfo font, string text, out LayoutBox2 box, bool hyperneed = false)
        {
            box = null;
            if (string.IsNullOrEmpty(text))
                return false;
            TextContent2 content = new TextContent2(text, 0, text.Length, Content.Element);
            box = Create(content, Container, Context);
            TextLayoutHelper.CopyLayoutState(box as TextBox2, this);
            // IsFloated marks the left edge in MeasureContent and GetDrawBounds, so a continuation
            // fragment does not draw that edge.
            if (hyperneed)
                box.IsFloated = false;
            (box as TextBox2).GetLayoutText(font);
            return true;
        }

        /// <summary>
        /// Applies the same white-space rule as GetLayoutText but passes firstBox and caches
        /// nothing, so each call normalizes again.
        /// </summary>
        private string GetNormalizedText(bool firstBox)
        {
            string s = string.Empty;
            switch (whiteSpace)
            {
                case WhiteSpace.Pre:
                    s = TextLayoutHelper.PreserveText(Text, firstBox);
                    break;
                case WhiteSpace.NoWrap:
                    s = TextLayoutHelper.NormalizeWhitespaceCollapsed(Text, firstBox);
                    break;
                case WhiteSpace.PreWrap:
                    s = TextLayoutHelper.PreserveTextUnchanged(Text, firstBox);
                    break;
                case WhiteSpace.PreLine:
                    s = TextLayoutHelper.NormalizeWhitespaceKeepNewlines(Text, firstBox);
                    break;
                default:
                    s = TextLayoutHelper.NormalizeWhitespace(Text, firstBox);
                    break;
            }
            return s;
        }

        /// <summary>
        /// Sizes the box from the laid-out text and the font baseline. Calling GetLayoutText here
        /// also fills the width caches that MinimumWidth and the content-width properties read.
        /// </summary>
        protected override System.Drawing.SizeF MeasureContent(System.Drawing.SizeF availableSize)
        {
            ICssStyleDeclaration style = ComputedStyle();
            FontInfo forStyle = Context.Resources.GetFontForStyle(style, Content.Element, PseudoState, Context.MetricsProvider as IFontNameResolver, Context.DefaultFont);
            string text = GetLayoutText(forStyle);
            System.Drawing.SizeF stringSize = TextLayoutHelper.CalcStringSize(Context.MetricsProvider, text, forStyle);
            Baseline = Context.MetricsProvider.GetFontMetrics(forStyle).BaseLine;
            if (DisplayType == BoxType.Inline)
            {
                LayoutBox2 container = Container as LayoutBox2;
                // Only an inline box inside an inline parent carries its parent's edges. IsFloated
                // adds the left edge size and IsPositioned adds the right one, so split fragments
                // add only their own side.
                if (container != null && container.DisplayType == BoxType.Inline)
                {
                    if (IsFloated)
                    {
                        System.Drawing.SizeF sizeF = BlockBox.GetLeftEdgeSize(ResolvedBoxStyle);
                        stringSize.Width += sizeF.Width;
                    }
                    if (IsPositioned)
                    {
                        System.Drawing.SizeF sizeF = BlockBox.GetRightEdgeSize(ResolvedBoxStyle);
                        stringSize.Width += sizeF.Width;
                    }
                }
            }
            SetSize(stringSize);
            return Size;
        }

        /// <summary>
        /// Gives internal callers access to the protected SetSize.
        /// </summary>
        internal void SetSize2(System.Drawing.SizeF size) => SetSize(size);

        /// <summary>
        /// Computes two rectangles: rect for the background and borders, and rect2 for the text.
        /// The text is centered vertically in the line height; for example, a line height of 20 and
        /// a box height of 14 give an offset of 3.
        /// </summary>
        private void GetDrawBounds(ICssStyleDeclaration style, out RectangleF rect, out RectangleF rect2)
        {
            float num = 0.0f;
            float lineHeight = LineBox.DetermineLineHeight(style, Content.Element, PseudoState);
            if (lineHeight > (double)Size.Height)
                num = (lineHeight - Size.Height) / 2f;
            RectangleF rectangleF = new RectangleF(Location.X, Location.Y + num, Size.Width, Size.Height);
            rect = new RectangleF(rectangleF.X, rectangleF.Y, Size.Width, Size.Height);
            rect2 = rect;
            // Outside an inline parent no borders or margins apply, so both rectangles stay equal.
            if (((LayoutBox2)Container).DisplayType != BoxType.Inline)
                return;
            EdgeSizes borders = new EdgeSizes(ResolvedBoxStyle.BorderWidths);
            EdgeSizes margins = new EdgeSizes(ResolvedBoxStyle.Margins);
            // The background rectangle grows by the top and bottom border widths so the borders
            // enclose the text.
            rect.Y -= borders.Top;
            rect.Height += borders.Top + borders.Bottom;
            // When IsVisible is false, the roles of IsFloated and IsPositioned swap for left and
            // right. The text rectangle is pushed past the left border and margin, or trimmed by
            // the right border and margin, on the side that has an edge.
            if (IsVisible && IsFloated || !IsVisible && IsPositioned)
            {
                rect2.X += borders.Left + margins.Left;
                rect2.Width -= borders.Left + margins.Left;
            }
            if (IsVisible && IsPositioned || !IsVisible && IsFloated)
                rect2.Width -= borders.Right + margins.Right;
        }

        /// <summary>
        /// Draw order matters: the background first, then inline borders and the background image,
        /// then the text on top. Nothing is drawn without a computed style.
        /// </summary>
        public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
        {
            ICssStyleDeclaration style = ComputedStyle();
            if (style == null)
                return;
            FontInfo forStyle = Context.Resources.GetFontForStyle(style, Content.Element, PseudoState, Context.MetricsProvider as IFontNameResolver, Context.DefaultFont);
            string propertyValue = style.GetPropertyValue("direction");
            GetDrawBounds(style, out RectangleF rectangleF, out RectangleF drawRect);
            DrawBackground(context.Canvas, style, rectangleF);
            if (DisplayType == BoxType.Inline && Container is LayoutBox2 container)
            {
                // DrawBorders checks again that the container is inline, so a block container gets
                // neither borders nor a background image.
                DrawBorders(context, rectangleF, container);
                DrawBackgroundImage(context, style, rectangleF);
            }
            DrawText(context, content, style, forStyle, propertyValue, drawRect);
        }

        /// <summary>
        /// Draws the transformed Text. It exits for empty text or a missing metrics provider, and
        /// only then registers a hyperlink area when the parent is a LinkBox.
        /// </summary>
        private void DrawText(GraphicsRenderContext context, IBoxStatusTracker content, ICssStyleDeclaration style, FontInfo font, string direction, RectangleF drawRect)
        {
            string text = Text;
            if (Context.MetricsProvider == null || string.IsNullOrEmpty(text))
                return;
            if (context.Canvas is IActionRenderer canvas)
            {
                LinkBox link = Container as LinkBox;
                if (link != null)
                    canvas.RenderAction(new HyperLinkAction2(link.Href), drawRect, content.CurrentPageNumber);
            }
            StringFormatEx genericTypographic = StringFormatEx.GetGenericTypographic;
            // Right-to-left is set when the direction value equals "RTL", ignoring case.
            genericTypographic.IsRightToLeft = direction.Equals("RTL", StringComparison.InvariantCultureIgnoreCase);
            if (textAlign == TextAlign.Center)
                genericTypographic.Alignment = StringAlignmentEx.Center;
            else if (textAlign == TextAlign.Left)
                genericTypographic.Alignment = StringAlignmentEx.Near;
            else if (textAlign == TextAlign.Right)
                genericTypographic.Alignment = StringAlignmentEx.Far;
            else if ((textAlign == TextAlign.Justify || textAlign == TextAlign.JustifyAll) && whiteSpace == WhiteSpace.Normal)
            {
                genericTypographic.Alignment = StringAlignmentEx.Justify;
                genericTypographic.TextJustify = TextJustify.DistributeAllLines;
            }
            ICssValueBase propertyValue1 = FindCssValue(style, "color", false, false);
            // The color is found by climbing ancestors without the alpha or inline checks; if none
            // is found the text is drawn with a transparent brush.
            System.Drawing.Color c = propertyValue1 == null ? System.Drawing.Color.Transparent : BlockBox.ToColor(propertyValue1);
            using (BrushEx brushEx = context.Canvas.CreateSolidBrush(c))
                context.Canvas.DrawString(text, font, brushEx, drawRect, genericTypographic);
        }

        /// <summary>
        /// Draws nothing when no BackgroundImage is set; otherwise it tiles or places the image in
        /// the bounds according to the background-repeat text.
        /// </summary>
        private void DrawBackgroundImage(GraphicsRenderContext context, ICssStyleDeclaration style, RectangleF bounds)
        {
            if (string.IsNullOrEmpty(BackgroundImage))
                return;
            IImageLocatorService imageService = Context.ImageService;
            BackgroundRepeatOption backgroundRepeat = TextLayoutHelper.ParseBackgroundRepeat(style.GetPropertyCssValue("background-repeat").CssText);
            GraphicalUtils.FillBackground(BorderPainter.GetImage(imageService, BackgroundImage), context.Canvas, bounds, backgroundRepeat);
        }

        private void DrawBorders(GraphicsRenderContext context, RectangleF bounds, LayoutBox2 container)
        {
            if (container.DisplayType != BoxType.Inline)
                return;
            // The renderer gets the visibility and edge flags, so split fragments draw only the
            // edges they own.
            BoxBorderRenderer borderRenderer = new BoxBorderRenderer(ResolvedBoxStyle, bounds, context.Canvas, IsVisible, IsFloated, IsPositioned);
            borderRenderer.ProcessDrawBorders();
        }

        /// <summary>
        /// Uses the alpha and inline checks, so a transparent color on this element lets an inline
        /// ancestor's background show. A result with alpha 0 skips the fill.
        /// </summary>
        private void DrawBackground(IDrawingCanvas canvas, ICssStyleDeclaration style, RectangleF bounds)
        {
            ICssValueBase v = FindCssValue(style, "background-color", true, true);
            System.Drawing.Color c = v == null ? System.Drawing.Color.Transparent : BlockBox.ToColor(v);
            if (c.A == System.Drawing.Color.Transparent.A)
                return;
            using (BrushEx solidBrush = canvas.CreateSolidBrush(c))
                canvas.FillRectangle(solidBrush, bounds);
        }

        /// <summary>
        /// Walks from this style up through the container chain until the property converts to a
        /// non-empty color, and, when checkColor is set, one with alpha &gt; 0. It returns null
        /// when the chain runs out or the conversion throws InvalidOperationException.
        /// </summary>
        private ICssValueBase FindCssValue(ICssStyleDeclaration style, string property, bool checkColor = false, bool checkInline = false)
        {
            var parent = Container;
            do
            {
                try
                {
                    ICssValueBase propertyCssValue = style.GetPropertyCssValue(property);
                    System.Drawing.Color color = BlockBox.ToColor(propertyCssValue);
                    if (!color.IsEmpty && (!checkColor || color.A > 0))
                        return propertyCssValue;
                    style = null;
                    // Climbs to the next ancestor whose element resolves to a style. Parents that
                    // are not LayoutBox2 are passed over, and with checkInline the climb stops at
                    // the first non-inline LayoutBox2.
                    while (style == null && parent != null)
                    {
                        if (checkInline)
                        {
                            BoxType boxType = parent is LayoutBox2 box ? box.DisplayType : BoxType.Inline;
                            if (boxType != BoxType.Inline)
                                break;
                        }
                        if (parent is LayoutBox2 parentBox)
                            style = ResolveElementStyle(parentBox.Content.Element);
                        parent = parent.Parent;
                    }
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
            while (style != null);
            return null;
        }

        /// <summary>
        /// A null node gives a null style, which FindCssValue's climb treats as a parent to pass
        /// over.
        /// </summary>
        private static ICssStyleDeclaration ResolveElementStyle(XmlNode xmlNode)
        {
            var result = xmlNode == null ? (ICssStyleDeclaration)null : StyleResolver.ResolveStyle(xmlNode, PseudoSelectors.None, true);
            return result;
        }

        /// <summary>
        /// Registers the text rectangle from GetDrawBounds, shifted by offset, as the interactive
        /// area after the base class entries.
        /// </summary>
        public override void FillInteractivityMap(IHasActionsMap hasActionsMap, ILayoutArea area, PointF offset)
        {
            base.FillInteractivityMap(hasActionsMap, area, offset);
            RectangleF drawRect;
            RectangleF bounds;
            GetDrawBounds(ComputedStyle(), out bounds, out drawRect);
            RectangleF rect = new RectangleF(drawRect.Location.X + offset.X, drawRect.Location.Y + offset.Y, drawRect.Width, drawRect.Height);
            AddInteractiveArea(hasActionsMap, area, rect);
        }

        /// <summary>
        /// True when the raw text is empty or normalizes to an empty string, so a whitespace-only
        /// run that collapses away allows a break.
        /// </summary>
        internal override bool AllowsBreak(bool firstBox)
        {
            if (string.IsNullOrEmpty(Text))
                return true;
            return string.IsNullOrEmpty(GetNormalizedText(firstBox)) ? true : false;
        }

        /// <summary>
        /// Maps a four-value array in CSS order (top, right, bottom, left) to named edges.
        /// </summary>
        private struct EdgeSizes
        {
            public float Left;
            public float Right;
            public float Top;
            public float Bottom;

            public EdgeSizes(float[] values)
            {
                Left = values[3];
                Right = values[1];
                Top = values[0];
                Bottom = values[2];
            }
        }

        /// <summary>
        /// CSS white-space modes parsed in the constructor; Normal is the default when the value is
        /// missing.
        /// </summary>
        private enum WhiteSpace
        {
            Normal,
            Pre,
            NoWrap,
            PreWrap,
            PreLine,
        }

        /// <summary>
        /// CSS word-wrap; only break-word changes how TrySplit wraps.
        /// </summary>
        private enum WordWrap
        {
            Normal,
            BreakWord,
        }

        /// <summary>
        /// CSS word-break values. BreakAll and BreakWord pick the character or word wrap path in
        /// TrySplit, and KeepAll turns off soft-hyphen splitting.
        /// </summary>
        private enum WordBreak
        {
            Normal,
            KeepAll,
            BreakWord,
            BreakAll,
        }
    }
}
