/*
 * Measures text for report layout in twips, using GDI+ fonts and the RText formatter. The
 * singleton factory hands out providers, and each provider owns a font cache and a 1×1 bitmap
 * Graphics used for measuring. MeasureString normalizes the format and bounds, splits text itself
 * for character wrap, and then calls MeasureStringImpl. When text is taller than the bound,
 * MeasureStringImpl re-formats it line by line to find how many lines and characters fit. The
 * conversion helpers translate the report's Ex format types into System.Drawing and RText
 * settings.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using RTextTabStop = GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text.RText.TabStop;
using TextJustify = GrapeCity.ActiveReports.Document.Section.TextJustify;
using WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode;

namespace GrapeCity.ActiveReports.Win.Services
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class RTextMetricsFactory : IMetricsProvider
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly IMetricsProvider Instance = new RTextMetricsFactory();

		/// <summary>
		/// Sizes are kept in twips, at 20 per point and 1440 per inch; RText works in inches, so
		/// bounds and tab stops are divided by TwipsPerInch and its output is multiplied back.
		/// </summary>
		private const int TwipsPerPoint = 20;
		private const int TwipsPerInch = 1440;

		private RTextMetricsFactory()
		{
			// The names are discarded; evaluating them resolves these types, which loads the
			// assemblies that define them when the singleton is built.
			_ = typeof(Metafile).AssemblyQualifiedName;
			_ = typeof(GraphicsCanvasFactory).AssemblyQualifiedName;
		}

		/// <summary>
		/// Each call returns a new provider with its own font cache and measuring surface; the
		/// provider implements IDisposable and releases both when disposed.
		/// </summary>
		public ITextMetricsProvider CreateMetricsProvider()
			=> new RTextMetricsProvider();

		private sealed class RTextMetricsProvider : ITextMetricsProvider, IDisposable, IFontNameResolver
		{
			private readonly FontFactory _fonts;
			private readonly Bitmap _bitmap;
			private readonly Graphics _graphics;

			public RTextMetricsProvider()
			{
				_fonts = new FontFactory();
				_bitmap = new Bitmap(1, 1);
				_graphics = Graphics.FromImage(_bitmap);
			}

			/// <summary>
			/// The Graphics is disposed before the bitmap it was created from.
			/// </summary>
			public void Dispose()
			{
				_fonts.Dispose();
				_graphics.Dispose();
				_bitmap.Dispose();
			}

			/// <summary>
			/// Maps CSS generic family keywords, compared case-insensitively, to concrete families:
			/// the first three map to the GDI+ generic families and the rest to fixed names.
			/// </summary>
			public string GetFontFamily(string fontFamily)
			{
				if ("monospace".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return FontFamily.GenericMonospace.Name;
				if ("sans-serif".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return FontFamily.GenericSansSerif.Name;
				if ("serif".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return FontFamily.GenericSerif.Name;
				if ("cursive".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return "Monotype Corsiva";
				else if ("fantasy".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return "Impact";
				if ("system-ui".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return "Tahoma";
				else
				{
					// Any other name is resolved through GDI+: building a bold italic Font yields
					// the family GDI+ actually chose, possibly a substitute, and that family's
					// name is returned; if construction throws, the input is returned unchanged.
					try
					{
						using (var sysDrFont = new Font(fontFamily, 10f, FontStyle.Bold | FontStyle.Italic))
							return sysDrFont.FontFamily.GetName(1033);
					}
					catch
					{ return fontFamily; }
				}
			}

			public FontMetrics GetFontMetrics(FontInfo fontInfo)
			{
				var nativeFont = _fonts.GetFont(fontInfo);
				return new FontMetrics(
					GetFontLineSpacing(nativeFont),
					GetFontBaseline(nativeFont));
			}

			public TextMetrics MeasureString(
				FontInfo font, string text, StringFormatEx stringFormat,
				float boundWidth = float.MaxValue, float boundHeight = float.MaxValue)
			{
				// Without a format, the generic typographic format is used with trailing spaces
				// measured.
				if (stringFormat == null)
				{
					stringFormat = StringFormatEx.GetGenericTypographic;
					stringFormat.MeasureTrailingSpaces = true;
				}
				// Negative bounds are clamped to zero; MeasureStringImpl reads a zero width as
				// unlimited and a zero height as no height limit.
				if (boundWidth < 0) boundWidth = 0;
				if (boundHeight < 0) boundHeight = 0;

				int linesFilled = 0, charsFitted = 0, firstSplitPosition = 0;

				var mappedFont = _fonts.GetFont(font);
				try
				{
					var charWrapped = (string[])null;
					var charWrap = stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.CharacterWrap;
					// Adjustments below go to the clone formatEx, while the later decisions in
					// this method read stringFormat.
					var formatEx = stringFormat.Clone();
					if (stringFormat.ShrinkToFit && stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.Clip)
						formatEx.Trimming = StringTrimmingEx.None;
					// Character wrap is done here rather than by RText: ApplyCharWrap breaks the
					// text using MeasureStringImpl to count how many characters fit on one line.
					// Vertical text is wrapped as if horizontal, with the bound height as the line
					// length.
					if (charWrap)
					{
						formatEx.IsVertical = false; // virtually wrap vertical text horizontally
						var size = stringFormat.IsVertical ? boundHeight : boundWidth;
						Func<string, SizeF, int> counter = (s, fsize) => MeasureStringImpl(
								mappedFont, s, formatEx, fsize.Width, fsize.Height).CharsFitted;
						// Height limits wrapping only for near-aligned horizontal text with a
						// positive bound. Each line is budgeted the font's line spacing plus one
						// point, e.g. 225 + 20 = 245 twips.
						charWrapped = ApplyCharWrap(text, counter, size,
							stringFormat.LineAlignment != StringLineAlignmentEx.Near || stringFormat.IsVertical || boundHeight <= 0 ? float.MaxValue : boundHeight,
							GetFontLineSpacing(mappedFont) + TwipsPerPoint);
					}
					// Wrapped lines are joined with CRLF so each one becomes a hard break.
					var metrics = MeasureStringImpl(mappedFont, charWrap
							? string.Join("\r\n", charWrapped) : text,
						formatEx, boundWidth, boundHeight);
					linesFilled = metrics.LinesFilled;
					charsFitted = metrics.CharsFitted;
					firstSplitPosition = metrics.FirstSplitPosition;
					var size2 = new SizeF(metrics.Width, metrics.Height);
					// Counts from the joined text lack the whitespace trimmed at breaks, so they
					// are rebuilt against the original. Each of the first linesFilled wrapped
					// lines is found, in order, in the unconsumed rest, and everything up to its
					// end plus any following whitespace counts as fitted. Example: "ab cd" wrapped
					// as "ab" and "cd" gives 2 + 1 = 3, which is also firstSplitPosition, then 5.
					if (charWrap)
					{
						charsFitted = 0;
						firstSplitPosition = 0;
						var idx = 0;
						var rest = text;
						foreach (var charWrappedLine in charWrapped)
						{
							if (idx >= linesFilled) break;
							idx++;
							if (string.IsNullOrEmpty(charWrappedLine)) continue;
							var line = charWrappedLine;
							var position = rest.IndexOf(line, StringComparison.Ordinal);
							// A line that is not found as-is is retried without its leading
							// whitespace, and skipped if it is still absent.
							if (position < 0)
							{
								line = line.TrimStart();
								position = rest.IndexOf(line, StringComparison.Ordinal);
								if (position < 0) continue;
							}
							var usedChars = position + line.Length;
							rest = rest.Substring(usedChars);
							var restLength = rest.Length;
							rest = rest.TrimStart();
							charsFitted += usedChars + (restLength - rest.Length);
							if (idx == 1) firstSplitPosition = charsFitted;
						}
					}
					boundWidth = size2.Width;
					// The returned bounds are the measured size, with one twip added to the
					// height.
					boundHeight = size2.Height + 1.0f;
				}
				catch (ExternalException ex)
				{
					// GDI+ failures surface as ExternalException and are rethrown as
					// InvalidOperationException.
					throw new InvalidOperationException(ex.Message, ex);
				}
				var textLengh = string.IsNullOrEmpty(text) ? 0 : text.Length;
				if (stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.Clip)
					firstSplitPosition = Math.Min(textLengh, charsFitted);
				// Clipped multi-line text without shrink-to-fit reports the whole length as the
				// split point. The text fits when the split point reaches the text with trailing
				// spaces, tabs and line breaks removed.
				var wordSplit = linesFilled > 1
					&& stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.Clip
					&& !stringFormat.ShrinkToFit
					? textLengh : firstSplitPosition;
				var wordFits = wordSplit >= text.TrimEnd(' ', '\t', '\n', '\r').Length;
				return new TextMetrics(boundWidth, boundHeight,
					linesFilled, wordSplit, wordFits, firstSplitPosition);
			}

			/// <summary>
			/// Runs under a lock on the shared Graphics, so measurements on one provider are
			/// serialized. Returns full metrics when the text fits; otherwise it re-formats growing
			/// prefixes to find how many lines fit within boundHeight.
			/// </summary>
			private TextMetrics MeasureStringImpl(
				Font font, string text, StringFormatEx stringFormat,
				float boundWidth = float.MaxValue, float boundHeight = float.MaxValue)
			{
				lock (_graphics)
				{
					using (var graphicsCache = new GraphicsCache(_graphics))
					{
						ConvertStringFormatEx(stringFormat, graphicsCache.StringFormat);
						var renderer = CreateRText(text, font, Color.Black, stringFormat);

						// Width 0 means no limit; otherwise twips become inches, e.g. 2880 twips
						// gives 2 inches.
						var formatWidth = boundWidth == 0 ? float.MaxValue : boundWidth / TwipsPerInch;
						renderer.FormatText(graphicsCache, formatWidth);
						var r = renderer.GetLines();
						if (r == null || r.Count == 0)
							return new TextMetrics(0, 0, 0, 0, false);

						var linesFilled = r.Count;
						var textLines = r;
						// When the last line is blank, trailing blank lines are dropped from
						// textLines by walking backwards, while linesFilled still counts them.
						if (string.IsNullOrEmpty(r[r.Count - 1])
							|| r[r.Count - 1] != null
							&& string.IsNullOrEmpty(r[r.Count - 1].Trim()))
						{
							textLines = new System.Collections.Generic.List<string>(r.Count);
							for (var i = r.Count - 1; i >= 0; i--)
							{
								if (textLines.Count != 0
									|| !string.IsNullOrEmpty(r[i])
									&& !string.IsNullOrEmpty(r[i].Trim()))
									textLines.Insert(0, r[i]);
							}
							// Text made only of blank lines, with no height limit, measures as
							// zero size but consumes every character.
							if (boundHeight <= 0 && textLines.Count == 0)
								return new TextMetrics(0, 0, linesFilled, text.Length, false);
						}
						var width = renderer.m_outputSize.Width * TwipsPerInch;
						var height = renderer.m_outputSize.Height * TwipsPerInch;
						// A single visible line, or text within a positive height bound, counts
						// entirely as fitted, with the first visible line's length as the first
						// split. With LineLimit, a single line taller than a positive bound
						// returns zero metrics instead.
						if (textLines.Count == 1 || (boundHeight > 0 && height <= boundHeight))
						{
							if (stringFormat.LineLimit && boundHeight > 0 && height > boundHeight)
								return new TextMetrics(0, 0, 0, 0, false);
							return new TextMetrics(width, height,
								linesFilled, text.Length, true,
								textLines.Count > 0 ? textLines[0].Length : text.Length);
						}

						// Lines are re-joined one at a time and re-formatted. With LineLimit, the
						// loop stops before the line that exceeds boundHeight; without it, the
						// crossing line is still counted. wordFitted walks the original text by
						// line lengths, skipping one CR and/or LF per line, e.g. "ab\r\ncd" counts
						// 2, skips 2, then adds 2.
						var linesFitted = 0;
						width = height = 0;
						var sb = string.Empty;
						var wordFitted = 0;
						for (var i = 0; i < r.Count; i++)
						{
							var subject = r[i] ?? string.Empty;
							sb += (i == 0 ? string.Empty : "\n") + subject;
							renderer.Text = sb;
							renderer.FormatText(graphicsCache, formatWidth);
							float w = renderer.m_outputSize.Width * TwipsPerInch, h = renderer.m_outputSize.Height * TwipsPerInch;
							if (stringFormat.LineLimit && boundHeight > 0 && h > boundHeight)
								break;
							width = w;
							height = h;
							linesFitted++;

							wordFitted += subject.Length;
							if (text.Length > wordFitted && text[wordFitted] == '\r') wordFitted++;
							if (text.Length > wordFitted && text[wordFitted] == '\n') wordFitted++;

							if (boundHeight <= 0) continue;
							if (height > boundHeight) break;
						}

						// With no height limit and every visible line processed, all lines and all
						// characters count as fitted.
						if (linesFitted >= textLines.Count && boundHeight <= 0)
						{
							linesFitted = linesFilled;
							wordFitted = text.Length;
						}
						var wordFits = wordFitted >= text.TrimEnd(' ', '\t', '\n', '\r').Length;
						return new TextMetrics(width, height,
							linesFitted, wordFitted, wordFits,
							r.Count > 0 ? r[0].Length : 0);
					}
				}
			}

			/// <summary>
			/// Justify has no System.Drawing counterpart and becomes Near; the other values are
			/// cast, which relies on the Ex enums sharing System.Drawing's numbering.
			/// </summary>
			private static void ConvertStringFormatEx(StringFormatEx source, StringFormat destination)
			{
				destination.Alignment = source.Alignment == StringAlignmentEx.Justify
					? (StringAlignment)StringAlignmentEx.Near : (StringAlignment)source.Alignment;
				destination.FormatFlags = GetNativeFlags(source);
				destination.LineAlignment = (StringAlignment)source.LineAlignment;
				destination.Trimming = (StringTrimming)source.Trimming;
			}

			/// <summary>
			/// Twip values (tab positions, line and character spacing) are converted to inches.
			/// Justify is passed as Near, and Kinsoku line breaking is on only with word wrap.
			/// </summary>
			private static RText CreateRText(string text, Font font, Color textColor, StringFormatEx stringFormat)
			{
				var align = stringFormat.Alignment;
				if (align == StringAlignmentEx.Justify)
					align = StringAlignmentEx.Near;
				return new RText(text, font, textColor,
					(stringFormat.TabStops ?? Enumerable.Empty<TabStop>())
						.Select(x => new RTextTabStop(x.Position / TwipsPerInch,
							(RText.TabType)x.Type,
							x.LeadingChar)
						)
				)
				{
					RightToLeft = stringFormat.IsRightToLeft,
					Alignment = TextAlignFromStringAlign(align),
					TextJustify = ConvertTextJustify(stringFormat.TextJustify),
					LineSpacing = stringFormat.LineSpacing / TwipsPerInch,
					CharacterSpacing = stringFormat.CharacterSpacing / TwipsPerInch,
					VerticalText = stringFormat.IsVertical,
					VertAlignment = StringAlignToVerticalTextAlign(stringFormat.LineAlignment),
					WrapMode = ConvertWrapMode(stringFormat.WrapMode),
					Kinsoku = ConvertWrapMode(stringFormat.WrapMode) == WrapMode.WordWrap
				};
			}

			/// <summary>
			/// This and the converters below throw on any value outside their cases.
			/// </summary>
			private static TextAlignment TextAlignFromStringAlign(StringAlignmentEx align)
			{
				switch (align)
				{
					case StringAlignmentEx.Near:
						return TextAlignment.Left;
					case StringAlignmentEx.Far:
						return TextAlignment.Right;
					case StringAlignmentEx.Center:
						return TextAlignment.Center;
					case StringAlignmentEx.Justify:
						return TextAlignment.Justify;
					default:
						throw new ArgumentException($"Unknown alignment:{align.ToString()}");
				}
			}

			private static VerticalTextAlignment StringAlignToVerticalTextAlign(StringLineAlignmentEx alignment)
			{
				switch (alignment)
				{
					case StringLineAlignmentEx.Far:
						return VerticalTextAlignment.Bottom;
					case StringLineAlignmentEx.Center:
						return VerticalTextAlignment.Middle;
					case StringLineAlignmentEx.Near:
						return VerticalTextAlignment.Top;
					default:
						throw new ArgumentException($"Unknown alignment value:{alignment.ToString()}");
				}
			}

			private static TextJustify ConvertTextJustify(GrapeCity.ActiveReports.Drawing.TextJustify textJustify)
			{
				switch (textJustify)
				{
					case GrapeCity.ActiveReports.Drawing.TextJustify.Word:
						return TextJustify.Word;
					case GrapeCity.ActiveReports.Drawing.TextJustify.InterCharacter:
						return TextJustify.InterCharacter;
					case GrapeCity.ActiveReports.Drawing.TextJustify.None:
						return TextJustify.None;
					default:
						throw new NotSupportedException();
				}
			}

			private static WrapMode ConvertWrapMode(GrapeCity.ActiveReports.Drawing.WrapMode wrapMode)
			{
				switch (wrapMode)
				{
					case GrapeCity.ActiveReports.Drawing.WrapMode.Clip:
						return WrapMode.Clip;
					case GrapeCity.ActiveReports.Drawing.WrapMode.CharacterWrap:
						return WrapMode.CharacterWrap;
					case GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap:
						return WrapMode.WordWrap;
					default:
						throw new NotSupportedException();
				}
			}

			/// <summary>
			/// FitBlackBox is always set; clip mode adds NoWrap, and the other flags mirror the
			/// format's properties.
			/// </summary>
			private static StringFormatFlags GetNativeFlags(StringFormatEx formatEx)
			{
				var result = (StringFormatFlags)0;
				result |= StringFormatFlags.FitBlackBox;
				if (formatEx.IsVertical) result |= StringFormatFlags.DirectionVertical;
				if (formatEx.IsRightToLeft) result |= StringFormatFlags.DirectionRightToLeft;
				if (formatEx.LineLimit) result |= StringFormatFlags.LineLimit;
				if (formatEx.NoClip) result |= StringFormatFlags.NoClip;
				if (formatEx.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.Clip)
					result |= StringFormatFlags.NoWrap;
				if (formatEx.MeasureTrailingSpaces)
					result |= StringFormatFlags.MeasureTrailingSpaces;
				return result;
			}

			/// <summary>
			/// Scales the family's line spacing from design units to twips and rounds up, e.g.
			/// spacing 2304, em height 2048 at 10 pt gives 2304 × 10 × 20 / 2048 = 225.
			/// </summary>
			private static int GetFontLineSpacing(Font font)
			{
				return (int)Math.Ceiling(font.FontFamily.GetLineSpacing(font.Style)
					* font.SizeInPoints * TwipsPerPoint / font.FontFamily.GetEmHeight(font.Style));
			}

			/// <summary>
			/// Cell ascent in twips, rounded to nearest, using the regular style's em height, e.g.
			/// ascent 1843, em 2048 at 10 pt gives 10 × 1843 / 2048 × 20 ≈ 179.98, so 180.
			/// </summary>
			private static int GetFontBaseline(Font font)
			{
				var fontFamily = font.FontFamily;
				var baseline = fontFamily.GetCellAscent(font.Style);
				return (int)Math.Round(font.SizeInPoints * baseline / fontFamily.GetEmHeight(FontStyle.Regular)
					* TwipsPerPoint);
			}

			/// <summary>
			/// fontSize is a line height in twips. Splitting stops once lines × fontSize exceeds
			/// boxHeight; with 245 and 600, that happens after the third line (735).
			/// </summary>
			private static string[] ApplyCharWrap(string text, Func<string, SizeF, int> charCounter,
				float boxWidth, float boxHeight, float fontSize)
			{
				// Null or empty text yields a one-element array holding it, and whitespace-only
				// text yields one empty line.
				if (string.IsNullOrEmpty(text)) return new[] { text };
				var size = new SizeF(boxWidth, fontSize);
				var trimmedText = text.TrimEnd().TrimEnd('\r', '\n');
				if (string.IsNullOrEmpty(trimmedText))
					return new[] { string.Empty };

				var lines = new System.Collections.Generic.List<string>();
				var srcLines = trimmedText.Split(new[] { '\n' }, StringSplitOptions.None);
				for (var i = 0; i < srcLines.Length; i++)
				{
					var srcLine = srcLines[i];
					// Skip last empty string after last split symbol.
					if (i == srcLines.Length - 1 && string.IsNullOrEmpty(srcLine)) break;
					// Blank source lines, including a lone CR left by CRLF splitting, become empty
					// lines.
					if (string.IsNullOrWhiteSpace(srcLine) || srcLine == "\r")
					{
						lines.Add(string.Empty);
						continue;
					}
					while (!string.IsNullOrEmpty(srcLine))
					{
						var fitChars = charCounter(srcLine, size);
						// If the whole rest fits or nothing fits, splitting ends and the rest is
						// added as one line; a zero count would otherwise repeat forever.
						if (fitChars >= srcLine.Length || fitChars <= 0) break;
						lines.Add(srcLine.Substring(0, fitChars).TrimEnd().TrimEnd('\r', '\n'));
						srcLine = srcLine.Substring(fitChars, srcLine.Length - fitChars).TrimEnd();
						if (lines.Count * fontSize > boxHeight) break;
					}
					if (!string.IsNullOrEmpty(srcLine)) lines.Add(srcLine);
					if (lines.Count * fontSize > boxHeight) break;
				}
				return lines.ToArray();
			}
		}
		/// <summary>
		/// Font factory with caching.
		/// </summary>
		private sealed class FontFactory : IDisposable
		{
			/// <summary>
			/// Cache of native fonts.
			/// </summary>
			private readonly ConcurrentDictionary<FontInfo, Font> _cache =
				new ConcurrentDictionary<FontInfo, Font>();

			/// <summary>
			/// Set by Dispose; GetFont throws once it is true.
			/// </summary>
			private bool _disposed;

			/// <summary>
			/// Gets the font from specified <see cref="FontInfo"/>.
			/// </summary>
			/// <param name="fontInfo">The metrics of the font.</param>
			/// <returns>The instance of the <see cref="System.Drawing.Font"/> class.</returns>
			public Font GetFont(FontInfo fontInfo)
			{
				if (_disposed) throw new InvalidOperationException("The object is disposed.");
				// One font per distinct FontInfo is created and reused; the cache owns the fonts
				// and Dispose releases them.
				return _cache.GetOrAdd(fontInfo, descriptor => FontInfoExtensions.ToNative(descriptor));
			}

			/// <summary>
			/// Disposes the <see cref="FontFactory"/> and clears its cache.
			/// </summary>
			public void Dispose()
			{
				_disposed = true;
				// Keys are copied first so entries can be removed while iterating, and each
				// removed font is disposed.
				foreach (var key in _cache.Keys.ToArray())
					if (_cache.TryRemove(key, out var found))
						found?.Dispose();
			}

			~FontFactory()
			{
				if (_disposed) Dispose();
			}
		}
	}
}
