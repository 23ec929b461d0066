/*
 * Prepares and measures text for inline layout: it normalizes whitespace in the manner of the CSS
 * white-space values, finds word and Asian-character break points, measures text through an
 * ITextMetricsProvider, and picks where a run of text must split to fit a width. FindSplitPosition
 * is the entry point for splitting. It normalizes line breaks, measures the first word and a line
 * height, then hands off to GetSplitIndex, which compares a char-wrap and a word-wrap measurement.
 * Word boundaries come from NextWordWrapPosition, which asks GetAsianBreak, Kinsoku and
 * IsAsianChar whether a break may fall between two characters. The only shared state is the
 * read-only background-repeat keyword table built in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using CssPrimitiveType = GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css.CssPrimitiveType;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class BackgroundParser
    {
        /// <summary>
        /// Parses with int.Parse, so the current culture applies and a leading sign and surrounding
        /// whitespace are accepted. A null string raises ArgumentNullException, which is caught as
        /// ArgumentException. Any failure, including a value beyond int range such as "3000000000",
        /// gives false with result 0.
        /// </summary>
        public static bool TryParseInt32(string s, out int result)
        {
            try
            {
                result = int.Parse(s);
                return true;
            }
            catch (ArgumentException)
            {
                result = 0;
                return false;
            }
            catch (FormatException)
            {
                result = 0;
                return false;
            }
            catch (OverflowException)
            {
                result = 0;
                return false;
            }
        }

        /// <summary>
        /// Maps the four background-repeat keywords to options. Lookups ignore case, so "Repeat-X"
        /// finds RepeatX.
        /// </summary>
        static readonly Dictionary<string, BackgroundRepeatOption> BackgroundRepeatOptions;
        /// <summary>
        /// Means that no split should be made; GetSplitIndex and FindSplitPosition return it.
        /// </summary>
        const int NoActionRequired = -1;

        static BackgroundParser()
        {
            BackgroundRepeatOptions = new Dictionary<string, BackgroundRepeatOption>(StringComparer.InvariantCultureIgnoreCase);
            BackgroundRepeatOptions.Add("repeat", BackgroundRepeatOption.Repeat);
            BackgroundRepeatOptions.Add("no-repeat", BackgroundRepeatOption.NoRepeat);
            BackgroundRepeatOptions.Add("repeat-x", BackgroundRepeatOption.RepeatX);
            BackgroundRepeatOptions.Add("repeat-y", BackgroundRepeatOption.RepeatY);
        }

        /// <summary>
        /// Measures text on one unbounded line, with float.MaxValue for both limits, and counts
        /// trailing spaces, so "ab " comes out wider than "ab".
        /// </summary>
        public static SizeF CalcStringSize(ITextMetricsProvider textMetricsProvider, string text, FontInfo font)
        {
            StringFormatEx stringFormat = StringFormatEx.GetGenericTypographic;
            stringFormat.MeasureTrailingSpaces = true;
            TextMetrics metrics = textMetricsProvider.MeasureString(font, text, stringFormat, float.MaxValue, float.MaxValue);
            return new SizeF(metrics.Width, metrics.Height);
        }

        /// <summary>
        /// Measures text inside a width-by-height box with the given wrap mode, ignoring trailing
        /// spaces and trimming at word boundaries. GetSplitIndex reads Fitted and
        /// FirstSplitPosition from the result.
        /// </summary>
        public static TextMetrics MeasureTextWithWrapMode(ITextMetricsProvider textMetricsProvider, string text, FontInfo font, float width, float height, WrapMode wrapMode)
        {
            StringFormatEx stringFormat = StringFormatEx.GetGenericTypographic;
            stringFormat.MeasureTrailingSpaces = false;
            stringFormat.Trimming = StringTrimmingEx.Word;
            stringFormat.NoClip = false;
            stringFormat.WrapMode = wrapMode;
            return textMetricsProvider.MeasureString(font, text, stringFormat, width, height);
        }

        /// <summary>
        /// Returns the index of the last character to keep on the line, or -1. Each measurement
        /// gives FirstSplitPosition minus one, or -1 when the text fits. Outside the special case
        /// below, the smaller index wins: a word-wrap index of 5 beats a char-wrap index of 8, and
        /// a -1 from either fitted measurement gives -1. canSplit is false when not one character
        /// fits, or when an unbreakable run without Asian characters overflows.
        /// </summary>
        public static int GetSplitIndex(ITextMetricsProvider textMetricsProvider, string text, FontInfo font, float width, float height, out bool canSplit)
        {
            canSplit = true;
            TextMetrics charwrapMetrics = MeasureTextWithWrapMode(textMetricsProvider, text, font, width, height, WrapMode.CharWrap);
            // Zero means no character fits in the box, so no split is possible.
            if (charwrapMetrics.FirstSplitPosition == 0)
            {
                canSplit = false;
                return NoActionRequired;
            }
            int charwrap_splitindex = charwrapMetrics.Fitted ? NoActionRequired : charwrapMetrics.FirstSplitPosition - 1;
            TextMetrics wordwrapMetrics = MeasureTextWithWrapMode(textMetricsProvider, text, font, width, height, WrapMode.WordWrap);
            int wordwrap_splitindex = wordwrapMetrics.Fitted ? NoActionRequired : wordwrapMetrics.FirstSplitPosition - 1;
            // Equal indexes that land on a character other than a space or line break mean word
            // wrap found no word boundary and cut mid-word, just as char wrap did.
            if (wordwrap_splitindex == charwrap_splitindex && !wordwrapMetrics.Fitted
                && wordwrap_splitindex != -1
                && !IsSpaceChar(text[wordwrap_splitindex])
                && text[wordwrap_splitindex] != '\r' && text[wordwrap_splitindex] != '\n')
            {
                // The text cannot be fitted by word wrapping.
                // We need to split by Asian char wrapping however. 
                int utf32_ch = 0;
                // Only the prefix up to the split is scanned. A single Asian or
                // supplementary-plane character in it is enough to allow the char-wrap split.
                text = text.Substring(0, wordwrapMetrics.FirstSplitPosition);
                for (int i = 0; i < text.Length; i++)
                {
                    utf32_ch = Char.ConvertToUtf32(text, i);
                    if (IsAsianChar(utf32_ch) || utf32_ch > 0xFFFF)
                        return charwrap_splitindex;
                    if (utf32_ch > 0xFFFF)
                        i++;
                }
                // The text cannot be fitted
                // We need to change nothing and return.
                canSplit = false;
                return NoActionRequired;
            }
            return (wordwrap_splitindex < charwrap_splitindex) ? wordwrap_splitindex : charwrap_splitindex;
        }

        /// <summary>
        /// Null, empty and unknown keywords all fall back to Repeat; for example "tile" gives
        /// Repeat.
        /// </summary>
        public static BackgroundRepeatOption ParseBackgroundRepeat(string sBackgroundRepeat)
        {
            if (string.IsNullOrEmpty(sBackgroundRepeat))
            {
                return BackgroundRepeatOption.Repeat;
            }
            BackgroundRepeatOption backgroundRepeatOption;
            if (!BackgroundRepeatOptions.TryGetValue(sBackgroundRepeat, out backgroundRepeatOption))
            {
                return BackgroundRepeatOption.Repeat;
            }
            return backgroundRepeatOption;
        }

        /// <summary>
        /// Reads the text-indent property. A percentage is taken of the context's child width, so
        /// 10% of a 200-wide child gives 20; other units go through GetAbsoluteValue. An absent
        /// property gives 0.
        /// </summary>
        internal static float GetTextIndent(ICssStyleDeclaration style, ILineLayoutContext context)
        {
            var result = 0.0f;
            var value = (CssNumericValue)style.GetPropertyCssValue("text-indent");
            if (value != null)
            {
                if (value.PrimitiveType == CssPrimitiveType.Percentage)
                {
                    result = (float)(context.ChildSize.Width * value.GetFloatValue(CssPrimitiveType.Percentage));
                    result /= 100.0f;
                }
                else
                {
                    result = value.GetAbsoluteValue();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the width of the widest word in the trimmed text. Each pass cuts at the next
        /// break (NextWordWrapPosition plus one is the word length), measures that word, then
        /// removes it and trims. When no further break exists the position becomes -1, which
        /// measures the remainder as the last word and ends the loop.
        /// </summary>
        internal static float GetMaxWordWidth(ITextMetricsProvider textMetricsProvider, string text, FontInfo font)
        {
            float wordsmaxwidth = 0.0f;
            text = text.Trim();
            bool canSplit;
            int pos = NextWordWrapPosition(0, text, out canSplit) + 1;
            // With no break at all, the whole trimmed text is one word; empty text gives 0.
            if (!canSplit)
            {
                if (text.Length == 0)
                {
                    return wordsmaxwidth;
                }
                pos = text.Length;
                canSplit = true;
            }

            while (canSplit && pos > 0 && pos <= text.Length)
            {
                string word = text.Substring(0, pos);
                wordsmaxwidth = Math.Max(wordsmaxwidth, CalcStringSize(textMetricsProvider, word, font).Width);
                text = text.Remove(0, pos).Trim();
                if (text.Length == 0)
                {
                    break;
                }
                pos = NextWordWrapPosition(0, text, out canSplit) + 1;
                if (pos == -1)
                {
                    wordsmaxwidth = Math.Max(wordsmaxwidth, CalcStringSize(textMetricsProvider, text, font).Width);
                }
            }
            return wordsmaxwidth;
        }

        /// <summary>
        /// Replaces each line break, either '\n' or the two-character "\A" escape, with a single
        /// '\n' and strips spaces and tabs on both sides, so "a  \A  b" becomes "a", '\n', "b".
        /// Other whitespace stops the trim: "a \r\n b" gives "a \r\nb". Scanning resumes after the
        /// inserted '\n' so it is not found again.
        /// </summary>
        internal static string TrimSpacesAroundLineBreaks(string text)
        {
            int start = 0;
            int index = NextLineBreakPosition(start, text);
            while (index != -1)
            {
                if (index + 1 > text.Length)
                {
                    break;
                }
                string first = text.Substring(0, index);
                first = first.TrimEnd(new char[] { ' ', '\t' });
                // Skips two characters for the "\A" escape and one for '\n'.
                string second = text.Substring(index + (text[index] == '\\' ? 2 : 1));
                second = second.TrimStart(new char[] { ' ', '\t' });
                text = first + '\n' + second;
                start = first.Length + 1;
                index = NextLineBreakPosition(start, text);
            }
            return text;
        }

        /// <summary>
        /// Collapses each run of U+0020 spaces into one and leaves other space characters alone.
        /// The first character is always kept, so "  a  b" becomes " a b".
        /// </summary>
        internal static string CollapseSpaces(string text)
        {
            var sb = new StringBuilder(text.Length);
            var isPrevSpace = true;
            for (int i = 0; i < text.Length; ++i)
            {
                var c = text[i];
                var isSpace = c == ' ';
                var isFirst = i == 0;
                if (isFirst || !isSpace || !isPrevSpace)
                {
                    sb.Append(c);
                }
                isPrevSpace = isSpace;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the index of the last character to keep so that text fits width, or -1. text is
        /// passed by ref so the caller sees the '\r' and '\n' stripping done below. If the first
        /// word alone is at least width wide and canIncreaseWidth is true, the method returns -1
        /// with hardBreak false instead of splitting. Otherwise GetSplitIndex measures against one
        /// line's height, and its canSplit becomes hardBreak.
        /// </summary>
        internal static int FindSplitPosition(ITextMetricsProvider provider, ref string text, float width, FontInfo font, bool canIncreaseWidth, out bool hardBreak)
        {
            hardBreak = false;
            // workaround to allow using \r|\n in cells
            if (!text.Contains(Environment.NewLine))
            {
                // Lone '\r' and '\n' survive only when the text contains the platform newline;
                // otherwise they are removed before measuring.
                text = text.Replace("\r", "");
                text = text.Replace("\n", "");
            }
            // Removing leading spaces to keep wrapping results consistent.
            int pos = 0;
            while (pos < text.Length && IsSpaceChar(text[pos])) pos++;

            // The word search starts after the leading spaces, but wordToCheck below still starts
            // at index 0 and so includes them. With no break, the whole text is the word.
            int wordEnd = NextWordWrapPosition(pos, text, out hardBreak);
            if (!hardBreak)
            {
                wordEnd = text.Length - 1;
            }
            string wordToCheck = text.Substring(0, wordEnd + 1);
            bool isSingleAsianChar = false;
            // A lone Asian character is not measured alone; the whole text is measured instead,
            // and the widen-instead-of-split exit below is skipped.
            if (wordToCheck.Length == 1 && IsAsianChar(Char.ConvertToUtf32(wordToCheck, 0)))
            {
                wordToCheck = text;
                isSingleAsianChar = true;
            }
            var tmpSize = CalcStringSize(provider, wordToCheck, font);
            float requiredHeight = tmpSize.Height;
            // requiredHeight becomes one line's height. Without line breaks it is the taller of
            // the word and the full text; with line breaks it is the height of the first non-empty
            // line.
            if (text != wordToCheck)
            {
                if (!text.Contains("\n") && !text.Contains("\r"))
                {
                    requiredHeight = Math.Max(requiredHeight, CalcStringSize(provider, text, font).Height);
                }
                else
                {
                    string[] lines = text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    requiredHeight = CalcStringSize(provider, lines[0], font).Height;
                }
            }
            if (!isSingleAsianChar && (tmpSize.Width >= width) & canIncreaseWidth)
            {
                hardBreak = false;
                return NoActionRequired;
            }

            return GetSplitIndex(provider, text, font, width, requiredHeight, out hardBreak);
        }

        /// <summary>
        /// Copies eleven layout properties from otherCollapsableBox onto collapsableBox, then calls
        /// PrepareToLayout after every copy is done, so it runs on the copied state.
        /// </summary>
        internal static void CopyLayoutState(InlineText collapsableBox, InlineText otherCollapsableBox)
        {
            collapsableBox.IsVisible = otherCollapsableBox.IsVisible;
            collapsableBox.DirectionalOverride = otherCollapsableBox.DirectionalOverride;
            collapsableBox.Layer = otherCollapsableBox.Layer;
            collapsableBox.Baseline = otherCollapsableBox.Baseline;
            collapsableBox.Clearance = otherCollapsableBox.Clearance;
            collapsableBox.FloatLocation = otherCollapsableBox.FloatLocation;
            collapsableBox.IsFlagOne = otherCollapsableBox.IsFlagOne;
            collapsableBox.IsFlagTwo = otherCollapsableBox.IsFlagTwo;
            collapsableBox.Location = otherCollapsableBox.Location;
            collapsableBox.PseudoContext = otherCollapsableBox.PseudoContext;
            collapsableBox.BoxType = otherCollapsableBox.BoxType;

            collapsableBox.PrepareToLayout();
        }

        /// <summary>
        /// Says where GetAsianBreak allows a break relative to the current character: After it, or
        /// Before it when that character is a space.
        /// </summary>
        enum LineBreakType { None, Before, After }

        /// <summary>
        /// Returns the first word's length including its last character, for example 2 for "ab cd"
        /// when the break before the space is allowed. With no break it returns the whole length.
        /// </summary>
        internal static int GetFirstWordLength(string text, out bool breakFound)
        {
            int index = NextWordWrapPosition(0, text, out breakFound) + 1;
            if (!breakFound)
            {
                return text.Length;
            }
            return index;
        }

        // Searches for a next place where text should be wrapped.
        // Returns text position before the place - i.e. you should 
        // call text.Substring(0, ...) to get meaningful substring.
        static int NextWordWrapPosition(int start, string text, out bool breakFound)
        {
            // Returns -2 when start is past the end or no break exists, so callers that add one
            // get -1. Between two Asian characters it returns the first one's index; at a space it
            // returns the index before the space. Spaces before the last character are found only
            // through GetAsianBreak; a final space gets the direct check below.
            breakFound = false;
            int current_index = 0;
            if (start >= text.Length)
            {
                // Nothing to do.
                return -2;
            }
            for (; start + current_index < text.Length; )
            {
                char c = text[start + current_index];
                // Each character that has a successor goes through GetAsianBreak. A surrogate pair
                // advances two positions, so its two halves are never split.
                if (start + current_index + 1 < text.Length)
                {
                    // break asian chars
                    LineBreakType asian_break = GetAsianBreak(text, start + current_index);
                    if (asian_break == LineBreakType.After)
                    {
                        breakFound = true;
                        return start + current_index; // the "after part of an asian char" index
                    }
                    if (asian_break == LineBreakType.Before)
                    {
                        breakFound = true;
                        return start + current_index - 1; // the "before part of an asian char" index
                    }

                    if (Char.IsSurrogatePair(text, start + current_index))
                        current_index++;

                    current_index++;
                    continue;
                }
                if (IsSpaceChar(c))
                {
                    breakFound = true;
                    return start + current_index - 1; // space index - 1
                }
                current_index++;
            }
            return -2; // nothing special - handle normal task to get the rest of the string
        }

        /// <summary>
        /// True for Unicode space separators such as U+0020, U+00A0 and U+3000. Tab, '\r' and '\n'
        /// are control characters and give false.
        /// </summary>
        internal static bool IsSpaceChar(char c)
        {
            return char.GetUnicodeCategory(c) == UnicodeCategory.SpaceSeparator;
        }


        /// <summary>
        /// Allows a break only when Kinsoku lets the next character start a line and the current
        /// one end it. Between two Asian characters the break falls After the current one; at a
        /// space it falls Before it. A surrogate pair at the position never breaks.
        /// </summary>
        static LineBreakType GetAsianBreak(string text, int pos_of_current_char)
        {
            if (Char.IsSurrogatePair(text, pos_of_current_char))
                return LineBreakType.None;

            char current_char = text[pos_of_current_char];
            LineBreakType ret = LineBreakType.None;
            if (!Kinsoku.CanBeFirstCharOnNextLineJap(text[pos_of_current_char + 1]))
                return LineBreakType.None;
            if (!Kinsoku.CanBeLastCharOnLineJap(current_char))
                return LineBreakType.None;

            if (IsAsianChar(Char.ConvertToUtf32(text, pos_of_current_char)) && IsAsianChar(Char.ConvertToUtf32(text, pos_of_current_char + 1)))
            {
                return LineBreakType.After;
            }
            if (IsSpaceChar(current_char))
            {
                return LineBreakType.Before;
            }
            return ret;
        }
        /// <summary>
        /// Everything from 0x2E80 through 0x3000 counts as Asian, while the small hiragana and
        /// katakana listed below return false. Values inside the outer bounds that match no listed
        /// range return false, for example Hangul at 0xAC00.
        /// </summary>
        static bool IsAsianChar(int charCode)
        {
            if ((charCode < 0x2E80) || (charCode > 0x2FA1D)) return false; // not in Unicode block 

            if (charCode >= 0x2E80)
            {
                if (charCode <= 0x3000) return true;
            }

            if ((charCode >= 0x3042) && (charCode <= 0x3094))
            {
                // Hiragana
                switch (charCode)
                {
                    case 0x3043: // Characters that are not typically at 
                    case 0x3045: // the beginning of a line.
                    case 0x3047:
                    case 0x3049:
                    case 0x3063:
                    case 0x3083:
                    case 0x3085:
                    case 0x3087:
                    case 0x308E:
                    case 0x3095:
                    case 0x3096:
                    case 0x3099:
                    case 0x309A: return false;
                    default: return true;
                }
            }

            if ((charCode >= 0x30A2) && (charCode <= 0x30FA))
            {
                // Katakana
                switch (charCode)
                {
                    case 0x30A3: // Characters that are not typically at 
                    case 0x30A5: // the beginning of a line.
                    case 0x30A7:
                    case 0x30A9:
                    case 0x30C3:
                    case 0x30E3:
                    case 0x30E5:
                    case 0x30E7:
                    case 0x30EE:
                    case 0x30F5:
                    case 0x30F6: return false;
                    default: return true;
                }
            }

            if ((charCode >= 0x3400) && (charCode <= 0x4DBF)) return true; // CJK extension A
            if ((charCode >= 0x4E00) && (charCode <= 0x9FAF)) return true; // CJK unified
            if ((charCode >= 0xF900) && (charCode <= 0xFAFF)) return true; // CJK compatibility
            if ((charCode >= 0xA000) && (charCode <= 0xA48F)) return true; // Yi
            if ((charCode >= 0xFE62) && (charCode <= 0xFE66)) return true; // small form variants

            if ((charCode >= 0xFF10) && (charCode <= 0xFF19)) return true; // fullwidth digits

            if ((charCode >= 0x20000) && (charCode <= 0x2A6D6)) return true; // CJK extension B
            if ((charCode >= 0x2F800) && (charCode <= 0x2FA1D)) return true; // CJK compatibility supplement  

            return false;
        }

        /// <summary>
        /// Returns the index of the nearer terminator at or after start, either the "\A" escape or
        /// "\r\n". Returns -1 when neither occurs or when start is past the end.
        /// </summary>
        internal static int NextParagraphPosition(int start, string text)
        {
            if (start >= text.Length)
            {
                return -1;
            }

            // find next occurrence of possible terminators of paragraphs
            int newLineIndex = text.IndexOf("\\A", start);
            int crlfIndex = text.IndexOf("\r\n", start);
            if (crlfIndex == -1)
            {
                return newLineIndex;
            }
            if (newLineIndex == -1)
            {
                return crlfIndex;
            }
            // select the nearest terminator
            return Math.Min(crlfIndex, newLineIndex);
        }

        /// <summary>
        /// Does the same search as NextParagraphPosition, but a lone '\n' counts, so "a\r\nb" gives
        /// 2 where NextParagraphPosition gives 1.
        /// </summary>
        internal static int NextLineBreakPosition(int start, string text)
        {
            if (start >= text.Length)
            {
                return -1;
            }

            // find next occurrence of possible terminators of paragraphs
            int newLineIndex = text.IndexOf("\\A", start);
            int lineFeedIndex = text.IndexOf("\n", start);
            if (newLineIndex == -1)
            {
                return lineFeedIndex;
            }
            if (lineFeedIndex == -1)
            {
                return newLineIndex;
            }
            // select the nearest terminator
            return Math.Min(lineFeedIndex, newLineIndex);
        }

        /// <summary>
        /// White-space normal: breaks are trimmed, then '\r', '\n' and tabs become spaces and runs
        /// of spaces collapse, so "a \n  b" becomes "a b". The trim flag strips leading spaces from
        /// the whole result.
        /// </summary>
        internal static string ApplyWhiteSpaceNormal(string text, bool TrimLeftFirstLineOnly)
        {
            string result = BackgroundParser.TrimSpacesAroundLineBreaks(text);
            result = result.Replace("\r", " ");
            result = result.Replace("\n", " ");
            result = result.Replace("\t", " ");
            result = BackgroundParser.CollapseSpaces(result);
            if (TrimLeftFirstLineOnly)
                result = result.TrimStart(new char[] { ' ' });
            return result;
        }

        /// <summary>
        /// Pre returns the text unchanged and ignores the trim flag.
        /// </summary>
        internal static string ApplyWhiteSpacePre(string text, bool TrimLeftFirstLineOnly)
        {
            return text;
        }

        /// <summary>
        /// Pre-line keeps '\n' and '\r' but turns tabs into spaces and collapses spaces. The trim
        /// flag affects only the start of the first line.
        /// </summary>
        internal static string ApplyWhiteSpacePreLine(string text, bool TrimLeftFirstLineOnly)
        {
            string result = BackgroundParser.TrimSpacesAroundLineBreaks(text);
            result = result.Replace("\t", " ");
            result = BackgroundParser.CollapseSpaces(result);
            if (TrimLeftFirstLineOnly)
                result = result.TrimStart(new char[] { ' ' });
            return result;
        }

        /// <summary>
        /// Pre-wrap is also returned unchanged.
        /// </summary>
        internal static string ApplyWhiteSpacePreWrap(string text, bool TrimLeftFirstLineOnly)
        {
            return text;
        }

        /// <summary>
        /// Runs the same steps as ApplyWhiteSpaceNormal.
        /// </summary>
        internal static string ApplyWhiteSpaceNoWrap(string text, bool TrimLeftFirstLineOnly)
        {
            string result = BackgroundParser.TrimSpacesAroundLineBreaks(text);
            result = result.Replace("\r", " ");
            result = result.Replace("\n", " ");
            result = result.Replace("\t", " ");
            result = BackgroundParser.CollapseSpaces(result);
            if (TrimLeftFirstLineOnly)
                result = result.TrimStart(new char[] { ' ' });
            return result;
        }

        /// <summary>
        /// Returns the index of the first soft hyphen U+00AD, or -1.
        /// </summary>
        internal static int IndexOfSoftHyphen(string text)
        {
            return text.IndexOf('\u00AD');
        }
    }
}
