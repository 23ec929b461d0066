/*
 * Lays out report text with the GrapeCity Documents TextLayout engine and turns the result into
 * plain line strings plus a size in inches. Inch values from callers become device pixels through
 * the DPI, and point padding is removed first through PointsPerInch. Each entry point follows the
 * same order: CreateTextFormat builds the character format, BuildTextLayout configures a
 * TextLayout and appends the text (AppendTabs handles tab stops and leaders), PerformLayout runs
 * the engine, and ToTextLayoutResult reads lines back out. Unless pooling is turned off, each
 * thread reuses one TextLayout, so a layout must be read before the next build on that thread
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Document.Section;
using static GrapeCity.ActiveReports.Document.Section.TabStopsItem;
using GrapeCity.Documents.Text;
using TextFormat = GrapeCity.Documents.Text.TextFormat;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
using GcDocConversions = GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records.GcDocConversions;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
	/// <summary>
	/// Provides layout for styled text using G1 Text Layout engine.
	/// </summary>
	public sealed class GcTextLayoutService : ITextLayoutService, ITextLineHeightService
	{
		/// <summary>
		/// Padding is divided by this, so padding values are in points; for example, 18 pt of
		/// horizontal padding removes 0.25 in of width.
		/// </summary>
		private const float PointsPerInch = 72;
		private const int TwipsPerPoint = 20; // one twip is 1/20th of a point
		private const float FTwipsPerInch = 1440;   // 1440 twips in an inch
		/// <summary>
		/// Fraction of the em size subtracted from character spacing when the format asks for bold
		/// that the font face does not have.
		/// </summary>
		private const float DefaultBoldOffsetFactor = 0.017f;
		/// <summary>
		/// Multiplied by font.Size to give the justification extensions; for a 10 pt font that
		/// gives 1000.
		/// </summary>
		private const float DefaultJustifiedTextExtension = 100f;
		private const float DefaultJustifiedSpaceExtension = 100f;

		/// <summary>
		/// Shared zero-length line array returned for null or empty text, so those calls allocate
		/// no lines.
		/// </summary>
		private static readonly string[] EmptyLines = new string[0];

		private readonly DeviceInfo _deviceInfo; 
		private readonly IDocumentFontsFactory _fontCache;
		private readonly LineBreakingAlgorithm _lineBreaking;
		/// <summary>
		/// These three flags are true for both public constructors; only the internal constructor
		/// can clear them.
		/// </summary>
		private readonly bool _fontStyleEmulation = true;
		private readonly bool _withEudc = true;
		private readonly bool _usePool = true;

		/// <summary>
		/// One TextLayout per thread, created lazily on the first pooled build; ThreadStatic keeps
		/// threads from sharing it.
		/// </summary>
		[ThreadStatic]
		private static TextLayout _textLayoutsPool;
		/// <summary>
		/// Line-breaking rules of a fresh pooled layout, restored on every reuse because the Legacy
		/// branch overwrites the pooled instance's rules.
		/// </summary>
		[ThreadStatic]
		private static LineBreakingRules _defaultLineBreakingRules;



		/// <summary>
		/// Constructs an instance.
		/// </summary>
		/// <param name="deviceInfo"></param>
		/// <param name="fonts"></param>
		[Obsolete("Please don't forget to specify word breaking")]
		public GcTextLayoutService(DeviceInfo deviceInfo, IDocumentFontsFactory fonts)
		{
			// _lineBreaking keeps the enum's default value here.
			_deviceInfo = deviceInfo;
			_fontCache = fonts;
		}

		
		/// <summary>
		/// Constructs an instance.
		/// </summary>
		/// <param name="fontCache"></param>
		/// <param name="settings"></param>
		public GcTextLayoutService(IDocumentFontsFactory fontCache, TextSettings settings)
		{
			_deviceInfo = DeviceInfo.Default;
			_fontCache = fontCache;
			_lineBreaking = settings.LineBreaking;
		}

		/// <summary>
		/// AppendTabs uses this constructor with pooling off, so its measuring layouts never clear
		/// the pooled layout that is still being filled.
		/// </summary>
		internal GcTextLayoutService(DeviceInfo deviceInfo, IDocumentFontsFactory fontCache, LineBreakingAlgorithm lineBreaking, bool fontStyleEmulation, bool withEudc, bool usePool)
		{
			_deviceInfo = deviceInfo;
			_fontCache = fontCache;
			_lineBreaking = lineBreaking;
			_fontStyleEmulation = fontStyleEmulation;
			_withEudc = withEudc; 
			_usePool = usePool;
		}

		/// <summary>
		/// Width is in inches; the returned lines have no height trimming, and the size is the full
		/// content size in inches.
		/// </summary>
		public TextLayoutResult Layout(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, TextLayoutParams param)
		{
			if (string.IsNullOrEmpty(text))
				return new TextLayoutResult(EmptyLines, SizeF.Empty, null);

			var pad = param.Padding;
			// The padding is removed before the width is converted to pixels with DpiX.
			width -= pad.Horizontal / PointsPerInch;

			// The colour does not reach the returned result, which holds only strings and sizes.
			var tf = CreateTextFormat(font, Color.Black, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _fontStyleEmulation, _withEudc);

			var tl = BuildTextLayout(text, font, tf, width * _deviceInfo.DpiX, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _usePool);

			PerformLayout(tl);

			return ToTextLayoutResult(tl, text, _deviceInfo, param.MultiLine, param.HorizontalAlignment == TextAlignment.Justify);
		}

		public TextLayoutResult LayoutShrinkToFit(string text,
			GrapeCity.ActiveReports.Document.Drawing.Font font,
			float width,
			float height,
			TextLayoutParams param,
			out float fontSize)
		{
			// Set before the empty check so the out value always holds the starting size.
			fontSize = font.Size;

			if (string.IsNullOrEmpty(text))
				return new TextLayoutResult(EmptyLines, SizeF.Empty, null);

			var pad = param.Padding;
			width -= pad.Horizontal / PointsPerInch;
			height -= pad.Vertical / PointsPerInch;

			var tf = CreateTextFormat(font, Color.Black, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _fontStyleEmulation, _withEudc);
			var tl = BuildTextLayoutShrinkToFit(text, font, tf, width * _deviceInfo.DpiX, height * _deviceInfo.DpiY, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _usePool);
			PerformLayout(tl);
			fontSize = font.Size;

			// Trailing whitespace is not counted, so trailing spaces that fall outside the box do
			// not force the font to shrink.
			var charactersCount = text.TrimEnd().Length;

			// Only lines whose bottom lies within MaxHeight count as fitted. Shrinking stops when
			// every counted char fits or the size is no longer above 2; for example, 10 pt steps
			// down through 9.5, 9, and so on to at most 2. Vertical text is never shrunk.
			while (!param.IsVertical && charactersCount > 0 && GetFittedChars(tl, tl.Lines.TakeWhile(l => l.Position + l.Height <= tl.MaxHeight).Count()) < charactersCount
				&& fontSize > 2)
			{
				fontSize = fontSize - 0.5f;
				// Only the size changes; name, style, unit, charset and vertical flag are kept.
				font = new GrapeCity.ActiveReports.Document.Drawing.Font(font.Name, fontSize, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);

				tf = CreateTextFormat(font, Color.Black, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _fontStyleEmulation, _withEudc);

				tl = BuildTextLayoutShrinkToFit(text, font, tf, width * _deviceInfo.DpiX, height * _deviceInfo.DpiY, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _usePool); ;
				PerformLayout(tl);
			}

			// Passing the height as trimHeight drops lines outside the box and caps the reported
			// height at it.
			return ToTextLayoutResult(tl, text, _deviceInfo, param.MultiLine, param.HorizontalAlignment == TextAlignment.Justify, param.VerticalAlignment, trimHeight:height);
		}

		public TextLayoutResult TrimTextLines(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, float width, float height, TextLayoutParams param)
		{
			if (string.IsNullOrEmpty(text))
				return new TextLayoutResult(EmptyLines, SizeF.Empty, null);

			// Justified text is laid out as left-aligned here.
			if (param.HorizontalAlignment == TextAlignment.Justify)
			{
				param.HorizontalAlignment = TextAlignment.Left;
			}

			// For 90 and 270 degree rotation the text runs along the box height, so width and
			// height are swapped before the conversion to pixels.
			var isRotated = param.TextAngle == 90 || param.TextAngle == 270;
			if (isRotated)
			{
				var w = width; width = height; height = w;
			}

			var tf = CreateTextFormat(font, Color.Black, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _fontStyleEmulation, _withEudc);

			var tl = BuildTextLayout(text, font, tf, width * _deviceInfo.DpiX, _deviceInfo.DpiX, _fontCache, _lineBreaking, param, _usePool);
			// Character trimming with no ellipsis cuts text exactly at the height limit set next.
			tl.TrimmingGranularity = TrimmingGranularity.Character;
			tl.EllipsisCharCode = 0;
			tl.MaxHeight = height * _deviceInfo.DpiY;

			PerformLayout(tl);
			// Rotated text always uses the full height; otherwise a positive ClipHeight narrows
			// the window, capped at the height.
			var clipHeight = isRotated ? height : (param.ClipHeight > 0) ? Math.Min(height, param.ClipHeight) : height;
			return ToTextLayoutResult(tl, text, _deviceInfo, param.MultiLine, param.HorizontalAlignment == TextAlignment.Justify, param.VerticalAlignment, param.ClipStart, clipHeight);
		}

		/// <summary>
		/// Returns how many UTF-16 chars of the source the first fittedLinesCount lines cover,
		/// compared with text.Length by LayoutShrinkToFit.
		/// </summary>
		internal static int GetFittedChars(TextLayout tl, int fittedLinesCount)
		{
			if (tl.Lines.Count < 0)
				return 0;

			int start;
			// If some lines do not fit, the first glyph of the first non-fitting line marks the
			// end; for example, with 3 lines and 2 fitting, this is line index 2.
			if (tl.Lines.Count > fittedLinesCount)
				start = tl.Lines[fittedLinesCount].FirstGlyph.CodePointIndex;
			else
			{
				// When every line fits, the end is one past the last glyph of the last run, or the
				// whole code-point count if the last line has no runs.
				var last = tl.Lines[tl.Lines.Count - 1];
				if (last.GlyphRuns== null || last.GlyphRuns.Length == 0)
					start = tl.CodePointCount;
				else
					start = last.GlyphRuns[last.GlyphRuns.Length - 1].LastGlyph.CodePointIndex + 1;
			}

			var strt = 0;
			// Maps the code-point range starting at 0 to the matching char range, so surrogate
			// pairs count as two chars.
			tl.MapCodePointsToCharRange(ref strt, ref start);
			return start;
		}

		
		/// <summary>
		/// Walks the laid-out lines in order and builds one string per line. With trimHeight set,
		/// only lines inside a vertical window are kept. The returned size is in inches.
		/// </summary>
		private static TextLayoutResult ToTextLayoutResult(
			TextLayout tl,
			string text,
			DeviceInfo deviceInfo,
			bool multiLine,
			bool justified,
			VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top,
			float trimStart = 0f,
			float? trimHeight = null)
		{
			var res = new List<string>(tl.Lines.Count);

			var strBuilder = new StringBuilder();

			foreach (var line in tl.Lines)
			{
				if (trimHeight.HasValue && tl.FlowDirection == FlowDirection.TopToBottom)
				{
					// The window start and height are converted from inches to pixels.
					var trimHeightPx = trimHeight.Value * deviceInfo.DpiY;
					var trYPos = trimStart * deviceInfo.DpiY;

					// With no height bound on multiline text, the window is placed by alignment;
					// for example, with 300 px of content and a 200 px window, Bottom starts at
					// 100 and Middle at 50.
					if (!tl.MaxHeight.HasValue && multiLine)
					{
						if (verticalAlignment == VerticalTextAlignment.Bottom)
							trYPos = tl.ContentHeight - trimHeightPx;
						if (verticalAlignment == VerticalTextAlignment.Middle)
							trYPos = (tl.ContentHeight - trimHeightPx) / 2;
					}

					var lineQuarterHeight = line.Height * 0.25f;
					var lineHalfHeight = line.Height * 0.5f;
					// A line is dropped if the window starts more than a quarter of a line below
					// its top or ends above its midpoint; for a 20 px line at 95 and a window of 0
					// to 100, 100 < 105 drops it.
					if (trYPos >= line.Position + lineQuarterHeight || trYPos + trimHeightPx < line.Position + lineHalfHeight)//removes cut on last line
						continue;
				}

				// Lines without glyph runs are rebuilt by following the glyph chain from
				// FirstGlyph.
				if (line.GlyphRuns == null) // empty lines
				{
					strBuilder.Clear();
					strBuilder = GetStringLine(strBuilder, tl, line.FirstGlyph);
					res.Add(strBuilder.ToString());

					// In single-line mode only the first line kept is returned.
					if (multiLine)
						continue;
					break;
				}

				strBuilder.Clear();
				// Tracks the code point just past the last run that has a valid index; it stays -1
				// if no run qualifies, and then no trailing whitespace is added.
				var c = -1;
				foreach (var run in line.GlyphRuns)
				{
					if (run.CodePointIndex >= 0)
					{
						c = run.CodePointIndex + run.CodePointCount;
						if (run.CodePointCount != 0)
							GetString(strBuilder, run);
					}
				}

				if (c > 0)
				{// adding rest chars, may be result of trimming too. For example characters after tab with top and bottom parameters over rectangle width.
					// Spaces and tabs that follow the last run, which the layout does not put into
					// runs, are appended until the first other code point.
					while (c < tl.CodePointCount)
					{
						var cp = tl.CodePoints[c++];

						if (cp != 32 && cp != 9) // non-whitespace character or new line
							break;
						strBuilder.Append((char)cp);
					}
				}

				if (!multiLine && strBuilder.Length == 0)
					break; // prevents empty lines before cutting

				res.Add(strBuilder.ToString());

				if (!multiLine)
					break;
			}

			// Justified output also carries paragraphs: the source split on line feeds (with
			// carriage returns trimmed) for unbounded multiline text, or the produced lines in
			// single-line mode; it stays null when a height bound exists.
			string[] paragraphs = null;
			if (justified)
			{
				if (!tl.MaxHeight.HasValue && multiLine)
				{
					paragraphs = text.Split('\n').Select(s => s.Trim('\r')).ToArray();
				}
				else if (!multiLine)
				{
					paragraphs = res.ToArray();
				}
			}

			// Width and height are converted back to inches; for example, 288 px of content height
			// at 96 DPI is 3 in, and with trimHeight 2 the height reported is 2.
			return new TextLayoutResult(
				res.ToArray(),
				new SizeF(tl.ContentWidth / deviceInfo.DpiX, trimHeight.HasValue && trimHeight.Value < tl.ContentHeight / deviceInfo.DpiY ? trimHeight.Value : tl.ContentHeight / deviceInfo.DpiY),
				paragraphs);
		}

		/// <summary>
		/// Appends the run's code points from the layout-wide CodePoints array, starting at the
		/// run's own index.
		/// </summary>
		private static void GetString(StringBuilder builder, GlyphRun run)
		{
			var codePoints = run.CodePoints;

			var c = run.CodePointIndex;
			while (c < run.CodePointIndex + run.CodePointCount)
			{
				var cp = codePoints[c];

				// Normalized UTF-32 コードポイントからUTF-16文字列に変換する。
				if (cp <= char.MaxValue)
				{
					builder.Append((char)cp);
					c++;
				}
				else
				{
					// Code points above char.MaxValue become a surrogate pair, so the string can
					// be longer than the code-point count.
					builder.Append(char.ConvertFromUtf32(cp));
					c++;
				}
			}
		}

		/// <summary>
		/// Recursively appends glyph code points along NextGlyph until the chain ends or reaches
		/// the start of a run. A line feed or carriage return stops it without being appended. The
		/// recursion depth equals the glyph count on the line.
		/// </summary>
		private static StringBuilder GetStringLine(StringBuilder builder, TextLayout tl, GlyphInfo glyphInfo)
		{
			var cp = tl.CodePoints[glyphInfo.CodePointIndex];

			if (cp == '\n' || cp == '\r')
				return builder;

			if (cp <= char.MaxValue)
				builder.Append((char)cp);
			else
			{
				builder.Append(char.ConvertFromUtf32(cp));
			}
			var nextInfo = glyphInfo.NextGlyph;
			if (nextInfo is null || nextInfo.RunStart)
				return builder;

			return GetStringLine(builder, tl, nextInfo);
		}

		/// <summary>
		/// Builds a GcDocs TextFormat from the report font. Size is in points and LineGap is
		/// LineSpacing times dpiX, so LineSpacing is in inches. Hyphen-minus counts as a hyphen
		/// only under the Legacy algorithm.
		/// </summary>
		internal static TextFormat CreateTextFormat(GrapeCity.ActiveReports.Document.Drawing.Font font, 
			Color color,
			float dpiX,
			IDocumentFontsFactory fontCache,
			LineBreakingAlgorithm lineBreaking, 
			TextLayoutParams param, 
			bool fontStyleEmulation, 
			bool withEudc)
		{
			var tf = new TextFormat
			{
				FontSize = font.SizeInPoints,
				FontSizeInGraphicUnits = false,
				ForeColor = color,
				LineGap = param.LineSpacing * dpiX,
				TextDecorations = (font.Underline ? TextDecorations.Underline : TextDecorations.None)
					| (font.Strikeout ? TextDecorations.Strikethrough : TextDecorations.None),
				AllowFallbackToEudcFonts = withEudc,
				TreatHyphenMinusAsHyphen = lineBreaking == LineBreakingAlgorithm.Legacy,
			};

			// The first font the cache resolves is used. Without one, the font is named, and
			// OriginalFontName is preferred over Name.
			var fonts = fontCache?.GetFonts(font);
			if (fonts != null && fonts.Count > 0)
				tf.Font = fonts[0];
			else
				tf.FontName = string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;

			// Spacing is turned into font units, then into a share of the average char width, and
			// added to an advance factor of 1. For example, 1/72 in spacing at 10 pt with 2048
			// units per em gives 204.8 units; with an average width of 1000, the factor is about
			// 1.2048. Shares at or below 0.01 are ignored.
			if (param.CharacterSpacing > 0 && tf.Font != null)
			{
				// get absolute value
				var charSpacing = param.CharacterSpacing * tf.Font.UnitsPerEm * PointsPerInch / font.Size;
				// adjust if fonts are not emulated
				if (tf.FontBold && !tf.Font.FontBold)
				{
					charSpacing = Math.Max(0f, charSpacing - DefaultBoldOffsetFactor * tf.Font.UnitsPerEm);
				}

				// convert to times of avg char width
				charSpacing /= tf.Font.AvgCharWidth;
				// if too close to 1 adjust spacing to be equal 1
				if (charSpacing > 0.01)
					tf.GlyphAdvanceFactor = charSpacing + 1;
			}

			// Italic is always taken from the font style; bold is set only when style emulation is
			// on.
			tf.FontItalic = font.Style.HasFlag(GrapeCity.ActiveReports.Document.Drawing.FontStyle.Italic);

			if (fontStyleEmulation)
			{
				tf.FontBold = font.Style.HasFlag(GrapeCity.ActiveReports.Document.Drawing.FontStyle.Bold); 
			}

			return tf;
		}

		/// <summary>
		/// Runs the engine; for non-top-aligned horizontal text whose content overflows, it lays
		/// out again top-aligned with no height bound. That clears MaxHeight, which changes how
		/// ToTextLayoutResult places its trim window.
		/// </summary>
		internal static void PerformLayout(TextLayout tl, bool recalculate = false)
		{
			tl.PerformLayout(recalculate);

			if (tl.ParagraphAlignment != ParagraphAlignment.Near)
			{
				if (tl.FlowDirection == FlowDirection.TopToBottom)
				{
					if (!tl.ContentHeightFitsInBounds) // telefon010.rdlx
					{
						tl.ParagraphAlignment = ParagraphAlignment.Near;
						tl.MaxHeight = null;
						tl.PerformLayout(false);
					}
				}
			}
		}

		/// <summary>
		/// Same as BuildTextLayout plus a pixel height bound; with NoWrap, text is cut at character
		/// granularity with no ellipsis.
		/// </summary>
		internal static TextLayout BuildTextLayoutShrinkToFit(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, TextFormat tf, float width, float height, float dpiX, IDocumentFontsFactory fontCache,
			LineBreakingAlgorithm lineBreaking, TextLayoutParams param, bool usePool = true)
		{
			var tl = BuildTextLayout(text, font, tf, width, dpiX, fontCache, lineBreaking, param, usePool);

			tl.MaxHeight = height;
			if (param.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap)
			{// The case where resizing/wrapping is disallowed, so ignore ClipHeight and cut characters.
			 // Also remove the ellipsis from text.
				tl.TrimmingGranularity = TrimmingGranularity.Character;
				tl.EllipsisCharCode = 0;
			}

			return tl;
		}

		/// <summary>
		/// Returns either the thread's pooled layout or a new one, cleared and configured from the
		/// parameters, with the text already appended. Width is in pixels. Callers must run layout
		/// before reading lines.
		/// </summary>
		internal static TextLayout BuildTextLayout(
			string text, 
			GrapeCity.ActiveReports.Document.Drawing.Font font, 
			TextFormat tf, 
			float width,
			float dpiX, 
			IDocumentFontsFactory fontCache,
			LineBreakingAlgorithm lineBreaking,
			TextLayoutParams param,
			bool usePool = true)
		{

			TextLayout tl;
			if (!usePool)
				tl = new TextLayout(dpiX); 
			else if (_textLayoutsPool != null)
				tl = _textLayoutsPool;
			else
			{
				tl = _textLayoutsPool = new TextLayout(dpiX);
				_defaultLineBreakingRules = tl.LineBreakingRules;
			}

			if (usePool)
			{
				// Every property that other calls change on the pooled instance is reset here, so
				// no settings carry over from the previous use.
				tl.Clear();
				tl.TrimmingGranularity = TrimmingGranularity.None; // do trimming manually, see calc-gc-003.rdlx
				tl.EllipsisCharCode = 0x2026; // horisontal 3 dots ... // Ellipsis for ending TrimmingGranularity 
				tl.MaxLastLineOverflowFactor = 0; // like Grid++Reports
				tl.JustifiedTextExtension = 0.3f; // ReportingServices default value
				tl.JustifiedSpaceExtension = 2.5f;
				tl.Resolution = dpiX;
				tl.LineBreakingRules = _defaultLineBreakingRules;
			}

			if (lineBreaking == LineBreakingAlgorithm.Legacy)
			{
				tl.LineBreakingRules = LineBreakingRules.Legacy;
			}
			tl.LastLineIsEndOfParagraph = true;
			// Default tab stops fall every half inch, which is 48 px at 96 DPI.
			tl.DefaultTabStops = 0.5f * dpiX;

			if (param.IsVertical)
			{
				// The TextLayout class does not support vertical text, 
				// but we can achieve similar results if we set
				// FlowDirection = RightToLeft for the "left-to-right" values of TextWriteMode, or as
				// FlowDirection = LeftToRight for the "right-to-left" values.
				tl.FlowDirection = param.IsRtl ? FlowDirection.LeftToRight : FlowDirection.RightToLeft;
				// Also, set the RightToLeft proprerty to false because 
				// the intent is to set the reading direction of the text through the FlowDirection property.
				tl.RightToLeft = false;
			}
			else
			{
				tl.FlowDirection = FlowDirection.TopToBottom;
				tl.RightToLeft = param.IsRtl;
			}

			tl.MaxWidth = width;
			// Cleared because a pooled layout may still carry the height bound of an earlier
			// shrink-to-fit or trim call.
			tl.MaxHeight = null;
			tl.ParagraphAlignment = GcDocConversions.ToGcDoc(param.VerticalAlignment, param.IsVertical);
			tl.WrapMode = GcDocConversions.ToGcDoc(param.WrapMode);

			// Justify alignment emulation
			switch (param.HorizontalAlignment)
			{
				case TextAlignment.Justify:
					switch (param.TextJustify)
					{
						// Auto widens only spaces, and both distribute modes widen only gaps
						// between characters.
						case TextJustify.Auto:
							tl.TextAlignment = GrapeCity.Documents.Text.TextAlignment.Justified;
							tl.JustifiedTextExtension = 0;
							tl.JustifiedSpaceExtension = DefaultJustifiedSpaceExtension * font.Size;
							break;

						case TextJustify.Distribute:
							tl.TextAlignment = GrapeCity.Documents.Text.TextAlignment.Justified;
							tl.JustifiedTextExtension = DefaultJustifiedTextExtension * font.Size;
							tl.JustifiedSpaceExtension = 0;
							break;

						case TextJustify.DistributeAllLines:
							tl.TextAlignment = GrapeCity.Documents.Text.TextAlignment.Distributed;
							tl.JustifiedTextExtension = DefaultJustifiedTextExtension * font.Size;
							tl.JustifiedSpaceExtension = 0;
							break;
					}
					break;

				default:
					tl.TextAlignment = GcDocConversions.ToGcDoc(param.HorizontalAlignment);
					break;
			}

			// Without a font cache, the layout uses no custom collection and the default fallback
			// scope.
			if (fontCache != null)
			{
				tl.FontCollection = fontCache.GetFonts(font);
				tl.FontFallbackScope = fontCache.Scope;
			}
			else
			{
				tl.FontCollection = null;
				tl.FontFallbackScope = FontFallbackScope.Default;
			}

			// Cleared so a pooled layout keeps no earlier stops; AppendTabs sets new ones when the
			// parameters have them.
			tl.TabStops = null;

			if (param.TabStops != null && param.TabStops.Length != 0)
				AppendTabs(text, font, tl, tf, fontCache, lineBreaking, param);
			else
				tl.Append(text, tf);

			return tl;
		}

		/// <summary>
		/// Returns the line height in inches: HorizontalHeight * size / (UnitsPerEm * 72). For
		/// example, 2355 units at 12 pt with 2048 units per em is about 0.19 in. Without a resolved
		/// font, it falls back to size / 72.
		/// </summary>
		public float GetLineHeight(GrapeCity.ActiveReports.Document.Drawing.Font font)
		{
			var fonts = _fontCache?.GetFonts(font);
			if (fonts != null)
				if (fonts.Count > 0)
				{
					var f = fonts[0];
					return (f.HorizontalHeight * font.Size) / (f.UnitsPerEm * PointsPerInch);
				}

			return font.Size / PointsPerInch;
		}

		/// <summary>
		/// Appends text that has tab stops: tabs get an undecorated format when the text is
		/// underlined or struck out, and stops are converted to pixels. The last right-aligned tab
		/// is then adjusted, and leader characters are filled in if any stop has one.
		/// </summary>
		private static void AppendTabs(string text, GrapeCity.ActiveReports.Document.Drawing.Font font, TextLayout tl,
			TextFormat tf, IDocumentFontsFactory fontCache, LineBreakingAlgorithm lineBreaking, TextLayoutParams param)
		{
			if (tf.Strikethrough || tf.Underline)
			{// tab in this case is rendered as standalone text, so we need to split initial text on tabs and render parts withoug tab and strikethrough
				var non_tab_tf = CreateTextFormat(font, tf.ForeColor, tl.Resolution, fontCache, lineBreaking, param, true, tf.AllowFallbackToEudcFonts);
				non_tab_tf.Strikethrough = false;
				non_tab_tf.Underline = false;

				var first = true;
				foreach (var textPart in text.Split(new[] { '\t' }))
				{
					if (!first)
						tl.Append("\t", non_tab_tf);

					tl.Append(textPart, tf);
					first = false;
				}
			}
			else
				tl.Append(text, tf);

			tl.TabStops = param.TabStops.Select(ts =>
			{
				// A stop at 1.5 in becomes 144 px at 96 DPI, capped at the layout's width.
				var tabPosition = Math.Min(ts.Position * tl.Resolution, tl.MaxWidth ?? float.MaxValue);
				return new GrapeCity.Documents.Text.TabStop(tabPosition, GetTabStopAlignment(ts.Type));
			}).ToList();

			// The possibly padded text from here is what the leader filling works on.
			text = AlignLastTabToTheRight(text, tl, tf);

			if (param.TabStops.Any(x => !string.IsNullOrEmpty(x.Leading)))
			{
				// A separate, non-pooled service at the same resolution measures leader strings
				// with unbounded width, giving the width in pixels.
				var textLayout = new GcTextLayoutService(new DeviceInfo(tl.Resolution, tl.Resolution, 1f), fontCache, lineBreaking, true, true, false);

				float MeasureLengthOfString(string t) =>
					textLayout.Layout(t, font, float.MaxValue, param).Size.Width * tl.Resolution;
			
				FillTabsWithFillCharacters(text, tl, tf, param, MeasureLengthOfString);
			}
		}

		/// <summary>
		/// Replaces only the occurrence at zero-based position skipCount; for example, skipping 1
		/// in "a\tb\tc" replaces the tab at index 3. If there is no such occurrence, the source is
		/// returned unchanged.
		/// </summary>
		internal static string ReplaceOccurrence(string source, string replaceIt, string replaceWith, int skipCount = 0)
		{
			int[] matchIndexes = FindAllIndexes(source, replaceIt).Skip(skipCount).ToArray();
			
			if (!matchIndexes.Any())
				return source;

			var matchIndex = matchIndexes.First();

			return source.Remove(matchIndex, replaceIt.Length).Insert(matchIndex, replaceWith);
		}

		/// <summary>
		/// Lazily yields ordinal match positions; the search resumes one past each match, so
		/// overlapping matches are included.
		/// </summary>
		internal static IEnumerable<int> FindAllIndexes(string source, string subString)
		{
			int matchIndex = -1;

			while (true)
			{
				matchIndex = source.IndexOf(subString, matchIndex + 1, StringComparison.Ordinal);
				
				if (matchIndex < 0)
					yield break;

				yield return matchIndex;
			}
		}

		/// <summary>
		/// Inserts leader characters before each tab so they fill the tab's width. If this adds
		/// lines, it retries with one fewer leader per tab each pass. At worst, all counts reach
		/// zero and the unchanged text lays out in the original line count, ending the loop.
		/// </summary>
		private static void FillTabsWithFillCharacters(string text, TextLayout textLayout, TextFormat textFormat, TextLayoutParams param, Func<string, float> measureString, bool isRecursiveCall = false)
		{
			string ReplaceLast(string source, string replaceIt, string replaceWith)
			{
				int match = source.LastIndexOf(replaceIt, StringComparison.Ordinal);

				return match <= -1
					? source
					: source.Remove(match, replaceIt.Length).Insert(match, replaceWith);
			}

			textLayout.PerformLayout(true);

			bool processTabs = false;
			int tryToFitIterationCount = 0;
			int initialLinesCount = textLayout.Lines.Count;

			do
			{
				int tabPosition = -1;
				string lastLeading = string.Empty;
				string textWithPlaceholders = text;

				foreach (var tabRun in textLayout.Lines.Where(x => x.GlyphRuns != null).SelectMany(x => x.GlyphRuns).Where(g => g != null && g.IsTab))
				{
					processTabs = true;
					// Incremented even for skipped tabs, so it stays the ordinal of the tab in the
					// text for ReplaceOccurrence.
					tabPosition++;

					float tabLength = tabRun.Length;
					// Tabs beyond the defined stops use the last stop's leader; a blank leader
					// reuses the previous one in this pass.
					string leading = tabPosition < param.TabStops.Length ? param.TabStops[tabPosition].Leading : param.TabStops.Last().Leading;
					if (string.IsNullOrWhiteSpace(leading))
					{
						if (string.IsNullOrWhiteSpace(lastLeading)) continue;
						leading = lastLeading;
					}
					else lastLeading = leading;

					string refString = string.Join("", Enumerable.Repeat(leading, 10));
					float refLength = measureString(refString);
					// Ten copies are measured to average out per-character widths; for example, a
					// 100 px tab with 10 dots measuring 40 px gets 25 dots, then 24 on the next
					// pass.
					int placeholderCount = ((int)Math.Floor(tabLength * 10 / refLength)) - tryToFitIterationCount;		// decrease the number of characters until we find one case for what it fits
					
					if (placeholderCount <= 0) continue;
					
					string placeholderString = string.Join("", Enumerable.Repeat(leading, placeholderCount));
					textWithPlaceholders = ReplaceOccurrence(textWithPlaceholders, "\t", placeholderString + "\t", tabPosition);
				}

				if (processTabs)
				{
					textLayout.Clear();
					textLayout.Append(textWithPlaceholders, textFormat);
					textLayout.PerformLayout(true);

					// If the line count grew, the original text is restored and the next pass
					// subtracts one more leader per tab.
					if (textLayout.Lines.Count > initialLinesCount)
					{
						textLayout.Clear();
						textLayout.Append(text, textFormat);
						textLayout.PerformLayout(true);
						tryToFitIterationCount++;
					}
					else
					{
						tryToFitIterationCount = 0;
						text = textWithPlaceholders;
					}
				}
			} while (tryToFitIterationCount != 0 && processTabs);

			// When no tab runs were found but the text wraps, the last tab is moved to a new line
			// and filling is retried once.
			if (!isRecursiveCall && !processTabs && text.Contains('\t') && textLayout.Lines.Count > 1)
			{
				text = ReplaceLast(text, "\t", Environment.NewLine + "\t");
				textLayout.Clear();
				textLayout.Append(text, textFormat);
				FillTabsWithFillCharacters(text, textLayout, textFormat, param, measureString, true);
			}
		}

		/// <summary>
		/// Applies only when the last stop is the only right-aligned one. If the last line holds
		/// fewer tabs than there are stops, extra tabs are inserted before the final tab so it
		/// still reaches the right stop; the modified text is returned.
		/// </summary>
		private static string AlignLastTabToTheRight(string contentText, TextLayout tl, TextFormat textFormat)
		{
			if (tl.TabStops.LastOrDefault() != null && tl.TabStops.Last().Alignment == TabStopAlignment.Right &&
					  tl.TabStops.Take(tl.TabStops.Count - 1).All(x => x.Alignment !=
																	   TabStopAlignment.Right))
			{
				if (tl.TabStops.Count > 1)
				{   // if tabs more then one it is possible that some tabs are not showing for the line on the first page
					// so we check if tabs actually rendered on corresponding lines or should be moved to some other line
					tl.PerformLayout(false);

					var lastLine = tl.Lines.LastOrDefault(x => x.GlyphRuns != null);
					if (lastLine != null)
					{
						var tabsInline = lastLine.GlyphRuns.Where(g => g != null && g.IsTab).ToList();

						if (tabsInline.Count > 0 && tabsInline.Count < tl.TabStops.Count)
						{   // tabs in line less then tabstops
							var lastTabInLine = tabsInline[tabsInline.Count-1];
							// Counts earlier stops lying past the line's last tab; for example,
							// with stops at 100, 200 and 300 px and a last tab at 50, two tabs are
							// inserted.
							int offset = tl.TabStops.Take(tl.TabStops.Count - 1).Count(x => lastTabInLine.Offset < x.Offset);

							if (offset > 0)
							{   // last line tabs moved to next line, we need to move the last tab to the end of the last line to give it some space
								int lastIndexOfTab = contentText.LastIndexOf('\t');
								contentText = contentText.Insert(lastIndexOfTab, string.Join("", Enumerable.Repeat("\t", offset)));   // add tabs to the available space so last tab goes to the end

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
		/// Left and Center map directly; every other type maps to Right.
		/// </summary>
		private static TabStopAlignment GetTabStopAlignment(TabStopTypes tabType)
		{
			switch (tabType)
			{
				case TabStopTypes.Left:
					return TabStopAlignment.Left;
				case TabStopTypes.Center:
					return TabStopAlignment.Center;
				default:
					return TabStopAlignment.Right;
			}
		}

		/// <summary>
		/// Carries the line-breaking algorithm into the public constructor.
		/// </summary>
		public struct TextSettings
		{
			public LineBreakingAlgorithm LineBreaking;
		}
	}
}
