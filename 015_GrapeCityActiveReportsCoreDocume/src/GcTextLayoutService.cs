/*
 * Lays out report text with the GC.TextLayout engine and turns the result back into plain string
 * lines and a size in inches. CreateTextFormat maps a report font and TextLayoutParams to a
 * GC.TextFormat, and BuildTextLayout sets up a layout for direction, alignment, justification,
 * fonts and tab stops before appending the text. Tab stops with leaders go through AppendTabs,
 * AlignLastTabToTheRight and FillTabsWithFillCharacters, which rewrite the text and lay it out
 * again. After PerformLayout, ToTextLayoutResult extracts lines and GetFittedChars counts the
 * characters that fit. Pooled builds share one thread-static TextLayout, so a caller must finish
 * with one pooled layout before building the next on the same thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc.I;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.TabStopsItem;
using GC = GrapeCity.Documents.Text;
using FontCache = GrapeCity.ActiveReports.Core.Document.Drawing.Gc.IDocumentFontsFactory;
using NonHDC = System.Func<string, float>;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
	public sealed partial class GcTextLayoutService : ITextLayoutService, ITextLineHeightService
	{
		/// <summary>
		/// One layout per thread: every pooled BuildTextLayout call on a thread returns this same
		/// instance, reset and refilled, so its earlier content is lost.
		/// </summary>
		[ThreadStatic]
		private static GC.TextLayout _textLayoutsPool;
		private readonly DeviceInfo _deviceInfo;
		private readonly FontCache _fontCache;
		private readonly LineBreakingAlgorithm _lineBreaking;
		/// <summary>
		/// These three flags default to true; the public constructor keeps them, and only the
		/// internal constructor can set them.
		/// </summary>
		private readonly bool _fontStyleEmulation = true;
		private readonly bool _withEudc = true;
		private readonly bool _usePool = true;
		/// <summary>
		/// Font metrics are divided by this to turn point-based sizes into inches.
		/// </summary>
		private const float PointsPerInch = 72;
		private const int TwipsPerPoint = 20;
		/// <summary>
		/// Equals TwipsPerPoint times PointsPerInch, 20 * 72.
		/// </summary>
		private const float FTwipsPerInch = 1440f;

		public struct TextSettings
		{
			public LineBreakingAlgorithm LineBreaking;
		}

		/// <summary>
		/// Uses DeviceInfo.Default for resolution; lines are broken with the algorithm from
		/// settings.
		/// </summary>
		public GcTextLayoutService(FontCache fontCache, TextSettings settings)
		{
			_deviceInfo = DeviceInfo.Default;
			_fontCache = fontCache;
			_lineBreaking = settings.LineBreaking;
		}

		/// <summary>
		/// AppendTabs creates one of these with usePool false to measure leader strings while the
		/// layout it is filling is still in use.
		/// </summary>
		internal GcTextLayoutService(DeviceInfo deviceInfo, FontCache fontCache, LineBreakingAlgorithm lineBreaking,
			bool fontStyleEmulation, bool withEudc, bool usePool)
		{
			_deviceInfo = deviceInfo;
			_fontCache = fontCache;
			_lineBreaking = lineBreaking;
			_fontStyleEmulation = fontStyleEmulation;
			_withEudc = withEudc;
			_usePool = usePool;
		}

		/// <summary>
		/// Returns how many UTF-16 chars of the source fit in the first fittedLinesCount lines;
		/// this needs a layout on which PerformLayout has already run.
		/// </summary>
		internal static int GetFittedChars(GC.TextLayout tl, int fittedLinesCount)
		{
			if (tl.Lines.Count < 0) return 0;

			int result;
			// More lines than fit: the first code point of the first line that does not fit marks
			// the end. With 5 lines and 3 fitting, that is the first glyph of Lines[3].
			if (tl.Lines.Count > fittedLinesCount)
				result = tl.Lines[fittedLinesCount].FirstGlyph.CodePointIndex;
			else
			{
				result = 0;
				// Otherwise all lines fit, so the end is found on the last line that has glyph
				// runs; lines with no runs are skipped.
				for (var i = tl.Lines.Count - 1; i >= 0; i--)
				{
					var runs = tl.Lines[i].GlyphRuns;
					if (runs != null && runs.Length > 0)
					{
						// With one run, or with left-to-right text, the last run holds the last
						// code point. In a right-to-left line the runs need not end in logical
						// order, so the largest end index of all runs is taken.
						if (runs.Length == 1 || !tl.RightToLeft)
						{
							result = runs[runs.Length - 1]?.LastGlyph?.LastCodePointIndex + 1 ?? 0;
						}
						else
						{
							foreach (var run in runs)
							{
								int idx = run?.LastGlyph?.LastCodePointIndex + 1 ?? 0;
								if (idx > result)
									result = idx;
							}
						}
						break;
					}
				}
			}

			// Turns the code point count into a char index in the source string; a character
			// outside the BMP takes two chars.
			var start = 0;
			tl.MapCodePointsToCharRange(ref start, ref result);

			return result;
		}

		/// <summary>
		/// Builds the line strings and the size in inches. When trimHeight is given for
		/// top-to-bottom flow, only lines inside the window from trimStart to trimStart +
		/// trimHeight (inches, scaled by DpiY) are kept.
		/// </summary>
		private static TextLayoutResult ToTextLayoutResult(GC.TextLayout tl, string text, DeviceInfo deviceInfo,
			bool multiLine, bool justified, float trimStart = 0, float? trimHeight = null)
		{
			List<string> lines = new List<string>(tl.Lines.Count);
			StringBuilder sb = new StringBuilder();
			foreach (var l in tl.Lines)
			{
				if (trimHeight != null && tl.FlowDirection == GC.FlowDirection.TopToBottom)
				{
					float trimHeightPixels = trimHeight.Value * deviceInfo.DpiY;
					float trimStartPixels = trimStart * deviceInfo.DpiY;

					// With no height limit on multi-line text, the window follows the paragraph
					// alignment. For Far it is moved to the bottom of the content; for Center it
					// is moved to the middle.
					if (!tl.MaxHeight.HasValue && multiLine)
					{
						if (tl.ParagraphAlignment == GC.ParagraphAlignment.Far)
							trimStartPixels = tl.ContentHeight - trimHeightPixels;
						if (tl.ParagraphAlignment == GC.ParagraphAlignment.Center)
							trimStartPixels = (tl.ContentHeight - trimHeightPixels) / 2f;
					}


					// A line is kept when the window starts before a quarter of its height and
					// reaches at least half of it. For Position 100 and Height 20, the window must
					// start below 105 and end at or after 110.
					float lineHeight = l.Height, lineHalfway = lineHeight * 0.25f,
						lineThreeQuartersWay = lineHeight * 0.5f;
					if (trimStartPixels >= l.Position + lineHalfway ||
					    trimStartPixels + trimHeightPixels < l.Position + lineThreeQuartersWay)
						continue;
				}

				// A line without glyph runs is read glyph by glyph. In single-line mode the first
				// such line ends the result.
				if (l.GlyphRuns == null)
				{
					sb.Clear();
					sb = GetStringLine(sb, tl, l.FirstGlyph);
					lines.Add(sb.ToString());
					if (multiLine)
						continue;
					break;
				}

				sb.Clear();

				// Holds the code point just past the last run with a valid index. Spaces and tabs
				// that follow it in the code point array are appended until the first other code
				// point.
				int TrailingWhitespaces = -1;
				foreach (var run in l.GlyphRuns)
				{
					if (run.CodePointIndex >= 0)
					{
						TrailingWhitespaces = run.CodePointIndex + run.CodePointCount;
						if (run.CodePointCount != 0)
							GetString(sb, run);
					}
				}

				// append trailing white spaces
				if (TrailingWhitespaces > 0)
				{
					int[] cp = tl.CodePoints;
					int cpCount = tl.CodePointCount;
					while (TrailingWhitespaces < cpCount)
					{
						int c = cp[TrailingWhitespaces++];
						if (c != (int) ' ' && c != (int) '\t') break;
						sb.Append((char) c);
					}
				}

				// In single-line mode only the first line is used, and an empty one gives no lines
				// at all.
				if (!multiLine)
				{
					if (sb.Length == 0)
						break;
				}

				lines.Add(sb.ToString());
				if (!multiLine)
					break;
			}

			// Auto-height multi-line text passes its source paragraphs, split at '\n' with '\r'
			// removed. Single-line text passes its result lines, and multi-line text with a fixed
			// height passes null.
			string[] justifiedLines = null;
			if (justified)
			{
				if (!tl.MaxHeight.HasValue && multiLine)
				{
					justifiedLines = (text.Split('\n')).Select(s => s.Trim('\r')).ToArray();
				}
				else if (!multiLine)
				{
					justifiedLines = (lines.ToArray());
				}
			}

			// Height is trimHeight if that is smaller than the content height. For DpiY 96 and
			// ContentHeight 192 the height is 2 inches, and a trimHeight of 1.5 gives 1.5.
			return new TextLayoutResult(lines.ToArray(),
				new SizeF(tl.ContentWidth / deviceInfo.DpiX,
					trimHeight != null && trimHeight.Value < tl.ContentHeight / deviceInfo.DpiY
						? trimHeight.Value
						: tl.ContentHeight / deviceInfo.DpiY), justifiedLines);
		}

		/// <summary>
		/// Appends the run's code points in order. Values above 65535 become a surrogate pair
		/// through ConvertFromUtf32.
		/// </summary>
		private static void GetString(StringBuilder builder, GC.GlyphRun run)
		{
			int[] codePoints = run.CodePoints;
			var start = run.CodePointIndex;
			while (start < run.CodePointIndex + run.CodePointCount)
			{
				int cp = codePoints[start];
				if (cp <= 65535)
					builder.Append((char) cp);
				else
					builder.Append(char.ConvertFromUtf32(cp));
				start++;
			}
		}

		/// <summary>
		/// Appends glyphs recursively, one level per glyph. It stops before a '\n' or '\r', at the
		/// last glyph, or at a glyph that starts a new run.
		/// </summary>
		private static StringBuilder GetStringLine(StringBuilder builder, GC.TextLayout tl, GC.GlyphInfo glyphInfo)
		{
			int code = tl.CodePoints[glyphInfo.CodePointIndex];
			if (code == (int) '\n' || code == (int) '\r')
				return builder;

			if (code <= 65535)
				builder.Append((char) code);
			else
				builder.Append(char.ConvertFromUtf32(code));

			var next = glyphInfo.NextGlyph;
			if (next == null || next.RunStart)
				return builder;
			return GetStringLine(builder, tl, next);
		}

		internal static GC.TextFormat CreateTextFormat(
			GrapeCity.ActiveReports.Document.Drawing.Font font, Color color, float dpiX,
			IDocumentFontsFactory fontCache,
			LineBreakingAlgorithm lineBreaking, TextLayoutParams param, bool fontStyleEmulation, bool withEudc)
		{
			// LineGap is param.LineSpacing scaled by dpiX. Underline and strikeout are combined
			// into the decoration flags.
			var result = new GC.TextFormat
			{
				FontSize = font.SizeInPoints,
				FontSizeInGraphicUnits = false,
				ForeColor = color,
				LineGap = param.LineSpacing * dpiX,
				TextDecorations = (font.Underline ? GC.TextDecorations.Underline : GC.TextDecorations.None) |
				                  (font.Strikeout ? GC.TextDecorations.Strikethrough : GC.TextDecorations.None),
				AllowFallbackToEudcFonts = withEudc,
				TreatHyphenMinusAsHyphen = lineBreaking == LineBreakingAlgorithm.Legacy
			};
			// Uses the first font from the cache if there is one. Otherwise it uses the font by
			// name, preferring OriginalFontName.
			var fonts = fontCache?.GetFonts(font);
			if (fonts != null && fonts.Count > 0)
				result.Font = fonts[0];
			else
				result.FontName = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;

			// Turns character spacing into a glyph advance factor. For CharacterSpacing 0.01,
			// UnitsPerEm 2048 and font.Size 10, spacing is 147.456 font units. With AvgCharWidth
			// 1000 that gives 0.147, so the factor is 1.147; 0.01 or less leaves the advance
			// unchanged.
			if (param.CharacterSpacing > 0 && result.Font != null)
			{
				float spacing = param.CharacterSpacing * result.Font.UnitsPerEm * PointsPerInch / font.Size;
				if (result.FontBold && !result.Font.FontBold)
				{
					spacing = Math.Max(0,
						(spacing - 0.017f * result.Font.UnitsPerEm)); // ensure that we don't have negative spacing
				}

				spacing /= result.Font.AvgCharWidth;
				if (spacing > 0.01)
					result.GlyphAdvanceFactor = spacing + 1;
			}

			// Italic is always copied, but bold is set only when style emulation is on.
			result.FontItalic = font.Style.HasFlag(GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic);
			if (fontStyleEmulation)
			result.FontBold = font.Style.HasFlag(GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold);
			return result;
		}

		/// <summary>
		/// If the text does not fit in a top-to-bottom layout that is not top-aligned, it is laid
		/// out again top-aligned with no height limit. The layout is changed in place.
		/// </summary>
		internal static void PerformLayout(GC.TextLayout tl, bool recalculate = false)
		{
			tl.PerformLayout(recalculate);
			if (tl.ParagraphAlignment != GC.ParagraphAlignment.Near && tl.FlowDirection == GC.FlowDirection.TopToBottom
			                                                            && !tl.ContentHeightFitsInBounds)
			{
				tl.ParagraphAlignment = GC.ParagraphAlignment.Near;
				tl.MaxHeight = null;

				tl.PerformLayout();
			}
		}

		internal static GC.TextLayout BuildTextLayoutShrinkToFit(string text,
			GrapeCity.ActiveReports.Document.Drawing.Font font, GC.TextFormat tf, float width, float height,
			float dpiX, IDocumentFontsFactory fontCache,
			LineBreakingAlgorithm lineBreaking, TextLayoutParams param, bool usePool = true)
		{
			// MaxHeight is set after building, because BuildTextLayout always clears it to null.
			var tl = BuildTextLayout(text, font, tf, width, dpiX, fontCache, lineBreaking, param, usePool: usePool);
			tl.MaxHeight = height;
			if (param.WrapMode == WrapMode.NoWrap)
			{
				// text needs to be trimmed in this case, if alignment is top-bottom (CJK) and trimming mode is None, text will overflow to the sides
				tl.TrimmingGranularity = GC.TrimmingGranularity.Character;
				// Zero turns the ellipsis off, so NoWrap text is cut at a character with no mark.
				tl.EllipsisCharCode = 0;
			}

			return tl;
		}

		internal static GC.TextLayout BuildTextLayout(string text,
			GrapeCity.ActiveReports.Document.Drawing.Font font, GC.TextFormat tf, float width, float dpiX,
			IDocumentFontsFactory fontCache,
			LineBreakingAlgorithm lineBreaking, TextLayoutParams param, bool usePool = true)
		{
			GC.TextLayout tl;
			// Without the pool, a new layout keeps the engine's defaults. A pooled layout keeps
			// the settings of its last use, so the block below resets them.
			if (!usePool)
				tl = new GC.TextLayout(dpiX);
			else if (_textLayoutsPool != null)
				tl = _textLayoutsPool;
			else
			{
				tl = _textLayoutsPool = new GC.TextLayout(dpiX);
			}

			if (usePool)
			{
				tl.Clear();
				tl.TrimmingGranularity = GC.TrimmingGranularity.None;
				tl.EllipsisCharCode = 0x2026;
				tl.MaxLastLineOverflowFactor = 0;
				tl.JustifiedTextExtension = 0.3f;
				tl.JustifiedSpaceExtension = 2.5f;
				// The pooled instance was created at some earlier dpiX, so its resolution must be
				// set again.
				tl.Resolution = dpiX;
			}

			// Any value not mapped here throws ArgumentOutOfRangeException.
			tl.LineBreakingRules = lineBreaking switch {
				LineBreakingAlgorithm.Unicode => GC.LineBreakingRules.Unicode,
				LineBreakingAlgorithm.Legacy => GC.LineBreakingRules.Legacy,
				LineBreakingAlgorithm.Simplified => GC.LineBreakingRules.Simplified,
				_ => throw new ArgumentOutOfRangeException("lineBreaking", lineBreaking, null)};
			// last line can have a trailing line break, so that line is not really blank

			// needed to display the caret position at the end of a blank last line
			tl.LastLineIsEndOfParagraph = true;

			// same as Windows
			tl.DefaultTabStops = 0.5f * dpiX;

			// Vertical text flows sideways, and param.IsRtl picks the column direction instead of
			// the reading order.
			if (param.IsVertical)
			{
				tl.FlowDirection = param.IsRtl ? GC.FlowDirection.RightToLeft : GC.FlowDirection.LeftToRight;
				tl.RightToLeft = false;
			}
			else
			{
				tl.FlowDirection = GC.FlowDirection.TopToBottom;
				tl.RightToLeft = param.IsRtl;
			}

			tl.MaxWidth = width;
			tl.MaxHeight = null;

			tl.ParagraphAlignment = param.VerticalAlignment.ToGcDoc();
			tl.WrapMode = param.WrapMode.ToGcDoc();

			// Each TextJustify mode makes one extension very large (100 * font.Size) and sets the
			// other to 0, so the space is taken from spaces only or from characters only. Any
			// other TextJustify value leaves TextAlignment unset here.
			if (param.HorizontalAlignment == TextAlignment.Justify)
			{
				switch (param.TextJustify)
				{
					case TextJustify.Distribute:
						tl.TextAlignment = GC.TextAlignment.Justified;
						tl.JustifiedTextExtension = 0;
						tl.JustifiedSpaceExtension = 100 * font.Size;
						break;
					case TextJustify.Justify:
						tl.TextAlignment = GC.TextAlignment.Justified;
						tl.JustifiedTextExtension = 100 * font.Size;
						tl.JustifiedSpaceExtension = 0;
						break;
					case TextJustify.InterCharacter:
						tl.TextAlignment = GC.TextAlignment.Distributed;
						tl.JustifiedTextExtension = 100 * font.Size;
						tl.JustifiedSpaceExtension = 0;
						break;
				}
			}
			else
				tl.TextAlignment = param.HorizontalAlignment.ToGcDoc();

			if (fontCache != null)
			{
				tl.FontCollection = fontCache.GetFonts(font);
				tl.FontFallbackScope = fontCache.Scope;
			}
			else
			{
				tl.FontCollection = null;
				tl.FontFallbackScope = GC.FontFallbackScope.None;
			}

			// Cleared so that tab stops from the pooled layout's last use do not carry over.
			tl.TabStops = null;

			if (param.TabStops != null && param.TabStops.Length > 0)
			{
				AppendTabs(text, font, tl, tf, fontCache, lineBreaking, param);
			}
			else
			{
				tl.Append(text, tf);
			}

			return tl;
		}

		public float GetLineHeight(GrapeCity.ActiveReports.Document.Drawing.Font font)
		{
			if (_fontCache?.GetFonts(font) is {} fc && fc.Count > 0)
			{
				var f = fc[0];
				return f.HorizontalHeight * font.Size / (f.UnitsPerEm * PointsPerInch);
			}

			return font.Size / PointsPerInch;
		}

		/// <summary>
		/// Appends the standard tab characters and configures tab stops.
		/// </summary>
		/// <param name="text">the text to process</param>
		/// <param name="font">Used Font</param>
		/// <param name="tl">The text layout</param>
		/// <param name="tf">The text format</param>
		/// <param name="fontCache">The font cache</param>
		/// <param name="lineBreaking">The line breaking algorithm</param>
		/// <param name="param">the additional text layout parameters</param>
		private static void AppendTabs(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, GC.TextLayout tl,
			GC.TextFormat tf, IDocumentFontsFactory fontCache,
			LineBreakingAlgorithm lineBreaking, TextLayoutParams param)
		{
			// if either strikethrough or underline properties are true, we have to define which parts are strikethrough or underlined
			if (tf.Strikethrough || tf.Underline)
			{
				// we need a new instance of GC.TextFormat. We don't want strikethrough or underline in the GC.TextLayout
				var ttf = CreateTextFormat(font, tf.ForeColor, tl.Resolution, fontCache, lineBreaking, param, true,
					tf.AllowFallbackToEudcFonts);
				// Only the tab characters use this copy without decorations, so the tab gaps are
				// not underlined or struck through.
				ttf.Strikethrough = false;
				ttf.Underline = false;

				// Split keeps empty segments, so a tab is appended between every pair of segments
				// and the number of tabs is unchanged.
				bool first = true;
				foreach (var s in text.Split(new[] { '\t' }, StringSplitOptions.None))
				{
					if (!first)
					{
						// no formatting for the tab character because the tab characters are standard characters
						tl.Append("\t", ttf);
					}

					tl.Append(s, tf);
					first = false;
				}
			}
			else
			{
				tl.Append(text, tf);
			}

			// Stop positions are scaled by the resolution into pixels and limited to MaxWidth.
			tl.TabStops = new List<GC.TabStop>(param.TabStops.Select(ts =>
				new GC.TabStop(Math.Min(ts.Position * tl.Resolution, tl.MaxWidth ?? float.MaxValue),
					GetTabStopAlignment(ts.Type))));
			// May insert extra tabs. The returned text is the one that leader filling works on.
			text = AlignLastTabToTheRight(text, tl, tf);
			if (param.TabStops.Any(x => !string.IsNullOrEmpty(x.Leading)))
			{
				var textLayout = new GcTextLayoutService(new DeviceInfo(tl.Resolution, tl.Resolution, 1f), fontCache,
					lineBreaking, true, true, false);

				// The measurer gives width in pixels: the layout width in inches times the
				// resolution.
				FillTabsWithFillCharacters(
					text, tl, tf, param,
					t => textLayout.Layout(t, font, float.MaxValue, param).Size.Width * tl.Resolution
				);
			}
		}

		/// <summary>
		/// Puts leader strings before each tab so they fill its gap. The count is lowered while the
		/// longer text wraps onto more lines.
		/// </summary>
		private static void FillTabsWithFillCharacters(string text, GC.TextLayout textLayout, GC.TextFormat textFormat,
			TextLayoutParams param, NonHDC measureString, bool isRecursiveCall = false)
		{
			// Replace the last occurrence of a string
			string ReplaceLast(string source, string replaceIt, string replaceWith)
			{
				int index = source.LastIndexOf(replaceIt, StringComparison.Ordinal);
				if (index > -1)
					return source.Remove(index, replaceIt.Length).Insert(index, replaceWith);
				return source;
			}
			
			textLayout.PerformLayout(true); // perform layout to get position of tabs
			bool appendFillSymbols = false;
			int shiftStart = 0;
			// Line count of the unfilled text; filling must not go beyond it.
			int prevLines = textLayout.Lines.Count;
			do
			{
				int tabIndex = -1;
				var prevToken = String.Empty;
				var orgText = text;
				// find all tabs
				foreach (var gr in textLayout.Lines.Where(x => x.GlyphRuns != null)
					.SelectMany(x => x.GlyphRuns)
					.Where(g => g != null && g.IsTab))
				{
					appendFillSymbols = true;
					tabIndex++;
					float len = gr.Length;
					// Tabs past the last stop use the last stop's leader. A blank leader reuses
					// the previous non-blank one, and the tab is skipped if there is none.
					string tabSym =
						tabIndex < param.TabStops.Length ? param.TabStops[tabIndex].Leading : param.TabStops.Last().Leading;
					if (string.IsNullOrWhiteSpace(tabSym))
					{
						if (string.IsNullOrWhiteSpace(prevToken))
							continue;
						tabSym = prevToken;
					}
					else
					{
						prevToken = tabSym;
					}
					string tenSym = string.Join("", Enumerable.Repeat(tabSym, 10));

					// calculate the number of symbols
					int count = (int) Math.Floor(len * 10 / measureString(tenSym)) - shiftStart;
					if (count > 0)
					{
						string appendStr = string.Join("", Enumerable.Repeat(tabSym, count));
						// The leaders go before the tabIndex-th tab, counted from zero.
						orgText = ReplaceAt(orgText, "\t", appendStr + "\t", tabIndex);
					}
				}

				if (appendFillSymbols)
				{
					textLayout.Clear();
					textLayout.Append(orgText, textFormat);
					textLayout.PerformLayout(true); // perform layout to get position of tabs

					// If the fill caused extra wrapping, the unfilled text is restored and every
					// tab gets one leader fewer in the next pass.
					if (textLayout.Lines.Count > prevLines)
					{
						textLayout.Clear();
						textLayout.Append(text, textFormat);
						textLayout.PerformLayout(true);
						shiftStart++;
					}
					else
					{
						shiftStart = 0;
						text = orgText;
					}
				}
			} while (shiftStart != 0 && appendFillSymbols);

			// If no tab runs were found and the text wraps, a line break goes before the last tab,
			// and the fill runs once more.
			if (!isRecursiveCall && !appendFillSymbols && text.Contains('\t') && textLayout.Lines.Count > 1)
			{
				text = ReplaceLast(text, "\t", Environment.NewLine + "\t");
				textLayout.Clear();
				textLayout.Append(text, textFormat);
				FillTabsWithFillCharacters(text, textLayout, textFormat, param, measureString, true);
			}
		}

		//as the text can be justified the last tab will not be at the right sidev
		private static string AlignLastTabToTheRight(string contentText, GC.TextLayout tl, GC.TextFormat textFormat)
		{
			//Last tab must be right aligned.
			if (tl.TabStops.LastOrDefault() != null && tl.TabStops.Last().Alignment == GC.TabStopAlignment.Center &&
			    tl.TabStops.Take(tl.TabStops.Count - 1).All(x => x.Alignment != GC.TabStopAlignment.Center))
			{
				if (tl.TabStops.Count > 1)
				{
					tl.PerformLayout(false);
					var lastLine =
						tl.Lines.LastOrDefault(
							x => x.GlyphRuns != null); //last line may be empty like in case \t\r\n\t (java delimiter)
					if (lastLine != null)
					{
						List<GrapeCity.Documents.Text.GlyphRun> tabs =
							lastLine.GlyphRuns.Where(g => g != null && g.IsTab).ToList();
						// This only acts when the last line has fewer tabs than there are stops.
						if (tabs.Count > 0 && tabs.Count < tl.TabStops.Count)
						{
							GC.GlyphRun lastTabInLine = tabs[tabs.Count - 1];
							//need to find corresponding tab stop offset can be more tabs in lines than tabstops.
							var tabIndex = tl.TabStops.Take(tl.TabStops.Count - 1)
								.Count(x => lastTabInLine.Offset < x.Offset);
							if (tabIndex > 0)
							{
								int lastTabIndex = contentText.LastIndexOf('\t');
								// That many tabs are added before the last tab, so it moves past
								// the skipped stops to the centered last stop, and the layout runs
								// again.
								contentText = contentText.Insert(lastTabIndex, string.Join("", Enumerable.Repeat("\t", tabIndex)));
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

		private static GC.TabStopAlignment GetTabStopAlignment(TabStopTypes tabType)
		{
			// Left maps to Leading and Right to Trailing; every other type is centered.
			switch (tabType)
			{
				case TabStopTypes.Left:
					return GC.TabStopAlignment.Leading;
				case TabStopTypes.Right:
					return GC.TabStopAlignment.Trailing;
				default:
					return GC.TabStopAlignment.Center;
			}
		}
		private static readonly string[] EmptyLines = new string[0];

		// Returns the positions of all occurrences of a substring
		internal static IEnumerable<int> IndicesOf(string source, string subString)
		{
			int index = -1;
			while ((index = source.IndexOf(subString, index + 1, StringComparison.Ordinal)) >= 0)
				yield return index;
		}

		// Replaces the occurrence of a string that follows the first skipCount occurrences
		internal static string ReplaceAt(string source, string replaceIt, string replaceWith, int skipCount = 0)
		{
			int[] indices = IndicesOf(source, replaceIt).Skip(skipCount).ToArray();
			if (!indices.Any())
				return source;
			int index = indices.First();
			return source.Remove(index, replaceIt.Length).Insert(index, replaceWith);
		}
	}
}
