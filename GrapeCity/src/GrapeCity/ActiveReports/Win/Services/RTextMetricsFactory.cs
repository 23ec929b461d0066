using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FontStyle = System.Drawing.FontStyle;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
using VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment;

namespace GrapeCity.ActiveReports.Win.Services
{
	/// <summary>
	/// This class is only for internal use.
	/// </summary>
	/// <exclude/>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class RTextMetricsFactory : IMetricsProvider
	{
		/// <summary>
		/// A point is 1/72 inch, so 20 twips per point and 1440 per inch; for example a 12pt line
		/// is 240 twips.
		/// </summary>
		private const int TwipsPerPoint = 20;
		private const int TwipsPerInch = 1440;

		private RTextMetricsFactory()
		{
			//Assure that the assembly is loaded
			_ = typeof(System.Drawing.Imaging.Metafile).AssemblyQualifiedName;
			//Assure that the GDI drawing assembly is loaded
			_ = typeof(GraphicsCanvasFactory).AssemblyQualifiedName;
		}

		/// <summary>
		/// Creates the ITextMetricsProvider.
		/// </summary>
		/// <returns><see cref="ITextMetricsProvider"/></returns>
		public ITextMetricsProvider CreateMetricsProvider()
		{
			// Each call builds a new provider with its own font cache and 1x1 bitmap, which the
			// caller must dispose.
			return new TextMetricsProvider2();
		}

		/// <summary>
		/// This field is only for internal use.
		/// </summary>
		/// <exclude/>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static readonly IMetricsProvider Instance = new RTextMetricsFactory();

		/// <summary>
		/// Provides text metrics.
		/// </summary>
		/// <exclude/>
		private sealed class TextMetricsProvider2 : ITextMetricsProvider, IDisposable, IFontNameResolver
		{
			private readonly FontCache _fonts;
			private readonly Bitmap _bitmap;
			private readonly Graphics _graphics;

			/// <summary>
			/// Creates a new TextMetricsProvider2.
			/// </summary>
			public TextMetricsProvider2()
			{
				_fonts = new FontCache();
				// A 1x1 bitmap only supplies a Graphics for measuring; nothing is drawn onto it.
				_bitmap = new Bitmap(1, 1);
				_graphics = Graphics.FromImage(_bitmap);
			}

			/// <summary>
			/// Releases all resources used by this instance.
			/// </summary>
			public void Dispose()
			{
				// Fonts go first and then the Graphics before the bitmap it was created from.
				_fonts.Dispose();
				_graphics.Dispose();
				_bitmap.Dispose();
			}

			/// <summary>
			/// Resolves font name by generic font family.
			/// </summary>
			/// <param name="fontFamily">Font family to check</param>
			/// <returns>Name of font.</returns>
			public string GetFontFamily(string fontFamily)
			{
				// Generic names are mapped before the font lookup, so "serif" never reaches the
				// Font constructor.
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

				// The font is built bold italic, and GetName(0x0409) asks for the family name in
				// the US English language id.
				try
				{
					// Looks strange, but it returns English name of the font
					using (var font = new Font(fontFamily, 10, FontStyle.Bold | FontStyle.Italic))
					{
						var desc = font.FontFamily.GetName(0x0409);
						return desc;
					}
				}
				catch
				{
					// A name that cannot make a Font is returned unchanged.
					return fontFamily;
				}
			}

			/// <summary>
			/// Returns the font metrics.
			/// </summary>
			/// <param name="fontInfo"><see cref="FontInfo"/></param>
			/// <returns><see cref="FontMetrics"/></returns>
			public FontMetrics GetFontMetrics(FontInfo fontInfo)
			{
				var font = _fonts.GetFont(fontInfo);
				return new FontMetrics(GetFontLineSpacing(font), GetFontBaseline(font));
			}

			/// <summary>
			/// Provides information of string size. 
			/// </summary>
			/// <param name="font"><see cref="FontInfo"/></param>
			/// <param name="text">Text</param>
			/// <param name="stringFormat"><see cref="StringFormatEx"/></param>
			/// <param name="boundWidth">Width of control</param>
			/// <param name="boundHeight">Height of control</param>
			/// <returns>The <see cref="TextMetrics"/> that is the size of the string.</returns>
			public TextMetrics MeasureString(FontInfo font, string text, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue)
			{
				// Without a format, the shared generic typographic format is used and trailing
				// spaces are measured.
				if (stringFormat == null)
				{
					stringFormat = StringFormatEx.GetGenericTypographic;
					stringFormat.MeasureTrailingSpaces = true;
				}

				// Null text is measured as empty text.
				text = text ?? string.Empty;

				// Negative bounds are clamped to zero; in MeasureStringImpl a zero width means
				// unbounded.
				if (boundWidth < 0)
				{
					boundWidth = 0f;
				}

				if (boundHeight < 0)
				{
					boundHeight = 0f;
				}

				var linesFilled = 0;
				var charsFitted = 0;
				var firstSplitPosition = 0;

				var mappedFont = _fonts.GetFont(font);
				try
				{
					string[] wrappedText = null;
					bool isCharWrap = stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap;
					// The format is cloned so that the ShrinkToFit trimming and the vertical flag
					// changed below affect only this measurement.
					var format = stringFormat.Clone();
					//charwrap with trimming breaks the result.
					if (stringFormat.ShrinkToFit && stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap)
						format.Trimming = StringTrimmingEx.Character;
					if (isCharWrap)
					{
						// Char wrap is computed horizontally, and for vertical text the box height
						// is used as the wrap width.
						format.IsVertical = false;
						float wrapWidth = stringFormat.IsVertical ? boundHeight : boundWidth;

						Func<string, SizeF, int> charCounter = (s, size) => MeasureStringImpl(mappedFont, s, format, size.Width, size.Height).CharsFitted;
						// The height limit applies only to top-aligned horizontal text with a positive
						// height; otherwise wrapping runs to the end. Each line step is the line spacing plus one
						// point (20 twips).
						wrappedText = ApplyCharWrap(
							text,
							charCounter,
							wrapWidth,
							stringFormat.LineAlignment != StringLineAlignmentEx.Near || stringFormat.IsVertical || boundHeight <= 0 ? float.MaxValue : boundHeight,
							GetFontLineSpacing(mappedFont) + TwipsPerPoint);
					}

					// Wrapped lines are rejoined with CRLF, so the measured character counts refer
					// to the joined text, not to the source text.
					var size = MeasureStringImpl(mappedFont, isCharWrap ? string.Join("\r\n", wrappedText) : text, format, boundWidth, boundHeight);

					linesFilled = size.LinesFilled;
					charsFitted = size.CharsFitted;
					firstSplitPosition = size.FirstSplitPosition;

					var sizeF = new SizeF(size.Width, size.Height);
					//If we have used char wrap, then recalculate charsFitted
					if (isCharWrap)
					{
						// Character counts are mapped back to the source text by finding each
						// measured wrapped line in order and adding the whitespace skipped after
						// it.
						charsFitted = 0;
						firstSplitPosition = 0;
						var i = 0;
						var txt = text;

						foreach (var wrpTxt in wrappedText)
						{
							if (i >= linesFilled)
							{
								break;
							}

							i++;

							if (!string.IsNullOrEmpty(wrpTxt))
							{
								var t = wrpTxt;
								var index = txt.IndexOf(t, StringComparison.Ordinal);

								// A wrapped line may have lost leading whitespace, so the search
								// is retried trimmed; a line still not found adds nothing.
								if (index < 0)
								{
									t = t.TrimStart();
									index = txt.IndexOf(t, StringComparison.Ordinal);
									if (index < 0)
									{
										continue;
									}
								}

								var end = index + t.Length;
								txt = txt.Substring(end);
								var len = txt.Length;
								txt = txt.TrimStart();
								charsFitted += end + (len - txt.Length);
								if (i == 1)
								{
									// The first split position is the source offset where the
									// second line starts.
									firstSplitPosition = charsFitted;
								}
							}
						}
					}

					boundWidth = sizeF.Width;
					// To fix missing descenders on 125 and larger scale.
					boundHeight = sizeF.Height + 1;
				}
				catch (System.Runtime.InteropServices.ExternalException ex)
				{
					throw new InvalidOperationException(ex.Message, ex);
				}

				// Null text counts as length 0, also for the TrimEnd below.
				var textLength = string.IsNullOrEmpty(text) ? 0 : text.Length;
				//related to UNBOUNDED
				firstSplitPosition = Math.Min(textLength, firstSplitPosition);
				//related to TABLEOBJ-9
				var lastSplitPosition = linesFilled > 1 && stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap && !stringFormat.ShrinkToFit ? textLength : Math.Min(textLength, charsFitted);
				// The text counts as complete when the split reaches past its trailing whitespace,
				// so unfitted blanks and newlines don't mark it as cut.
				var fullText = lastSplitPosition >= text.TrimEnd(' ', '\t', '\n', '\r').Length;
				return new TextMetrics(boundWidth, boundHeight, linesFilled, lastSplitPosition, fullText, firstSplitPosition);
			}

			private TextMetrics MeasureStringImpl(Font font, string text, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue)
			{
				// The shared Graphics is locked so concurrent measurements don't use it at the
				// same time.
				lock (_graphics)
				{
					using (var cache = new GraphicsCache(_graphics))
					{
						ConvertStringFormatEx(stringFormat, cache.StringFormat);

						var rText = CreateRText(text, font, Color.Black, stringFormat);
						// Bounds arrive in twips and RText works in inches; 2880 twips is 2
						// inches.
						var box = boundWidth == 0 ? float.MaxValue : boundWidth / 1440f;
						rText.FormatText(cache, box);
						IList<string> lines = rText.GetLines();
						if (lines == null || lines.Count == 0)
						{
							return new TextMetrics(0, 0, 0, 0, false);
						}

						var linesFilled = lines.Count;
						var endLines = lines;
						//vertical text contains an additional newline character at its end.
						//It should not be taking into account in measurement, whereas the additional newline in the middle of text should be
						//so in example '\ntest\n\n\n\n\ntest2\n\n\n\n\ntest3\n\n\n\n\ntest4\n\n\n\n' the fourth line should be ignored,
						//but in test4 the first line should be interpreted as it is suppreme for resulting text height
						if (string.IsNullOrEmpty(lines[lines.Count - 1]) ||
							lines[lines.Count - 1] != null && string.IsNullOrEmpty(lines[lines.Count - 1].Trim()))
						{
							// Trailing blank lines are dropped from endLines, but blank lines
							// before the last non-blank one are kept.
							endLines = new List<string>(lines.Count);
							for (int i = lines.Count - 1; i >= 0; i--)
							{
								if (endLines.Count != 0 || (!string.IsNullOrEmpty(lines[i]) && !string.IsNullOrEmpty(lines[i].Trim())))
									endLines.Insert(0, lines[i]);
							}
							if (boundHeight <= 0 && endLines.Count == 0)
								return new TextMetrics(0, 0, linesFilled, text.Length, false);
						}
						var width = rText.m_outputSize.Width * 1440f;
						var height = rText.m_outputSize.Height * 1440f;
						// The whole text is accepted when it is a single line or fits within a
						// positive height.
						if (endLines.Count == 1 || boundHeight > 0 && height <= boundHeight)
						{
							if (stringFormat.LineLimit && boundHeight > 0 && height > boundHeight)
							{
								/*Even if there is lines with text, they all will be cutted by boundary, so we should return empty SizeF*/
								return new TextMetrics(0, 0, 0, 0, false);
							}

							// The first split is the length of the first non-blank trailing line,
							// or the whole text when none exists.
							return new TextMetrics(width, height, linesFilled, text.Length, true, endLines.Count > 0 ? endLines[0].Length : text.Length);
						}

						//calculate lines that fit into the height
						var linesFit = 0;
						width = height = 0;
						var sourceText = string.Empty;
						var charsFitted = 0;
						// Lines are added back one at a time and reformatted so that each measured
						// height includes line spacing.
						for (var i = 0; i < lines.Count; i++)
						{
							var sourceLine = lines[i] ?? string.Empty;
							sourceText += (i == 0 ? string.Empty : "\n") + sourceLine;
							rText.Text = sourceText;
							rText.FormatText(cache, box);

							var sizeWidth = rText.m_outputSize.Width * 1440f;
							var sizeHeight = rText.m_outputSize.Height * 1440f;
							if (stringFormat.LineLimit && boundHeight > 0 && sizeHeight > boundHeight)
							{
								/*Lines that doesn't fit by height, so we cut them.*/
								break;
							}

							width = sizeWidth;
							height = sizeHeight;
							linesFit++;
							charsFitted += sourceLine.Length;
							// The source text's CR and LF after each line are counted, so
							// charsFitted stays an index into the original text.
							if (text.Length > charsFitted && text[charsFitted] == '\r')
							{
								charsFitted++;
							}

							if (text.Length > charsFitted && text[charsFitted] == '\n')
							{
								charsFitted++;
							}

							//means that there are lines which doesn't fit by height boundHeight
							if (boundHeight > 0 && height > boundHeight)
								break;
						}

						// With no height limit, when every non-blank line fit, the full text is
						// reported.
						if (linesFit >= endLines.Count && boundHeight <= 0)
						{
							linesFit = linesFilled;
							charsFitted = text.Length;
						}

						var fullText = charsFitted >= text.TrimEnd(' ', '\t', '\n', '\r').Length;

						return new TextMetrics(width, height, linesFit, charsFitted, fullText, lines.Count > 0 ? lines[0].Length : 0);
					}
				}
			}

			private static void ConvertStringFormatEx(StringFormatEx source, StringFormat destination)
			{
				// GDI StringAlignment has no justify, so justify is measured as near.
				destination.Alignment = (source.Alignment == StringAlignmentEx.Justify) ? (StringAlignment)StringAlignmentEx.Near : (StringAlignment)source.Alignment;
				destination.FormatFlags = GetNativeFlags(source);
				destination.LineAlignment = (StringAlignment)source.LineAlignment;
				destination.Trimming = (StringTrimming)source.Trimming;
			}

			private static RText CreateRText(string text, Font font, Color textColor, StringFormatEx stringFormat)
			{
				StringAlignmentEx align = stringFormat.Alignment;
				if (align == StringAlignmentEx.Justify)
					align = StringAlignmentEx.Near;
				return new RText(text, font, textColor, (stringFormat.TabStops ?? Enumerable.Empty<TabStop>()).Select(x => new RText.TabStop((float)x.Position / TwipsPerInch, (RText.TabType)(byte)x.Type, x.LeadingChar)))
				{
					RightToLeft = stringFormat.IsRightToLeft,
					Alignment = TextAlignFromStringAlign(align),
					TextJustify = ConvertTextJustify(stringFormat.TextJustify),
					LineSpacing = stringFormat.LineSpacing / 1440f,
					CharacterSpacing = stringFormat.CharacterSpacing / 1440f,
					VerticalText = stringFormat.IsVertical,
					VertAlignment = StringAlignToVerticalTextAlign(stringFormat.LineAlignment),
					WrapMode = ConvertWrapMode(stringFormat.WrapMode),
					Kinsoku = stringFormat.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap
				};
			}

			private static TextAlignment TextAlignFromStringAlign(StringAlignmentEx align)
			{
				switch (align)
				{
					case StringAlignmentEx.Near: return TextAlignment.Left;
					case StringAlignmentEx.Far: return TextAlignment.Right;
					case StringAlignmentEx.Center: return TextAlignment.Center;
					case StringAlignmentEx.Justify: return TextAlignment.Justify;
					default:
						throw new ArgumentException("Unknown alignment:" + align.ToString());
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
						throw new ArgumentException("Unknown alignment value:" + alignment.ToString());
				}
			}

			private static GrapeCity.ActiveReports.Document.Section.TextJustify ConvertTextJustify(GrapeCity.ActiveReports.Drawing.TextJustify textJustify)
			{
				switch (textJustify)
				{
					case GrapeCity.ActiveReports.Drawing.TextJustify.Auto: return GrapeCity.ActiveReports.Document.Section.TextJustify.Auto;
					case GrapeCity.ActiveReports.Drawing.TextJustify.Distribute: return GrapeCity.ActiveReports.Document.Section.TextJustify.Distribute;
					case GrapeCity.ActiveReports.Drawing.TextJustify.DistributeAllLines: return GrapeCity.ActiveReports.Document.Section.TextJustify.DistributeAllLines;
					default: throw new NotSupportedException();
				}
			}

			private static GrapeCity.ActiveReports.Document.Section.WrapMode ConvertWrapMode(GrapeCity.ActiveReports.Drawing.WrapMode wrapMode)
			{
				switch (wrapMode)
				{
					case GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap: return GrapeCity.ActiveReports.Document.Section.WrapMode.NoWrap;
					case GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap: return GrapeCity.ActiveReports.Document.Section.WrapMode.CharWrap;
					case GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap: return GrapeCity.ActiveReports.Document.Section.WrapMode.WordWrap;
					default: throw new NotSupportedException();
				}
			}

			private static StringFormatFlags GetNativeFlags(StringFormatEx formatEx)
			{
				var flags = StringFormatFlags.FitBlackBox;
				if (formatEx.IsVertical)
					flags |= StringFormatFlags.DirectionVertical;
				if (formatEx.IsRightToLeft)
					flags |= StringFormatFlags.DirectionRightToLeft;
				if (formatEx.LineLimit)
					flags |= StringFormatFlags.LineLimit;
				if (formatEx.NoClip)
					flags |= StringFormatFlags.NoClip;
				// Word wrap sets the GDI NoWrap flag because RText does the wrapping itself.
				if (formatEx.WrapMode == GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap)
					flags |= StringFormatFlags.NoWrap;
				if (formatEx.MeasureTrailingSpaces)
					flags |= StringFormatFlags.MeasureTrailingSpaces;

				return flags;
			}

			/// <summary>
			/// Gets the line spacing in twips.
			/// </summary>
			/// <param name="font">Font.</param>
			/// <returns>Height of a line in twips.</returns>
			private static int GetFontLineSpacing(Font font)
			{
				// LineSpacing = FontFamily.GetLineSpacing(FontStyle); Height = LineSpacing * FontSize / FontFamily.GetEmHeight(FontStyle);
				// FontSize def. in Points (1/72 of inch), LineSpacing and height in twips (20 twips per point, 1440 per inch).
				return (int)Math.Ceiling(font.FontFamily.GetLineSpacing(font.Style) * font.SizeInPoints * 20f / font.FontFamily.GetEmHeight(font.Style));
			}

			/// <summary>
			/// Gets the font baseline in twips.
			/// </summary>
			/// <param name="font">Font.</param>
			/// <returns>Distance from top to baseline in twips.</returns>
			private static int GetFontBaseline(Font font)
			{
				var fontFamily = font.FontFamily;
				var cellAscent = fontFamily.GetCellAscent(font.Style);
				// The em height is taken from the regular style, while the cell ascent follows the
				// font's own style.
				return (int)Math.Round(font.SizeInPoints * cellAscent / fontFamily.GetEmHeight(FontStyle.Regular) * TwipsPerPoint);
			}

			private static string[] ApplyCharWrap(string text, Func<string, SizeF, int> charCounter, float boxWidth, float boxHeight, float fontSize)
			{
				// Null or empty text comes back as a single item of that same value.
				if (string.IsNullOrEmpty(text))
				{
					return new[] { text };
				}

				var size = new SizeF(boxWidth, fontSize);
				// Trailing whitespace and line breaks are removed first so they create no blank
				// wrapped lines.
				var cleanText = text.TrimEnd().TrimEnd('\r', '\n');
				if (string.IsNullOrEmpty(cleanText))
				{
					return new[] { string.Empty };
				}

				var result = new List<string>();

				var splittedText = cleanText.Split(new[] { '\n' });
				for (int i = 0; i < splittedText.Length; i++)
				{
					var sourceText = splittedText[i];
					//Skip last zero length line.
					if (i == splittedText.Length - 1 && string.IsNullOrEmpty(sourceText))
						break;
					// Blank source lines, including a lone CR from CRLF, are kept as empty lines
					// so line counts stay right.
					if (string.IsNullOrWhiteSpace(sourceText) || sourceText == "\r")
					{
						result.Add(string.Empty);
						continue;
					}

					while (!string.IsNullOrEmpty(sourceText))
					{
						var charsFitted = charCounter(sourceText, size);
						if (charsFitted >= sourceText.Length)
						{
							break;
						}

						// When not even one character fits, the rest of the line is kept whole so
						// the loop cannot run forever.
						if (charsFitted <= 0)
						{
							break;
						}

						result.Add(sourceText.Substring(0, charsFitted).TrimEnd().TrimEnd('\r', '\n'));
						sourceText = sourceText.Substring(charsFitted, sourceText.Length - charsFitted).TrimEnd();
						// Wrapping stops as soon as the lines already exceed the box height,
						// because the rest cannot be shown.
						if (result.Count * fontSize > boxHeight)
						{
							//Text already doesn't fit.
							break;
						}
					}

					if (!string.IsNullOrEmpty(sourceText))
					{
						result.Add(sourceText);
					}

					if (result.Count * fontSize > boxHeight)
					{
						//Text already doesn't fit.
						break;
					}
				}

				return result.ToArray();
			}
		}

		private sealed class FontCache : IDisposable
		{
			private readonly ConcurrentDictionary<FontInfo, Font> _cache = new ConcurrentDictionary<FontInfo, Font>();
			private bool _disposed;

			public Font GetFont(FontInfo fontInfo)
			{
				if (_disposed)
					throw new InvalidOperationException("The object is disposed.");
				// Fonts are built once per FontInfo and are shared until the cache is disposed.
				return _cache.GetOrAdd(fontInfo, descriptor => descriptor.ToNative());
			}

			public void Dispose()
			{
				_disposed = true;
				// Keys are copied first so removing entries while iterating does not disturb the
				// enumeration.
				foreach (var key in _cache.Keys.ToArray())
					if (_cache.TryRemove(key, out var font))
						font?.Dispose();
			}

			~FontCache()
			{
				if (_disposed)
					Dispose();
			}
		}
	}
}
