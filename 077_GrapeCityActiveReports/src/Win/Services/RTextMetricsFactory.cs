/*
 * Measures text with GDI+ fonts for report layout. The singleton Instance hands out
 * RTextMetricsProvider objects, and each one owns a font cache, a 1x1 bitmap and that bitmap's
 * Graphics. MeasureString turns the StringFormatEx into RText settings, lays the text out through
 * MeasureStringImpl, and reports the size, filled lines, fitted characters and the first split
 * point. Sizes come in and go out in twips (1/1440 inch) while RText works in inches, so values
 * are divided or multiplied by 1440 at each crossing. Character wrapping is done beforehand by
 * ApplyCharWrap, and the fitted counts are then mapped back onto the original text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Integration;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// Used to measure a text with windows fonts.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class RTextMetricsFactory : IMetricsProvider
	{
		private const int TwipsPerPoint = 20;
		private const int TwipsPerInch = 1440;

		private RTextMetricsFactory()
		{
			// Reads the assembly-qualified names of Metafile and GraphicsCanvasFactory and
			// discards them, so both types are resolved as soon as the singleton is built.
			_ = typeof(Metafile).AssemblyQualifiedName;

			_ = typeof(GraphicsCanvasFactory).AssemblyQualifiedName;
		}

		public ITextMetricsProvider CreateMetricsProvider()
		{
			// Each call returns a new provider with its own font cache and Graphics, which the
			// caller disposes.
			return new RTextMetricsProvider();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly IMetricsProvider Instance = new RTextMetricsFactory();

		/// <summary>
		/// One Graphics is shared by all calls on a provider, and MeasureStringImpl locks it, so
		/// measurements on one provider run one at a time.
		/// </summary>
		private sealed class RTextMetricsProvider : ITextMetricsProvider, IFontNameResolver
		{
			private readonly FontFactory _fonts;
			private readonly Bitmap _bitmap;
			private readonly Graphics _graphics;

			public RTextMetricsProvider()
			{
				_fonts = new FontFactory();
				// The 1x1 bitmap only provides a surface to get a Graphics for measuring, without
				// a window or screen device.
				_bitmap = new Bitmap(1, 1);
				_graphics = Graphics.FromImage(_bitmap);
			}

			public void Dispose()
			{
				// Cached fonts go first, then the Graphics, before the bitmap it was created from.
				_fonts.Dispose();
				_graphics.Dispose();
				_bitmap.Dispose();
			}

			public string GetFontFamily(string fontFamily)
			{
				// CSS generic family names map to fixed Windows families, and the match ignores
				// case.
				if ("monospace".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return FontFamily.GenericMonospace.Name;

				if ("sans-serif".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return FontFamily.GenericSansSerif.Name;

				if ("serif".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return FontFamily.GenericSerif.Name;

				if ("cursive".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return "Monotype Corsiva";

				if ("fantasy".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return "Impact";

				if ("system-ui".Equals(fontFamily, StringComparison.InvariantCultureIgnoreCase))
					return "Tahoma";

				try
				{
					using Font f = new Font(fontFamily, 10, FontStyle.Bold | FontStyle.Italic);
					return f.FontFamily.GetName(0x0409);
				}
				catch
				{
					// Default to input name
					return fontFamily;
				}
			}

			public FontMetrics GetFontMetrics(FontInfo fontInfo)
			{
				// Fonts are cached per FontInfo, so repeated metrics calls reuse the same native
				// Font.
				var font = _fonts.GetFont(fontInfo);
				return new FontMetrics(GetFontLineSpacing(font), GetFontBaseline(font));
			}

			public TextMetrics MeasureString(FontInfo font, string text, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue)
			{
				// A null format falls back to the generic typographic format with trailing spaces
				// measured, so spaces at the end add to the width.
				if (stringFormat == null)
				{
					stringFormat = StringFormatEx.GetGenericTypographic;
					stringFormat.MeasureTrailingSpaces = true;
				}

				// Negative bounds are clamped to 0, which MeasureStringImpl treats as an unbounded
				// width and as no height limit.
				if (boundWidth < 0)
					boundWidth = 0;
				if (boundHeight < 0)
					boundHeight = 0;

				int resultLinesFilled = 0;
				int resultCharsFitted = 0;
				int resultSplitPosition = 0;

				var mappedFont = _fonts.GetFont(font);
				try
				{
					// char trimming doesn't support IsVertical. To avoid clipping text, it needs to convert BoundWidth into BoundHeight.
					string[] lines = null;
					var isCharWrap = stringFormat.WrapMode == WrapMode.CharWrap;
					var stringFormatEx = stringFormat.Clone();
					// With ShrinkToFit and no wrapping, the text is trimmed by character, and only
					// the clone changes, not the caller's format.
					if (stringFormat.ShrinkToFit && stringFormat.WrapMode == WrapMode.NoWrap)
						stringFormatEx.Trimming = StringTrimmingEx.Character;

					if (isCharWrap)
					{
						// ApplyCharWrap always measures horizontally, so for vertical text the
						// available length is the bound height instead of the width.
						stringFormatEx.IsVertical = false;

						var length = stringFormat.IsVertical ? boundHeight : boundWidth;
						Func<string, SizeF, int> charCounter = (s, size) => MeasureStringImpl(mappedFont, s, stringFormatEx, size.Width, size.Height).CharsFitted;
						// The wrap gets a height limit only for top-aligned horizontal text with a
						// positive bound height. Each line counts as the font line spacing plus 20
						// twips (one point).
						lines = ApplyCharWrap(text, charCounter, length, stringFormat.LineAlignment == StringLineAlignmentEx.Near && !stringFormat.IsVertical && boundHeight > 0 ? boundHeight : float.MaxValue, GetFontLineSpacing(mappedFont) + TwipsPerPoint);
					}

					// For CharWrap, the broken lines are joined with CRLF and measured as one
					// block.
					var res = MeasureStringImpl(mappedFont, isCharWrap ? string.Join("\r\n", lines) : text, stringFormatEx, boundWidth, boundHeight);
					resultLinesFilled = res.LinesFilled;
					resultCharsFitted = res.CharsFitted;
					resultSplitPosition = res.FirstSplitPosition;

					var size = new SizeF(res.Width, res.Height);

					if (isCharWrap)
					{
						// For CharWrap, the counts are recomputed against the original text,
						// because the joined lines dropped trimmed spaces and added line breaks.
						// Each filled line is found in the remaining text and skipped together
						// with the whitespace after it. Example: "abc def" wrapped as "abc" and
						// "def" gives 3+1=4 after the first line (the split position) and 7 after
						// the second.
						resultCharsFitted = 0;
						resultSplitPosition = 0;
						var i = 0;
						var currentText = text;
						foreach (var line in lines)
						{
							if (i >= resultLinesFilled)
								break;

							++i;

							if (string.IsNullOrEmpty(line))
								continue;

							var l = line;
							var index = currentText.IndexOf(l, StringComparison.Ordinal);
							if (index < 0)
							{
								l = l.TrimStart();
								index = currentText.IndexOf(l, StringComparison.Ordinal);
								if (index < 0)
									continue;
							}
							var arrowEndIndex = index + l.Length;
							currentText = currentText.Substring(arrowEndIndex);
							var lengthBeforeTrimming = currentText.Length;
							currentText = currentText.TrimStart();
							resultCharsFitted += arrowEndIndex + (lengthBeforeTrimming - currentText.Length);
							if (i == 1)
								resultSplitPosition = resultCharsFitted;
						}
					}

					// The measured size replaces the bounds in the result, with one twip added to
					// the height.
					boundWidth = size.Width;
					boundHeight = size.Height + 1;
				}
				catch (ExternalException e)
				{
					// GDI+ failures arrive as ExternalException and are rethrown as
					// InvalidOperationException with the original as the inner exception.
					throw new InvalidOperationException(e.Message, e);
				}

				int textLength = string.IsNullOrEmpty(text) ? 0 : text.Length;
				// The split position and the count are both capped at the text length.
				resultSplitPosition = Math.Min(textLength, resultSplitPosition);
				// NoWrap text that still spans more than one line is reported as fully fitted
				// unless ShrinkToFit is set.
				int count = resultLinesFilled > 1 && stringFormat.WrapMode == WrapMode.NoWrap && !stringFormat.ShrinkToFit ? textLength : Math.Min(textLength, resultCharsFitted);
				// The text counts as filled when the count reaches its length without trailing
				// spaces, tabs and line breaks.
				var filledAll = count >= text.TrimEnd(' ', '\t', '\n', '\r').Length;
				return new TextMetrics(boundWidth, boundHeight, resultLinesFilled, count, filledAll, resultSplitPosition);
			}

			private TextMetrics MeasureStringImpl(
				Font font,
				string text,
				StringFormatEx stringFormat,
				float boundWidth = float.MaxValue,
				float boundHeight = float.MaxValue)
			{
				int resultLinesFilled = 0;
				float width = 0.0f;
				float height = 0.0f;

				// The shared Graphics stays locked for the whole layout, so concurrent calls on
				// one provider are serialised.
				lock (_graphics)
				using (var cache = new GraphicsCache(_graphics))
				{
					ConvertStringFormatEx(stringFormat, cache.StringFormat);

					var r = CreateRText(text, font, Color.Black, stringFormat);

					// A zero width means no width limit; otherwise twips become inches, so 2880
					// gives 2.
					float formatterWidth = (boundWidth == 0.0f) ? float.MaxValue : boundWidth / TwipsPerInch;

					r.FormatText(cache, formatterWidth);

					var lines = r.GetLines();

					// A layout with no lines yields an empty metric with nothing filled.
					if (lines == null || lines.Count == 0)
						return new TextMetrics(0.0f, 0.0f, 0, 0, false);

					var textLines = lines.Count;
					var lines2 = lines;
					// When the layout ends in blank lines, lines2 is rebuilt from the end: it
					// skips blanks until the first non-blank line and keeps everything before it,
					// so inner blank lines stay.
					if (string.IsNullOrEmpty(lines[lines.Count - 1]) || (lines[lines.Count - 1] != null && string.IsNullOrEmpty(lines[lines.Count - 1].Trim())))
					{
						// remove trailing empty lines
						lines2 = new List<string>(lines.Count);
						for (var i = lines.Count - 1; i >= 0; i--)
						{
							if (lines2.Count == 0 && (string.IsNullOrEmpty(lines[i]) || string.IsNullOrEmpty(lines[i].Trim())))
								continue;
							lines2.Insert(0, lines[i]);
						}
						// With no height limit and only blank lines, the size is zero but all
						// lines and characters count as fitted.
						if (boundHeight <= 0.0f && lines2.Count == 0)
							return new TextMetrics(0.0f, 0.0f, textLines, text.Length, false);
					}

					width = r.m_outputSize.Width * TwipsPerInch;
					height = r.m_outputSize.Height * TwipsPerInch;

					// Fast path: a single non-blank line, or output that fits a positive bound
					// height, counts as fully fitted, with the first line's length as the split
					// position.
					if (lines2.Count == 1 || (boundHeight > 0.0f && height <= boundHeight))
					{
						// Under LineLimit, a single line taller than the bound reports nothing
						// fitted.
						if (stringFormat.LineLimit && (boundHeight > 0.0f && height > boundHeight))
							return new TextMetrics(0.0f, 0.0f, 0, 0, false);

						return new TextMetrics(width, height, textLines, text.Length, true, lines2.Count > 0 ? lines2[0].Length : text.Length);
					}

					resultLinesFilled = 0;
					width = height = 0;
					var sb = string.Empty;
					var n = 0;

					// Otherwise the text is laid out again with one more line each pass, joined by
					// LF, to find how many lines fit.
					for (var i = 0; i < lines.Count; i++)
					{
						var s = lines[i] ?? string.Empty;
						sb += (i == 0 ? string.Empty : "\n") + s;

						r.Text = sb;
						r.FormatText(cache, formatterWidth);

						var w = r.m_outputSize.Width * TwipsPerInch;
						var h = r.m_outputSize.Height * TwipsPerInch;

						// Under LineLimit, a line that would overflow the height is left out.
						// Without LineLimit, the overflowing line still counts and the loop stops
						// after it.
						if (stringFormat.LineLimit && (boundHeight > 0.0f && h > boundHeight)) break;

						width = w;
						height = h;
						++resultLinesFilled;

						// n advances past each line and the CR, LF or CRLF after it, so it stays
						// an index into the original text; for "ab\r\ncd" it is 4 after the first
						// line.
						n += s.Length;
						if (text.Length > n && text[n] == '\r')
							n++;
						if (text.Length > n && text[n] == '\n')
							n++;

						if (boundHeight <= 0.0f || h <= boundHeight) continue;
						break;
					}

					// If every non-blank line fit and the height is unlimited, all lines and the
					// whole text are reported.
					if (resultLinesFilled >= lines2.Count && boundHeight <= 0.0f)
					{
						resultLinesFilled = textLines;
						n = text.Length;
					}

					var filledAll = n >= text.TrimEnd(' ', '\t', '\n', '\r').Length;
					return new TextMetrics(width, height, resultLinesFilled, n, filledAll, lines.Count > 0 ? lines[0].Length : 0);
				}
			}

			private static void ConvertStringFormatEx(StringFormatEx source, StringFormat destination)
			{
				// GDI+ StringAlignment has no justify value, so Justify is sent as Near; the other
				// casts map by numeric value.
				destination.Alignment = (StringAlignment)(source.Alignment == StringAlignmentEx.Justify
					? StringAlignmentEx.Near
					: source.Alignment);

				destination.FormatFlags = GetNativeFlags(source);
				destination.LineAlignment = (StringAlignment)source.LineAlignment;
				destination.Trimming = (System.Drawing.StringTrimming)source.Trimming;
			}

			private static RText CreateRText(string text, Font font, Color textColor, StringFormatEx stringFormat)
			{
				var align = stringFormat.Alignment;
				if (align == StringAlignmentEx.Justify)
					align = StringAlignmentEx.Near;

				// Tab positions, line spacing and character spacing are divided by 1440 to go from
				// twips to inches.
				var r = new RText(
					text,
					font,
					textColor,
					(stringFormat.TabStops ?? Enumerable.Empty<Extensibility.Rendering.Components.TabStop>())
					.Select(x => new RText.TabStop((float)(x.Position / TwipsPerInch), (RText.TabType)(int)x.Type, x.LeadingChar)))
				{
					RightToLeft = stringFormat.IsRightToLeft,
					Alignment = TextAlignFromStringAlign(align),
					TextJustify = ConvertTextJustify(stringFormat.TextJustify),
					LineSpacing = stringFormat.LineSpacing / TwipsPerInch,
					CharacterSpacing = stringFormat.CharacterSpacing / TwipsPerInch,
					VerticalText = stringFormat.IsVertical,
					VertAlignment = StringAlignToVerticalTextAlign(stringFormat.LineAlignment),
					WrapMode = ConvertWrapMode(stringFormat.WrapMode)
				};

				// Kinsoku is turned on only for word wrap.
				r.Kinsoku = r.WrapMode == GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap;

				return r;
			}

			private static TextAlignment TextAlignFromStringAlign(StringAlignmentEx align)
			{
				// Values without a mapping throw here and in the other converters below, instead
				// of falling back to a default.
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
						throw new ArgumentException("Unknown alignment:" + align);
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
						throw new ArgumentException("Unknown alignment value:" + alignment);
				}
			}

			private static GrapeCity.ActiveReports.Document.Section.TextJustify ConvertTextJustify(GrapeCity.ActiveReports.Drawing.TextJustify textJustify)
			{
				switch (textJustify)
				{
					case GrapeCity.ActiveReports.Drawing.TextJustify.Auto:
						return GrapeCity.ActiveReports.Document.Section.TextJustify.Auto;
					case GrapeCity.ActiveReports.Drawing.TextJustify.Distribute:
						return GrapeCity.ActiveReports.Document.Section.TextJustify.Distribute;
					case GrapeCity.ActiveReports.Drawing.TextJustify.DistributeAllLines:
						return GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines;
					default:
						throw new NotSupportedException();
				}
			}

			private static GrapeCity.ActiveReports.Document.Section.WrapMode ConvertWrapMode(GrapeCity.ActiveReports.Drawing.WrapMode wrapMode)
			{
				switch (wrapMode)
				{
					case GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap:
						return GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap;
					case GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap:
						return GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap;
					case GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap:
						return GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap;
					default:
						throw new NotSupportedException();
				}
			}

			private static StringFormatFlags GetNativeFlags(StringFormatEx formatEx)
			{
				var nativeFlags = (StringFormatFlags)0;
				// FitBlackBox is always set, and each other flag follows one property of the
				// format.
				nativeFlags |= StringFormatFlags.FitBlackBox;
				if (formatEx.IsVertical)
					nativeFlags |= StringFormatFlags.DirectionVertical;
				if (formatEx.IsRightToLeft)
					nativeFlags |= StringFormatFlags.DirectionRightToLeft;
				if (formatEx.LineLimit)
					nativeFlags |= StringFormatFlags.LineLimit;
				if (formatEx.NoClip)
					nativeFlags |= StringFormatFlags.NoClip;
				if (formatEx.WrapMode == WrapMode.NoWrap)
					nativeFlags |= StringFormatFlags.NoWrap;
				if (formatEx.MeasureTrailingSpaces)
					nativeFlags |= StringFormatFlags.MeasureTrailingSpaces;

				return nativeFlags;
			}

			private static int GetFontLineSpacing(Font font)
			{
				var fontFamily = font.FontFamily;
				// Converts design units to twips as line spacing over em height, times point size,
				// times 20, rounded up. Spacing 1150, em 1000 and 10pt give 230.
				return (int)Math.Ceiling(fontFamily.GetLineSpacing(font.Style) * font.SizeInPoints * TwipsPerPoint / fontFamily.GetEmHeight(font.Style));
			}

			private static int GetFontBaseline(Font font)
			{
				var fontFamily = font.FontFamily;
				var cellAscent = fontFamily.GetCellAscent(font.Style);
				// Ascent over em height (taken for the Regular style), times point size, times 20,
				// rounded to the nearest value. Ascent 900, em 1000 and 10pt give 180.
				return (int)Math.Round(font.SizeInPoints * cellAscent / fontFamily.GetEmHeight(FontStyle.Regular) * TwipsPerPoint);
			}

			private static string[] ApplyCharWrap(string text, Func<string, SizeF, int> charCounter, float boxWidth, float boxHeight, float fontSize)
			{
				if (string.IsNullOrEmpty(text))
					return new[] { text };

				var boxSize = new SizeF(boxWidth, fontSize);

				// consume all the ending spaces and carriage returns
				// a consume all the following carriage returns
				// do not consume the starting spaces
				// do not consume the middle spaces
				var trimmed = text.TrimEnd().TrimEnd('\r', '\n');
				if (string.IsNullOrEmpty(trimmed))
					return new[] { string.Empty };

				// Splitting on LF alone leaves a CR at the end of each piece, and a piece that is
				// only whitespace or a CR becomes an empty line.
				var splitOnNewLines = trimmed.Split(new[] { '\n' }, StringSplitOptions.None);

				var lines = new List<string>();

				for (var i = 0; i < splitOnNewLines.Length; i++)
				{
					var line = splitOnNewLines[i];

					if (i == splitOnNewLines.Length - 1 && string.IsNullOrEmpty(line))
						break;

					if (string.IsNullOrWhiteSpace(line) || line == "\r")
					{
						lines.Add(string.Empty);
						continue;
					}

					while (!string.IsNullOrEmpty(line))
					{
						// charCounter says how many characters fit in a box one line high. The
						// loop stops when the rest fits or nothing fits, since with no progress it
						// would never end.
						var charsFit = charCounter(line, boxSize);
						if (charsFit >= line.Length || charsFit <= 0)
							break;

						// The fitted piece is stored without trailing whitespace, and the rest is
						// trimmed only at its end, so its leading spaces stay.
						lines.Add(line.Substring(0, charsFit).TrimEnd().TrimEnd('\r', '\n'));
						line = line.Substring(charsFit, line.Length - charsFit).TrimEnd();
						// Wrapping stops once the line count times the line height exceeds
						// boxHeight; at 250 per line and 600 available, it stops after the third
						// line (750).
						if (lines.Count * fontSize > boxHeight)
							break;
					}

					if (!string.IsNullOrEmpty(line))
						lines.Add(line);

					if (lines.Count * fontSize > boxHeight)
						break;
				}

				return lines.ToArray();
			}
		}

		private sealed class FontFactory : IDisposable
		{
			private readonly ConcurrentDictionary<FontInfo, Font> _cache = new ConcurrentDictionary<FontInfo, Font>();
			private bool _disposed;

			public Font GetFont(FontInfo fontInfo)
			{
				if (_disposed)
					throw new InvalidOperationException("The object is disposed.");

				// GetOrAdd may call ToNative more than once for the same key under contention, but
				// only one Font is stored.
				return _cache.GetOrAdd(fontInfo, descriptor => descriptor.ToNative());
			}

			public void Dispose()
			{
				_disposed = true;

				// Keys are copied first, and each font is disposed only after its removal
				// succeeds, so a font is disposed once even if Dispose runs twice.
				foreach (var key in _cache.Keys.ToArray())
				{
					if (!_cache.TryRemove(key, out var font))
						continue;

					font?.Dispose();
				}
			}

			~FontFactory()
			{
				if (_disposed)
					Dispose();
			}
		}
	}
}
