/*
 * Configures a text layout from report font, string-format and bounds settings, fills it with text
 * and returns it ready for measuring or drawing. BuildTextLayout takes a layout from
 * CreateTextLayout, maps alignment, wrapping, trimming, flow direction and justification through
 * the small switch helpers, and builds the run format in CreateTextFormat. Text is appended in one
 * of three ways: as a single run, split at tabs so decorations skip the tab gaps, or broken into
 * upright numeric runs for vertical text. When tab stops are set, FixLastTabForCenterTabStop and
 * PerformLeadingCharTabAlign then lay the text out again, adding tabs or inserting leader
 * characters. With pooling on, each thread reuses one layout, so callers must pass it to Release
 * before building again on that thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Documents.Text;
using Alignment = GrapeCity.Documents.Text.TextAlignment;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
using TabStop = GrapeCity.Documents.Text.TabStop;
using WrapMode = GrapeCity.Documents.Text.WrapMode;
using Canvas = GrapeCity.ActiveReports.Drawing.Core.Canvas;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal;

internal sealed class TextLayoutBuilder {

	private readonly float fResolution;
	private readonly IFontsFactory fFontsFactory;
	private readonly LineBreakingAlgorithm fLineBreaking;
	private readonly EmulateFontStyle fFontStyleEmulation;

	/// <summary>
	/// Used to keep only those upright matches that contain at least one digit.
	/// </summary>
	private static readonly Regex DigitsRegex = new Regex(@"\d+", RegexOptions.Compiled);

	// Uprights the value with a parentheses or + or - or digits or . or , and % if there is one. And includes the trailing parenthesis.
	private static readonly Regex DigitsUprightRegex = new Regex(
		@"(([\(\[\{]*)(\-|\+)*([\d\.,]+)(%)*([\)\]\}]*))",
		RegexOptions.Compiled);
	/// <summary>
	/// Same shape as the digits pattern, but also takes ASCII letters directly before and after the
	/// number.
	/// </summary>
	private static readonly Regex DigitsAndLettersUprightRegex = new Regex(
		@"(([\(\[\{]*)(\-|\+)*([a-zA-Z]*)([\d\.,]+)(%)*([a-zA-Z]*)([\)\]\}]*))",
		RegexOptions.Compiled);

	private const int TwipsPerPoint = 20;
	private const float TwipsPerInch = 1440;

	/// <summary>
	/// Default tab interval: half an inch, 720 twips, converted to layout units at this builder's
	/// resolution.
	/// </summary>
	private readonly float fTabStopsValue;
#pragma warning disable RS1035 // The symbol 'Environment.CurrentManagedThreadId' is banned
	/// <summary>
	/// One layout per thread, shared by every pooled builder on that thread; it is created with the
	/// resolution of the first builder that asks, which is why BuildTextLayout resets Resolution on
	/// each call.
	/// </summary>
	[ThreadStatic] private static TextLayout? _textLayoutsPool;
	/// <summary>
	/// Line-breaking rules the pooled layout had when created, kept so a non-legacy build can undo
	/// Legacy rules left by an earlier legacy build on the same thread.
	/// </summary>
	[ThreadStatic] private static LineBreakingRules _defaultLineBreakingRules;
#pragma warning restore RS1035 // The symbol 'Environment.CurrentManagedThreadId' is banned
	private readonly bool fUsePool;

	public TextLayoutBuilder(float resolution, IFontsFactory fontsFactory,
		LineBreakingAlgorithm lineBreaking, EmulateFontStyle fontStyleEmulation,
		bool usePool = true) {
		fResolution = resolution;
		fFontsFactory = fontsFactory;
		fLineBreaking = lineBreaking;
		fFontStyleEmulation = fontStyleEmulation;
		fTabStopsValue = Canvas.Converter.ToValue(TwipsPerInch * 0.5f, resolution);
		fUsePool = usePool;
	}

	/// <summary>
	/// Without pooling each call gets a fresh layout; with pooling the same per-thread instance is
	/// returned every time, so two layouts built on one thread without Release in between are the
	/// same object.
	/// </summary>
	private TextLayout CreateTextLayout() {
		if (!fUsePool) {
			return new TextLayout(fResolution);
		}
		if (_textLayoutsPool == null) {
			_textLayoutsPool = new TextLayout(fResolution);
			_defaultLineBreakingRules = _textLayoutsPool.LineBreakingRules;
		}
		return _textLayoutsPool;
	}

	/// <summary>
	/// Empties the layout; BuildTextLayout appends to whatever the layout already holds, so a
	/// pooled layout must be released before the next build on its thread.
	/// </summary>
	public void Release(TextLayout textLayout) {
		textLayout.Clear();
	}

	public TextLayout BuildTextLayout(FontInfo fontInfo, StringFormatEx format,
		string contentText, SizeF bounds) => BuildTextLayout(fontInfo, format, contentText, bounds, Color.Transparent);

	/// <summary>
	/// Sets the layout options on each call because a pooled layout keeps values from earlier
	/// builds; the bounds are converted to layout units and become the maximum width and height.
	/// </summary>
	public TextLayout BuildTextLayout(FontInfo fontInfo, StringFormatEx format,
		 string contentText, SizeF bounds, Color foreColor) {
		var tl = CreateTextLayout();
		if (fLineBreaking == LineBreakingAlgorithm.Legacy) {
			tl.LineBreakingRules = LineBreakingRules.Legacy;
		} else if (fUsePool) {
			tl.LineBreakingRules = _defaultLineBreakingRules;
		}
		tl.Resolution = fResolution;
		tl.DefaultTabStops = fTabStopsValue;
		tl.LastLineIsEndOfParagraph = true;
		// Vertical text never uses the RightToLeft flag; the right-to-left setting instead picks
		// the line flow, TopToBottom when set and BottomToTop otherwise.
		if (format.IsVertical) {
			tl.FlowDirection = format.IsRightToLeft
				? FlowDirection.TopToBottom
				: FlowDirection.BottomToTop;
			tl.RightToLeft = false;
		} else {
			tl.FlowDirection = FlowDirection.LeftToRight;
			tl.RightToLeft = format.IsRightToLeft;
		}
		tl.MaxLastLineOverflowFactor = 0f;
		tl.MaxWidth = Canvas.Converter.ToValue(bounds.Width, fResolution);
		tl.MaxHeight = Canvas.Converter.ToValue(bounds.Height, fResolution);
		tl.ParagraphAlignment = GetParagraphAlignment(format.LineAlignment);
		tl.WrapMode = GetWrapMode(format.WrapMode);
		tl.TrimmingGranularity = GetTrimmingGranularity(format.Trimming);
		// A null character code means no ellipsis; only the two ellipsis trimming modes get
		// U+2026.
		tl.EllipsisCharCode = GetNeedsEllipsis(format.Trimming) ? '\u2026' : '\0';
		// Auto stretches only spaces, Distribute only glyph spacing, and DistributeAllLines does
		// the same with Distributed alignment; each allows up to 100 times the font size. Any
		// other TextJustify value leaves alignment and extensions unchanged.
		if (format.Alignment == StringAlignmentEx.Justify) {
			switch (format.TextJustify) {
				case TextJustify.Auto:
					tl.TextAlignment = Alignment.Justified;
					tl.JustifiedTextExtension = 0f;
					tl.JustifiedSpaceExtension = 100 * fontInfo.Size;
					break;
				case TextJustify.Distribute:
					tl.TextAlignment = Alignment.Justified;
					tl.JustifiedTextExtension = 100 * fontInfo.Size;
					tl.JustifiedSpaceExtension = 0f;
					break;
				case TextJustify.DistributeAllLines:
					tl.TextAlignment = Alignment.Distributed;
					tl.JustifiedTextExtension = 100 * fontInfo.Size;
					tl.JustifiedSpaceExtension = 0f;
					break;
			}
		} else {
			tl.TextAlignment = GetTextAlignment(format.Alignment);
			tl.JustifiedTextExtension = 0.3f;
			tl.JustifiedSpaceExtension = 2.5f;
		}
		var fonts = fFontsFactory.GetFonts(fontInfo);
		// An empty collection is replaced by null, and CreateTextFormat then falls back to naming
		// the font family.
		tl.FontCollection = fonts.Count > 0
			? fonts
			: null;
		// Factories that do not implement IFontScope get collection-only fallback, and EUDC
		// fallback is enabled.
		var fontScope = fFontsFactory as IFontScope;
		tl.FontFallbackScope = fontScope?.FontFallbackScope ?? FontFallbackScope.FontCollection;
		var textFormat = CreateTextFormat(fontInfo, fonts, format, foreColor, fontScope?.WithEudc ?? true);

		if (fLineBreaking == LineBreakingAlgorithm.Legacy) {
			textFormat.TreatHyphenMinusAsHyphen = true;
		}

		// Without tab stops the layout's stop list is cleared, leaving only the DefaultTabStops
		// interval.
		if (format.TabStops == null || format.TabStops.Count <= 0) {
			if (format.IsVertical && format.UprightInVerticalText != UprightTextMode.None) {
				InsertTextWithUprights(contentText, tl, textFormat, format.UprightInVerticalText);
			} else {
				tl.Append(contentText, textFormat);
			}
			tl.TabStops = null;
		} else {
#pragma warning disable IL3051 // You are using the RequiresDynamicCodeAttribute
			// Each stop position is converted to layout units and clamped to MaxWidth, or left
			// unclamped when MaxWidth is null.
			tl.TabStops = format.TabStops
				.Select(t => new TabStop(
					Math.Min(Canvas.Converter.ToValue(t.Position, fResolution), tl.MaxWidth ?? float.MaxValue),
					TypeAlignement(t.Type)))
				.ToList();
#pragma warning restore IL3051 // You are using the RequiresDynamicCodeAttribute
			// With strike or underline the text is split at tabs and every tab is appended with an
			// undecorated copy of the format, so no lines are drawn across tab gaps;
			// StringSplitOptions.None keeps empty pieces, so "a\t\tb" gives "a", "", "b" and both
			// tabs are restored.
			if (textFormat.Strikethrough | textFormat.Underline | textFormat.DoubleUnderline) {
				var formatNoDecor = CreateTextFormat(fontInfo, fonts, format, foreColor, fontScope?.WithEudc ?? true);
				formatNoDecor.Strikethrough = false;
				formatNoDecor.Underline = false;
				formatNoDecor.DoubleUnderline = false;
				var isFirstTab = true;
				var split = contentText.Split(new[] { "\t" }, StringSplitOptions.None);
				foreach (var s in split) {
					if (!isFirstTab) {
						tl.Append("\t", formatNoDecor);
					}
					if (format.IsVertical && format.UprightInVerticalText != UprightTextMode.None) {
						InsertTextWithUprights(s, tl, textFormat, format.UprightInVerticalText);
					} else {
						tl.Append(s, textFormat);
					}

					isFirstTab = false;
				}
			} else if (format.IsVertical && format.UprightInVerticalText != UprightTextMode.None) {
				InsertTextWithUprights(contentText, tl, textFormat, format.UprightInVerticalText);
			} else {
				tl.Append(contentText, textFormat);
			}

			// The returned text is passed on so that leader insertion works on the same string
			// that is now in the layout.
			contentText = FixLastTabForCenterTabStop(contentText, tl, textFormat);

			if (format.TabStops.Any(t => !string.IsNullOrEmpty(t.LeadingChar))) {
				// Leader widths are measured by a separate metrics provider on the same font and
				// format, then converted to layout units.
				var tm = new TextMetricsProvider(fFontsFactory, fLineBreaking, fFontStyleEmulation, false);
				PerformLeadingCharTabAlign(contentText, tl, textFormat, format,
					s => Canvas.Converter.ToValue(tm.MeasureString(fontInfo, s, format, float.MaxValue, float.MaxValue).Width, fResolution), false);
			}
		}

		return tl;
	}

	/// <summary>
	/// Splits the string into runs: text outside matches uses the normal format, and each numeric
	/// match uses an upright format whose glyph widths shrink with the match length. Example in
	/// Digits mode: "page (12)" matches "(12)", four characters, so it is appended with quarter
	/// widths after "page ".
	/// </summary>
	private static void InsertTextWithUprights(string str, TextLayout tl, TextFormat format, UprightTextMode uprightTextMode) {
		var uprightFormat = new TextFormat(format) {
			UprightInVerticalText = true,
			GlyphWidths = GlyphWidths.Default,
			TextRunAsCluster = true
		};

		TextFormat? textFormatDigits = null;
		TextFormat? textFormatLetters = null;
		TextFormat? textFormatSymbols = null;

		IEnumerable<Match> matches;

		if (uprightTextMode == UprightTextMode.Digits) {
			matches = DigitsUprightRegex.Matches(str).Cast<Match>();
		} else {
			matches = DigitsAndLettersUprightRegex.Matches(str).Cast<Match>();
		}

		// Matches made only of dots or commas are dropped, since the number group also accepts
		// those without a digit.
		matches = matches.Where(m => DigitsRegex.IsMatch(m.Value)).OrderBy(m => m.Index).ToArray();

		if (matches.Any()) {
			var endOfPreviousMatch = 0;
			Match? previousMatch = null;
			foreach (Match match in matches) {
				if (previousMatch != null) {
					endOfPreviousMatch = previousMatch.Index + previousMatch.Length;
				}

				// The gap before the first match starts at 0; later gaps start where the previous
				// match ended.
				tl.Append(str.Substring(endOfPreviousMatch, match.Index - endOfPreviousMatch), format);
				tl.Append(match.Value, GetStyleByGroups(match.Length, uprightFormat, textFormatDigits, textFormatLetters, textFormatSymbols));

				previousMatch = match;
			}
			if (previousMatch != null) {
				endOfPreviousMatch = previousMatch.Index + previousMatch.Length;
			}
			
			// Appends the text after the last match.
			tl.Append(str.Substring(endOfPreviousMatch), format);
		} else {
			tl.Append(str, format);
		}
	}

	/// <summary>
	/// Length 1 gets the full-width upright prototype, 2 half widths, 3 third widths and 4 or more
	/// quarter widths; when the passed format is null, a new copy of the prototype is made.
	/// </summary>
	private static TextFormat GetStyleByGroups(int matchLength, TextFormat prototype, TextFormat? digits, TextFormat? letters, TextFormat? symbols) {
		switch (matchLength) {
			case 1 :
				return prototype;
			case 2 :
				return digits ?? (digits = new TextFormat(prototype) { GlyphWidths = GlyphWidths.HalfWidths });
			case 3 :
				return letters ?? (letters = new TextFormat(prototype) { GlyphWidths = GlyphWidths.ThirdWidths });
			default :
				return symbols ?? (symbols = new TextFormat(prototype) { GlyphWidths = GlyphWidths.QuarterWidths });
		}
	}

	/// <summary>
	/// Acts only when there is more than one stop, the last stop is trailing-aligned and no earlier
	/// stop is. It lays out the text and looks at the last line with glyph runs; if that line has
	/// some tab runs but fewer than there are stops, it counts the earlier stops whose offset
	/// exceeds the line's last tab and inserts that many tabs before the last tab in the text.
	/// Example: stops at 1, 2 and 4 inches and a last tab at 0.5 inch insert two tabs, then the
	/// layout is rebuilt.
	/// </summary>
	private static string FixLastTabForCenterTabStop(string contentText, TextLayout tl, TextFormat textFormat) {
		if (tl.TabStops.LastOrDefault() != null && tl.TabStops.Last().Alignment == TabStopAlignment.Trailing && tl.TabStops.Take(tl.TabStops.Count - 1).All(t => t.Alignment != TabStopAlignment.Trailing)) {
			if (tl.TabStops.Count > 1) {
				tl.PerformLayout(false);
				var lastLineWithTab = tl.Lines.LastOrDefault(l => l.GlyphRuns != null);
				if (lastLineWithTab != null) {
					var lastTabsInLine = lastLineWithTab.GlyphRuns.Where(g => g != null && g.IsTab).ToList();
					if (lastTabsInLine.Count > 0 && lastTabsInLine.Count < tl.TabStops.Count) {
						// proceed if the tabs are partially missing on the last line
						var lastTabInLine = lastTabsInLine[lastTabsInLine.Count - 1];
						var leftTabsCount = tl.TabStops.Take(tl.TabStops.Count - 1).Count(t => lastTabInLine.Offset < t.Offset);

						if (leftTabsCount > 0) {
							var pos = contentText.LastIndexOf('\t');
							contentText = contentText.Insert(pos, string.Join("", Enumerable.Repeat("\t", leftTabsCount)));
							tl.Clear();
							tl.Append(contentText, textFormat);
							tl.PerformLayout(true);
						}
					}
				}
			}
		}

		return contentText;
	}

	/// <summary>
	/// Builds the run format; the font size stays in points because FontSizeInGraphicUnits is
	/// false, while line spacing is converted to layout units.
	/// </summary>
	private TextFormat CreateTextFormat(FontInfo fontInfo, FontCollection fonts, StringFormatEx format, Color foreColor, bool allowFallbackToEudcFonts) {
		var textFormat = new TextFormat {
			FontSize = fontInfo.Size,
			FontSizeInGraphicUnits = false,
			ForeColor = foreColor,
			LineGap = Canvas.Converter.ToValue(format.LineSpacing, fResolution),
			TextDecorations = GetTextDecorations(fontInfo.Decoration),
			AllowFallbackToEudcFonts = allowFallbackToEudcFonts
		};

		if (fonts.Count > 0) {
			textFormat.Font = fonts.First();
		}
		else {
			textFormat.FontName = fontInfo.Family;
		}

		// Character spacing becomes a glyph advance factor: spacing divided by 20 times the font
		// size gives a fraction of the em, scaled to font units and divided by the average
		// character width. Example: spacing 40, size 10, 2048 units per em and average width 1000
		// give 409.6 units, then 0.4096, so the factor is 1.4096; results of 0.01 or less leave
		// spacing unchanged.
		if (format.CharacterSpacing > 0f && textFormat.Font is not null) {
			float f = format.CharacterSpacing * textFormat.Font.UnitsPerEm / (TwipsPerPoint * fontInfo.Size);
			if (textFormat.FontBold && !textFormat.Font.FontBold) {
				f = Math.Max(0, f - .017f * textFormat.Font.UnitsPerEm);
			}
			f /= textFormat.Font.AvgCharWidth;
			if (f > .01) {
				textFormat.GlyphAdvanceFactor = f + 1;
			}
		}

		textFormat.FontItalic = (fontInfo.Style == FontStyle.Italic);
		// Bold comes from a weight of 600 or more, and only when style emulation has its default
		// value.
		if (fFontStyleEmulation == default) {
			textFormat.FontBold = (short) fontInfo.Weight >= 600;
		}

		return textFormat;
	}

	/// <summary>
	/// Yields each ordinal match index lazily, restarting one past the previous match, so
	/// overlapping matches count: "aaa" searched for "aa" gives 0 and 1.
	/// </summary>
	private static IEnumerable<int> FindOccurrences(string str, string value) {
		var index = -1;
		for (; ; ) {
			index = str.IndexOf(value, index + 1, StringComparison.Ordinal);
			if (index < 0) {
				yield break;
			}

			yield return index;
		}
	}

	/// <summary>
	/// Replaces the first occurrence left after skipping fromIndex earlier ones: "a\tb\tc" with
	/// fromIndex 1 replaces the second tab. Returns the string unchanged when there are too few
	/// occurrences.
	/// </summary>
	internal static string ReplaceNthOccurrence(string str, string find, string replace, int fromIndex = 0) {
		var result = FindOccurrences(str, find).Skip(fromIndex).ToArray();
		if (!result.Any()) {
			return str;
		}
		var tab = result.First();
		return str.Remove(tab, find.Length).Insert(tab, replace);
	}

	/// <summary>
	/// Returns the string unchanged when find does not occur.
	/// </summary>
	internal static string ReplaceLastOccurrence(string str, string find, string replace) {
		var place = str.LastIndexOf(find, StringComparison.Ordinal);

		if (place == -1) {
			return str;
		}
		return str.Remove(place, find.Length).Insert(place, replace);
	}

#pragma warning disable IL3051 // You are using the RequiresDynamicCodeAttribute
	/// <summary>
	/// Inserts leader characters before tabs so they fill each tab gap. For each tab glyph run
	/// across all lines it picks the leader of the stop with the same index, or of the last stop
	/// when the index runs past the end. A blank leader reuses the last non-blank one from this
	/// pass, or the tab is skipped if there is none. The count is the run length divided by the
	/// width of one leader, measured from ten copies: length 50 and ten dots 25 wide give 20 dots.
	/// If the new text wraps to more lines, the original text is restored and the next pass cuts
	/// each count by one more.
	/// </summary>
	private static void PerformLeadingCharTabAlign(string str, TextLayout tl, TextFormat textFormat, StringFormatEx format, Func<string, float> getWidthFunc, bool fLastTime = false) {
		tl.PerformLayout(true);
		var isMatchFound = false;
		var countCorrections = 0;
		// Line count of the original layout; every attempt is checked against this limit.
		var tlCount = tl.Lines.Count;
		do {
			var tabIndex = -1;
			var drawTabChar = string.Empty;
			var oldStr = str;
			foreach (var tab in tl.Lines.Where(line => line.GlyphRuns != null).SelectMany(line => line.GlyphRuns).Where(g => g != null && g.IsTab)) {
				isMatchFound = true;
				tabIndex++;
				var tabGlyphCount = tab.Length;

				var tabChar = tabIndex < format.TabStops.Count ? format.TabStops[tabIndex].LeadingChar : format.TabStops.Last().LeadingChar;
				if (string.IsNullOrWhiteSpace(tabChar)) {
					if (string.IsNullOrWhiteSpace(drawTabChar)) {
						continue;
					}
					tabChar = drawTabChar;
				} else {
					drawTabChar = tabChar;
				}
				var tabSt = string.Join("", Enumerable.Repeat(tabChar, 10));
				var repeatCount = (int)Math.Floor(tabGlyphCount * 10 / getWidthFunc(tabSt)) - countCorrections;
				if (repeatCount > 0) {
					string tabString = string.Join("", Enumerable.Repeat(tabChar, repeatCount));
					// tabIndex counts tabs across all lines in text order, and the leaders go in
					// front of the tab, which stays in the string.
					oldStr = ReplaceNthOccurrence(oldStr, "\t", $"{tabString}\t", tabIndex);
				}
			}
			if (isMatchFound) {
				tl.Clear();
				tl.Append(oldStr, textFormat);
				tl.PerformLayout(true);
				if (tl.Lines.Count > tlCount) {
					tl.Clear();
					tl.Append(str, textFormat);
					tl.PerformLayout(true);
					countCorrections++;
				} else {
					countCorrections = 0;
					str = oldStr;
				}
			}
		} while (countCorrections != 0 && isMatchFound);

		// If no tab runs were laid out but the text has a tab and spans several lines, a line
		// break is inserted before the last tab and the whole process runs once more; fLastTime
		// stops any further retry.
		if (!fLastTime && !isMatchFound && str.Contains('\t') && tl.Lines.Count > 1) {
			str = ReplaceLastOccurrence(str, "\t", Environment.NewLine + "\t");
			tl.Clear();
			tl.Append(str, textFormat);
			PerformLeadingCharTabAlign(str, tl, textFormat, format, getWidthFunc, true);
		}
	}
#pragma warning restore IL3051 // You are using the RequiresDynamicCodeAttribute

	/// <summary>
	/// Maps each set decoration flag to its layout counterpart; the flags combine, so underline
	/// plus line-through gives both.
	/// </summary>
	private static TextDecorations GetTextDecorations(FontDecoration value) {
		var result = TextDecorations.None;
		if ((value & FontDecoration.Linethrough) != 0) {
			result |= TextDecorations.Strikethrough;
		}
		if ((value & FontDecoration.Underline) != 0) {
			result |= TextDecorations.Underline;
		}
		if ((value & FontDecoration.DoubleUnderline) != 0) {
			result |= TextDecorations.DoubleUnderline;
		}
		return result;
	}
	/// <summary>
	/// Any value other than Near or Center maps to Far.
	/// </summary>
	private static ParagraphAlignment GetParagraphAlignment(StringLineAlignmentEx value) => value switch {
		StringLineAlignmentEx.Near => ParagraphAlignment.Near,
		StringLineAlignmentEx.Center => ParagraphAlignment.Center,
		_ => ParagraphAlignment.Far
	};
	/// <summary>
	/// Left and Center map directly; every other tab type becomes trailing-aligned.
	/// </summary>
	private static TabStopAlignment TypeAlignement(TabType value) => value switch {
		TabType.Left => TabStopAlignment.Leading,
		TabType.Center => TabStopAlignment.Center,
		_ => TabStopAlignment.Trailing
	};
	/// <summary>
	/// Any value other than Near or Center maps to Trailing.
	/// </summary>
	private static Alignment GetTextAlignment(StringAlignmentEx value) => value switch {
		StringAlignmentEx.Near => Alignment.Leading,
		StringAlignmentEx.Center => Alignment.Center,
		_ => Alignment.Trailing
	};
	/// <summary>
	/// Any mode other than word or character wrapping disables wrapping.
	/// </summary>
	private static WrapMode GetWrapMode(GrapeCity.ActiveReports.Drawing.WrapMode value) => value switch {
		GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap => WrapMode.WordWrap,
		GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap => WrapMode.CharWrap,
		_ => WrapMode.NoWrap
	};

	/// <summary>
	/// Each ellipsis variant trims at the same granularity as its plain counterpart; any other
	/// value turns trimming off.
	/// </summary>
	private static TrimmingGranularity GetTrimmingGranularity(StringTrimmingEx value) => value switch {
			StringTrimmingEx.Character or StringTrimmingEx.EllipsisCharacter => TrimmingGranularity.Character,
			StringTrimmingEx.Word or StringTrimmingEx.EllipsisWord => TrimmingGranularity.Word,
			_ => TrimmingGranularity.None
		};

	private static bool GetNeedsEllipsis(StringTrimmingEx value) => value is StringTrimmingEx.EllipsisCharacter or StringTrimmingEx.EllipsisWord;
}
