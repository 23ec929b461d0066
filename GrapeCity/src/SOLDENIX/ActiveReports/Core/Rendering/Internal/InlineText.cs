/*
 * Lays out and paints one run of styled inline text for the formatted-text renderer. The
 * constructor reads the white-space, word-wrap, word-break and text-align values from the computed
 * style into private enums, and these choose how the text is processed, measured and broken.
 * PrepareText collapses or keeps white space, caches the result and measures the minimum and
 * maximum widths that line layout reads. MeasureContent then sizes the box from that prepared
 * text. Split cuts the text at an available width into a head box (out parameter) and a tail box
 * (return value), each a fresh InlineText that copies this box's layout state. Draw computes
 * bounds, paints background color, borders and background image for inline containers, then draws
 * the text.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText;
using System;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents a piece of inline text.
	/// </summary>
	internal class InlineText : LayoutBox2
	{
		/// <summary>
		/// Set from the CSS white-space value in the constructor; it stays Normal (zero) when the
		/// property is missing or empty, and unrecognised values also map to Normal.
		/// </summary>
		private enum WhiteSpace
		{
			/// <summary>
			/// All white space sequences are collapsed to a single space.
			/// Lines wrap as necessary to fill line boxes.
			/// </summary>
			Normal = 0,
			/// <summary>
			/// White space sequences are preserved.
			/// Line boxes are never wrapped as necessary.
			/// </summary>
			Pre = 1,
			/// <summary>
			/// All white space sequences are collapsed to a single space.
			/// Lines do not wrap as necessary to fill line boxes.
			/// </summary>
			NoWrap = 2,
			/// <summary>
			/// White space sequences are preserved.
			/// Lines wrap as necessary to fill line boxes.
			/// </summary>
			PreWrap = 3,
			/// <summary>
			/// White space sequences that contain a newline are collapsed to a single newline.
			/// Lines wrap as necessary to fill line boxes.
			/// </summary>
			PreLine = 4,
		}

		/// <summary>
		/// Set from the CSS word-break value; BreakAll and BreakWord each pick their own measuring
		/// path in Split, and KeepAll turns off the soft-hyphen search there.
		/// </summary>
		private enum WordBreak
		{
			/// <summary>
			/// Associated with the default setting of word-break.
			/// </summary>
			Normal = 0,
			/// <summary>
			/// Block boxes must not form a word-break, even in the case that they contain Chinese or
			/// Japanese text. This value specifies a CJK line-breaking behavior equivalent to 'normal'.
			/// </summary>
			KeepAll = 1,
			/// <summary>
			/// BreakWord is a legacy value.
			/// Specifies a CJK line-breaking behavior equivalent to 'normal'.
			/// </summary>
			BreakWord = 2,
			/// <summary>
			/// Produce line breaks within words if necessary.
			/// </summary>
			BreakAll = 3,
		}

		/// <summary>
		/// Set from the CSS word-wrap value; BreakWord makes Split cut text at any character
		/// instead of at word boundaries.
		/// </summary>
		private enum WordWrap
		{
			/// <summary>
			/// Lines may break only at allowed break points.
			/// </summary>
			Normal = 0,
			/// <summary>
			/// Normally, an unbreakable “word” may not overflow the element's line box.
			/// When BreakWord is set, unbreakable “words” may be
			/// broken (breaking at an arbitrary point if there are no otherwise-acceptable break
			/// points in the line).
			/// </summary>
			BreakWord = 1,
		}

		/// <summary>
		/// Holds one side value per edge, read from a four-entry array in CSS shorthand order (top,
		/// right, bottom, left).
		/// </summary>
		private struct EdgeInsets
		{
			public float Left;

			public float Right;

			public float Top;

			public float Bottom;

			/// <summary>
			/// The array must have at least four entries; index 0 is top, 1 right, 2 bottom, 3
			/// left.
			/// </summary>
			public EdgeInsets(float[] values)
			{
				Left = values[3];
				Right = values[1];
				Top = values[0];
				Bottom = values[2];
			}
		}

		/// <summary>
		/// Width of the whole prepared text on one line (Normal), or a copy of the minimum content
		/// width in the other modes; zero means not yet measured, so PrepareText measures again.
		/// </summary>
		private float _maximumContentWidth;

		/// <summary>
		/// The text range this box was built from; Text reads and transforms it on every access.
		/// </summary>
		private TextContentRange _textRange;

		/// <summary>
		/// Created on first use by InlineStyle; supplies padding and border widths for inline
		/// containers.
		/// </summary>
		private BoxStyle _inlineStyle;

		private WhiteSpace _whiteSpace;

		private WordWrap _wordWrap;

		private WordBreak _wordBreak;

		private TextAlign _textAlign;

		/// <summary>
		/// Width of the first word or first line, measured in PrepareText; zero means not yet
		/// measured.
		/// </summary>
		private float _minimumWidth;

		/// <summary>
		/// Widest unbreakable piece for Normal and PreWrap, or the single measured width for the
		/// other modes.
		/// </summary>
		private float _minimumContentWidth;

		/// <summary>
		/// Cached result of the white-space processing in PrepareText; an empty result is not kept,
		/// so it is processed again on the next call.
		/// </summary>
		private string _preparedText;

		/// <summary>
		/// Represents a piece of inline text.
		/// </summary>
		/// <param name="content">Text content of the box.</param>
		/// <param name="container">Container of the box.</param>
		/// <param name="context">Render context.</param>
		public InlineText(TextContentRange content, ILayoutBox container, RenderContext context)
			: base(content, container, BoxType.Inline, context)
		{
			// Kept so Text can read the raw characters without going through Content.
			_textRange = content;
			ICssStyleDeclaration style = ComputedStyle();
			ExtractBackgroundUrl(style);
			// With no computed style every layout setting keeps its default value.
			if (style != null)
			{
				// Each property below is applied only when it is non-empty; an absent property
				// leaves the field at its default.
				string whiteSpace = style.GetPropertyValue("white-space");
				if (!string.IsNullOrEmpty(whiteSpace))
				{
					switch (whiteSpace)
					{
						case "normal":
							_whiteSpace = WhiteSpace.Normal;
							break;
						case "pre":
							_whiteSpace = WhiteSpace.Pre;
							break;
						case "nowrap":
							_whiteSpace = WhiteSpace.NoWrap;
							break;
						case "pre-wrap":
							_whiteSpace = WhiteSpace.PreWrap;
							break;
						case "pre-line":
							_whiteSpace = WhiteSpace.PreLine;
							break;
						default:
							_whiteSpace = WhiteSpace.Normal;
							break;
					}
				}
				string wordWrap = style.GetPropertyValue("word-wrap");
				if (!string.IsNullOrEmpty(wordWrap))
				{
					switch (wordWrap)
					{
						case "normal":
							_wordWrap = WordWrap.Normal;
							break;
						case "break-word":
							_wordWrap = WordWrap.BreakWord;
							break;
						default:
							_wordWrap = WordWrap.Normal;
							break;
					}
				}
				string wordBreak = style.GetPropertyValue("word-break");
				if (!string.IsNullOrEmpty(wordBreak))
				{
					switch (wordBreak)
					{
						case "normal":
							_wordBreak = WordBreak.Normal;
							break;
						case "keep-all":
							_wordBreak = WordBreak.KeepAll;
							break;
						case "break-word":
							_wordBreak = WordBreak.BreakWord;
							break;
						case "break-all":
							_wordBreak = WordBreak.BreakAll;
							break;
						default:
							_wordBreak = WordBreak.Normal;
							break;
					}
				}
				string textAlign = style.GetPropertyValue("text-align");
				if (!string.IsNullOrEmpty(textAlign))
				{
					switch (textAlign)
					{
						case "left":
							_textAlign = TextAlign.Left;
							break;
						case "right":
							_textAlign = TextAlign.Right;
							break;
						case "center":
							_textAlign = TextAlign.Center;
							break;
						case "justify":
							_textAlign = TextAlign.Justify;
							break;
						case "justify-all":
							_textAlign = TextAlign.JustifyAll;
							break;
						default:
							_textAlign = TextAlign.Left;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Built lazily so the BoxStyle is created only when padding, borders or spacing are
		/// actually needed.
		/// </summary>
		private BoxStyle InlineStyle
		{
			get
			{
				if (_inlineStyle == null)
				{
					_inlineStyle = new BoxStyle(ComputedStyle(), this);
				}
				return _inlineStyle;
			}
		}

		/// <summary>
		/// True only for white-space Normal; nowrap and pre-line also collapse spaces but report
		/// false here.
		/// </summary>
		internal bool CollapsesWhiteSpace => _whiteSpace == WhiteSpace.Normal;

		/// <summary>
		/// Gets the text value.
		/// </summary>
		public string Text
		{
			get
			{
				// The transform is applied on every read and is not cached.
				string textTransform = ComputedStyle().GetPropertyValue("text-transform");
				switch (textTransform)
				{
					// Only the first character of the whole range is upper-cased, not the first
					// letter of each word; for "hello world" the result is "Hello world".
					case "capitalize":
						if (_textRange.TextLength == 1)
						{
							return _textRange.Text.ToUpper();
						}
						if (_textRange.TextLength > 1)
						{
							return _textRange.Text.Substring(0, 1).ToUpper() + _textRange.Text.Substring(1);
						}
						// An empty range falls through and returns the untransformed text.
						break;
					case "uppercase":
						return _textRange.Text.ToUpper();
					case "lowercase":
						return _textRange.Text.ToLower();
				}
				return _textRange.Text;
			}
		}

		public override float MinimumWidth => _minimumWidth;

		public override float MinimumContentWidth => _minimumContentWidth;

		public override float MaximumContentWidth => _maximumContentWidth;

		/// <summary>
		/// Applies white-space processing without line-start handling, caches the result, and fills
		/// the three width fields once a font is given; the returned string is what MeasureContent
		/// sizes. Widths are measured only while they are still zero and the font is not null, so
		/// later calls reuse them.
		/// </summary>
		internal string PrepareText(FontInfo font)
		{
			switch (_whiteSpace)
			{
				case WhiteSpace.Normal:
				default:
					{
						if (string.IsNullOrEmpty(_preparedText))
						{
							_preparedText = BackgroundParser.ApplyWhiteSpaceNormal(Text, false);
						}
						string firstWord = _preparedText;
						string fullText = firstWord;
						bool hasBreak;
						// A break at index 0 means the text starts with a break, so a single space
						// stands in as the first word to give it a non-zero width.
						int breakIndex = BackgroundParser.GetFirstWordLength(firstWord, out hasBreak);
						if (breakIndex >= 0 && breakIndex < firstWord.Length)
						{
							if (breakIndex == 0)
							{
								firstWord = " ";
							}
							else
							{
								firstWord = firstWord.Substring(0, breakIndex);
							}
						}
						// Minimum width is the first word alone; minimum content width is the
						// widest word over the whole text, so a line can never be narrower than
						// that word.
						if (_minimumContentWidth == 0f && font != null)
						{
							TextMetrics metrics = RenderContext.MetricsProvider.MeasureString(font, firstWord, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
							_minimumWidth = metrics.Width;
							_minimumContentWidth = BackgroundParser.GetMaxWordWidth(RenderContext.MetricsProvider, fullText, font);
						}
						// Maximum content width is the whole text on one line, measured without
						// wrapping.
						if (_maximumContentWidth == 0f && font != null)
						{
							TextMetrics metrics = RenderContext.MetricsProvider.MeasureString(font, fullText, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
							_maximumContentWidth = metrics.Width;
						}
						return fullText;
					}
				case WhiteSpace.Pre:
					{
						if (string.IsNullOrEmpty(_preparedText))
						{
							_preparedText = BackgroundParser.ApplyWhiteSpacePre(Text, false);
						}
						// Pre returns only the text up to the first line break, so MeasureContent
						// sizes just that first line.
						string firstLine = _preparedText;
						int lineBreakIndex = BackgroundParser.NextLineBreakPosition(0, firstLine);
						if (lineBreakIndex >= 0 && lineBreakIndex <= firstLine.Length)
						{
							firstLine = firstLine.Substring(0, lineBreakIndex);
							if (lineBreakIndex == 0)
							{
								firstLine = " ";
							}
						}
						else if (lineBreakIndex < 0)
						{
							// With no line break found, a paragraph break is used instead; if
							// neither exists the whole text is the first line.
							lineBreakIndex = BackgroundParser.NextParagraphPosition(0, firstLine);
							if (lineBreakIndex >= 0)
							{
								firstLine = firstLine.Substring(0, lineBreakIndex);
								if (lineBreakIndex == 0)
								{
									firstLine = " ";
								}
							}
						}
						if (_minimumContentWidth == 0f && font != null)
						{
							TextMetrics metrics = RenderContext.MetricsProvider.MeasureString(font, firstLine, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
							_minimumWidth = metrics.Width;
							// In pre mode the minimum content width holds the measured width of
							// the first line, and the maximum content width is copied from it.
							_minimumContentWidth = metrics.Width;
						}
						if (_maximumContentWidth == 0f && font != null)
						{
							// The maximum is copied from the minimum, because a preformatted line
							// cannot shrink or grow by wrapping.
							_maximumContentWidth = _minimumContentWidth;
						}
						return firstLine;
					}
				case WhiteSpace.NoWrap:
					{
						if (string.IsNullOrEmpty(_preparedText))
						{
							_preparedText = BackgroundParser.ApplyWhiteSpaceNoWrap(Text, false);
						}
						// NoWrap measures the whole processed text once, so all three widths are
						// equal.
						string measuredText = _preparedText;
						string fullText = measuredText;
						if (_minimumContentWidth == 0f && font != null)
						{
							TextMetrics metrics = RenderContext.MetricsProvider.MeasureString(font, measuredText, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
							_minimumWidth = metrics.Width;
							_minimumContentWidth = _minimumWidth;
						}
						if (_maximumContentWidth == 0f && font != null)
						{
							_maximumContentWidth = _minimumContentWidth;
						}
						return fullText;
					}
				case WhiteSpace.PreWrap:
					{
						if (string.IsNullOrEmpty(_preparedText))
						{
							_preparedText = BackgroundParser.ApplyWhiteSpacePreWrap(Text, false);
						}
						string firstPart = _preparedText;
						string fullText = firstPart;
						// Finds the nearest hard break, falling back to a paragraph break, then
						// compares it with the first word break to see which comes first.
						int lineBreakIndex = BackgroundParser.NextLineBreakPosition(0, firstPart);
						if (lineBreakIndex < 0)
						{
							lineBreakIndex = BackgroundParser.NextParagraphPosition(0, firstPart);
						}
						int breakIndex = BackgroundParser.GetFirstWordLength(firstPart, out bool hasBreak);
						// Example: if the first word ends at index 2 with a break and the line
						// break is at index 5, the word break is earlier, so firstPart becomes the
						// first two characters and fullText is left whole.
						bool useLineBreak = true;
						if (lineBreakIndex == -1)
						{
							if (hasBreak)
							{
								useLineBreak = false;
							}
						}
						else if (hasBreak && breakIndex < lineBreakIndex)
						{
							useLineBreak = false;
						}
						if (useLineBreak)
						{
							if (lineBreakIndex >= 0 && lineBreakIndex <= firstPart.Length)
							{
								if (lineBreakIndex == 0)
								{
									firstPart = " ";
								}
								else
								{
									// When the line break wins, fullText is cut too, so the
									// returned text and the widest-word measure only cover the
									// first line.
									firstPart = firstPart.Substring(0, lineBreakIndex);
									fullText = firstPart;
								}
							}
						}
						else if (breakIndex >= 0 && breakIndex < firstPart.Length)
						{
							if (breakIndex == 0)
							{
								firstPart = " ";
							}
							else
							{
								firstPart = firstPart.Substring(0, breakIndex);
							}
						}
						if (_minimumContentWidth == 0f && font != null)
						{
							TextMetrics metrics = RenderContext.MetricsProvider.MeasureString(font, firstPart, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
							_minimumWidth = metrics.Width;
							// The widest word is measured over fullText, which may already be cut
							// at the first line break.
							_minimumContentWidth = BackgroundParser.GetMaxWordWidth(RenderContext.MetricsProvider, fullText, font);
						}
						if (_maximumContentWidth == 0f && font != null)
						{
							// PreWrap never reports a wider maximum than its widest word.
							_maximumContentWidth = _minimumContentWidth;
						}
						return fullText;
					}
				case WhiteSpace.PreLine:
					{
						if (string.IsNullOrEmpty(_preparedText))
						{
							_preparedText = BackgroundParser.ApplyWhiteSpacePreLine(Text, false);
						}
						// PreLine measures its whole processed text as one piece and makes all
						// three widths equal.
						string measuredText = _preparedText;
						string fullText = measuredText;
						if (_minimumContentWidth == 0f && font != null)
						{
							TextMetrics metrics = RenderContext.MetricsProvider.MeasureString(font, measuredText, StringFormatEx.GetGenericTypographic, float.MaxValue, float.MaxValue);
							_minimumWidth = metrics.Width;
							_minimumContentWidth = _minimumWidth;
						}
						if (_maximumContentWidth == 0f && font != null)
						{
							_maximumContentWidth = _minimumContentWidth;
						}
						return fullText;
					}
			}
		}

		/// <summary>
		/// Returns the tail box that did not fit, or null, and puts the part that fits in head;
		/// success is false only when the text could not be broken and the box is not at line
		/// start. Both new boxes copy this box's layout state and run PrepareText before they are
		/// returned.
		/// </summary>
		public override LayoutBox2 Split(float width, FontInfo font, bool lineStart, out bool success, out LayoutBox2 head)
		{
			head = null;
			success = true;
			if (Container is LayoutBox2)
			{
				// Inside an inline container the right border (index 1 of the border array) is
				// taken from the available width before breaking.
				if (((LayoutBox2)Container).BoxType == BoxType.Inline)
				{
					width -= InlineStyle.borderWidths[1];
				}
			}
			// Processing is redone here with the lineStart flag, unlike the cached text in
			// PrepareText, which always passes false.
			string text = GetProcessedText(lineStart);
			string tailText = string.Empty;
			switch (_whiteSpace)
			{
				case WhiteSpace.Pre:
					{
						int lineBreakIndex = BackgroundParser.NextLineBreakPosition(0, text);
						if (lineBreakIndex >= 0 && lineBreakIndex <= text.Length)
						{
							// The tail starts two characters after a line break position, and in
							// the paragraph case below one character after it.
							if (text.Length > lineBreakIndex + 2)
							{
								tailText = text.Substring(lineBreakIndex + 2);
							}
							text = text.Substring(0, lineBreakIndex);
							if (lineBreakIndex == 0)
							{
								text = " ";
							}
						}
						else
						{
							// Reached only when the break index lies past the end of the text; the
							// whole text stays in the head.
							if (lineBreakIndex >= 0)
							{
								break;
							}
							lineBreakIndex = BackgroundParser.NextParagraphPosition(0, text);
							if (lineBreakIndex >= 0)
							{
								if (text.Length > lineBreakIndex + 1)
								{
									tailText = text.Substring(lineBreakIndex + 1);
								}
								text = text.Substring(0, lineBreakIndex);
								if (lineBreakIndex == 0)
								{
									text = " ";
								}
							}
						}
						break;
					}
				// NoWrap text is never split, so the whole text goes to the head and no tail is
				// made.
				case WhiteSpace.NoWrap:
					break;
				default:
					{
						bool flag = false;
						int position;
						// Character wrapping lets the cut fall anywhere; FirstSplitPosition is
						// turned into the index of the last head character, for example 5 becomes
						// 4 so the head keeps five characters, and values of 1 or less mean no
						// split.
						if (_wordWrap == WordWrap.BreakWord || _wordBreak == WordBreak.BreakAll)
						{
							TextMetrics charWrapMetrics = BackgroundParser.MeasureTextWithWrapMode(RenderContext.MetricsProvider, text, font, width, float.MaxValue, WrapMode.CharWrap);
							position = ((charWrapMetrics.FirstSplitPosition > 1) ? (charWrapMetrics.FirstSplitPosition - 1) : (-1));
							flag = true;
						}
						else if (_wordBreak == WordBreak.BreakWord)
						{
							// Same conversion as above but with word wrapping, so the cut falls at
							// a word boundary.
							TextMetrics wordWrapMetrics = BackgroundParser.MeasureTextWithWrapMode(RenderContext.MetricsProvider, text, font, width, float.MaxValue, WrapMode.WordWrap);
							position = ((wordWrapMetrics.FirstSplitPosition > 1) ? (wordWrapMetrics.FirstSplitPosition - 1) : (-1));
							flag = true;
						}
						else
						{
							// The default path finds a word boundary and may change text; flag
							// reports whether a usable break was found.
							position = BackgroundParser.FindSplitPosition(RenderContext.MetricsProvider, ref text, width, font, lineStart, out flag);
							if (position > -1 && _wordBreak != WordBreak.KeepAll)
							{
								// When a soft hyphen lies between the word split and the character
								// split, the head is extended to it and a visible hyphen is added.
								TextMetrics charWrapMetrics = BackgroundParser.MeasureTextWithWrapMode(RenderContext.MetricsProvider, text, font, width, float.MaxValue, WrapMode.CharWrap);
								int charSplitPosition = ((charWrapMetrics.FirstSplitPosition > 1) ? (charWrapMetrics.FirstSplitPosition - 1) : (-1));
								if (position < charSplitPosition)
								{
									int hyphenIndex = BackgroundParser.IndexOfSoftHyphen(text.Substring(position, charSplitPosition - position));
									if (hyphenIndex > -1)
									{
										// Example: word split at 3, character split at 10, soft
										// hyphen at offset 2 of that stretch; position becomes 6,
										// "-" is inserted at index 6, and the head ends with that
										// hyphen.
										position = position + hyphenIndex + 1;
										text = text.Insert(position, "-");
									}
								}
							}
						}

						if (position >= 0 && position < text.Length)
						{
							// Characters after the split that BackgroundParser.IsSpaceChar accepts are
							// skipped so the tail does not start with them; the head keeps text up
							// to and including position.
							int skipped = 1;
							for (; position + skipped < text.Length && BackgroundParser.IsSpaceChar(text[position + skipped]); skipped++)
							{
							}
							if (text.Length > position + skipped)
							{
								// When no usable break was reported, the tail holds the whole text
								// rather than the remainder.
								tailText = (flag ? text.Substring(position + skipped) : text);
							}
							text = text.Substring(0, position + 1);
						}
						else if (!flag)
						{
							// Nothing fits; at the start of a line the first word is still placed
							// even though it overflows, so layout can always make progress.
							if (lineStart)
							{
								int breakIndex = BackgroundParser.GetFirstWordLength(text, out flag);
								if (flag)
								{
									if (text.Length > breakIndex)
									{
										// Spaces after the first word are trimmed from the tail so
										// the next line does not start with them.
										tailText = text.Substring(breakIndex).TrimStart();
										if (breakIndex > 0)
										{
											text = text.Substring(0, breakIndex);
										}
									}
									if (breakIndex == 0)
									{
										text = " ";
									}
								}
								success = true;
							}
							else
							{
								// Not at line start, so the caller is told the box does not fit
								// here and gets no head and no tail.
								success = false;
							}
						}
						break;
					}
			}
			if (!string.IsNullOrEmpty(text))
			{
				// The head is a new box over an unbound copy of the chosen text, tied to the same
				// element and container.
				UnboundTextContentRange headRange = new UnboundTextContentRange(text, 0, text.Length, Content.Element);
				head = LayoutBox2.Create(headRange, Container, RenderContext);
				BackgroundParser.CopyLayoutState(head as InlineText, this);
				((InlineText)head).PrepareText(font);
			}
			if (!string.IsNullOrEmpty(tailText))
			{
				// head is dereferenced here, so tailText must only be non-empty when text is
				// non-empty too.
				head.IsFlagTwo = false;
				LayoutBox2 tail = LayoutBox2.Create(new UnboundTextContentRange(tailText, 0, tailText.Length, Content.Element), Container, RenderContext);
				BackgroundParser.CopyLayoutState(tail as InlineText, this);
				// The tail loses the top-left spacing that MeasureContent adds, and the head above
				// loses the bottom-right spacing, so only the outer ends of the split text carry
				// padding and border widths.
				tail.IsFlagOne = false;
				((InlineText)tail).PrepareText(font);
				return tail;
			}
			return null;
		}

		/// <summary>
		/// Applies the white-space mode to the current Text with the given lineStart flag; the
		/// result is not cached.
		/// </summary>
		private string GetProcessedText(bool lineStart)
		{
			string result = string.Empty;
			switch (_whiteSpace)
			{
				case WhiteSpace.Pre:
					result = BackgroundParser.ApplyWhiteSpacePre(Text, lineStart);
					break;
				case WhiteSpace.NoWrap:
					result = BackgroundParser.ApplyWhiteSpaceNoWrap(Text, lineStart);
					break;
				case WhiteSpace.PreWrap:
					result = BackgroundParser.ApplyWhiteSpacePreWrap(Text, lineStart);
					break;
				case WhiteSpace.PreLine:
					result = BackgroundParser.ApplyWhiteSpacePreLine(Text, lineStart);
					break;
				default:
					result = BackgroundParser.ApplyWhiteSpaceNormal(Text, lineStart);
					break;
			}
			return result;
		}

		/// <summary>
		/// Resolves the font, fills the width caches through PrepareText, sizes the prepared string
		/// and records the font baseline.
		/// </summary>
		protected override SizeF MeasureContent(SizeF availableSize)
		{
			ICssStyleDeclaration style = ComputedStyle();
			FontInfo font = RenderContext.Resources.GetFontForStyle(style, Content.Element, PseudoContext, RenderContext.MetricsProvider as IFontNameResolver, RenderContext.DefaultFont);
			string text = PrepareText(font);
			SizeF size = BackgroundParser.CalcStringSize(RenderContext.MetricsProvider, text, font);
			Baseline = RenderContext.MetricsProvider.GetFontMetrics(font).BaseLine;
			if (BoxType == BoxType.Inline)
			{
				if (Container is LayoutBox2 container && container.BoxType == BoxType.Inline)
				{
					// Inside an inline container, top-left spacing is added when IsFlagOne is set
					// and bottom-right spacing when IsFlagTwo is set; only widths are added,
					// heights are unchanged.
					if (IsFlagOne)
					{
						SizeF leading = HtmlBox.SumTopLeftSpacing(InlineStyle);
						size.Width += leading.Width;
					}
					if (IsFlagTwo)
					{
						SizeF trailing = HtmlBox.SumBottomRightSpacing(InlineStyle);
						size.Width += trailing.Width;
					}
				}
			}
			SetSize(size);
			return Size;
		}

		/// <summary>
		/// Lets callers outside the class set the size directly, bypassing MeasureContent.
		/// </summary>
		internal void ApplySize(SizeF size)
		{
			SetSize(size);
		}

		/// <summary>
		/// Produces the background rectangle and the text rectangle; both start as the box
		/// rectangle centred vertically in the line height.
		/// </summary>
		private void CalculateBounds(ICssStyleDeclaration style, out RectangleF backgroundBounds, out RectangleF textBounds)
		{
			float offset = 0f;
			float lineHeight = LineBox.DetermineLineHeight(style, Content.Element, PseudoContext);
			if (lineHeight > Size.Height)
			{
				// Example: line height 20 and box height 14 give an offset of 3, so the box sits 3
				// units below the line top.
				offset = (lineHeight - Size.Height) / 2f;
			}
			RectangleF rectangleF = new RectangleF(Location.X, Location.Y + offset, Size.Width, Size.Height);
			backgroundBounds = new RectangleF(rectangleF.X, rectangleF.Y, Size.Width, Size.Height);
			textBounds = backgroundBounds;
			// Only inline containers adjust for padding and borders; for others both rectangles
			// stay equal.
			if (((LayoutBox2)Container).BoxType != BoxType.Inline)
			{
				return;
			}
			EdgeInsets padding = new EdgeInsets(InlineStyle.paddings);
			EdgeInsets border = new EdgeInsets(InlineStyle.borderWidths);
			// The background grows upward by the top padding and downward by the bottom padding so
			// it covers the padded area.
			backgroundBounds.Y -= padding.Top;
			backgroundBounds.Height += padding.Top + padding.Bottom;
			// The left inset is taken when IsVisible and IsFlagOne are set, or when IsVisible is
			// off and IsFlagTwo is set, so the two flags swap sides when IsVisible is false.
			if ((IsVisible && IsFlagOne) || (!IsVisible && IsFlagTwo))
			{
				textBounds.X += padding.Left + border.Left;
				textBounds.Width -= padding.Left + border.Left;
			}
			if ((IsVisible && IsFlagTwo) || (!IsVisible && IsFlagOne))
			{
				textBounds.Width -= padding.Right + border.Right;
			}
		}

		/// <inheritdoc />
		public override void Draw(GraphicsRenderContext graphics, IBoxStatusHolder holder)
		{
			ICssStyleDeclaration style = ComputedStyle();
			if (style == null)
			{
				return;
			}
			FontInfo font = RenderContext.Resources.GetFontForStyle(style, Content.Element, PseudoContext, RenderContext.MetricsProvider as IFontNameResolver, RenderContext.DefaultFont);
			string direction = style.GetPropertyValue("direction");
			// Painting order matters: background color, then borders and image, then text, so the
			// text is drawn on top.
			CalculateBounds(style, out var backgroundBounds, out var textBounds);
			DrawBackgroundColor(graphics.Canvas, style, backgroundBounds);
			if (BoxType == BoxType.Inline && Container is LayoutBox2 container)
			{
				DrawBorders(graphics, backgroundBounds, container);
				DrawBackgroundImage(graphics, style, backgroundBounds);
			}
			DrawText(graphics, holder, style, font, direction, textBounds);
		}

		/// <summary>
		/// Draws the transformed Text, not the prepared string, after registering a hyperlink area
		/// when the container is a link box.
		/// </summary>
		private void DrawText(GraphicsRenderContext graphics, IBoxStatusHolder holder, ICssStyleDeclaration style, FontInfo font, string direction, RectangleF bounds)
		{
			string text = Text;
			if (RenderContext.MetricsProvider == null || string.IsNullOrEmpty(text))
			{
				return;
			}
			if (graphics.Canvas is IReportDrawingCanvas reportCanvas && Container is LinkBox link)
			{
				reportCanvas.RenderAction(new SimpleHyperLinkAction(link.Href), bounds, holder.CurrentPageNumber);
			}
			StringFormatEx stringFormatEx = StringFormatEx.GetGenericTypographic;
			stringFormatEx.IsRightToLeft = direction.Equals("RTL", StringComparison.InvariantCultureIgnoreCase);
			// Only left, right and center are mapped directly; justify is applied only for
			// white-space Normal, otherwise the generic typographic alignment is left as it is.
			if (_textAlign == TextAlign.Center)
			{
				stringFormatEx.Alignment = StringAlignmentEx.Center;
			}
			else if (_textAlign == TextAlign.Left)
			{
				stringFormatEx.Alignment = StringAlignmentEx.Near;
			}
			else if (_textAlign == TextAlign.Right)
			{
				stringFormatEx.Alignment = StringAlignmentEx.Far;
			}
			else if ((_textAlign == TextAlign.Justify || _textAlign == TextAlign.JustifyAll) && _whiteSpace == WhiteSpace.Normal)
			{
				stringFormatEx.Alignment = StringAlignmentEx.Justify;
				stringFormatEx.TextJustify = TextJustify.DistributeAllLines;
			}
			ICssValue prop = FindColorValue(style, "color", false);
			// A missing color value falls back to transparent, which draws nothing visible.
			Color color = ((prop == null) ? Color.Transparent : HtmlBox.GetColor(prop));
			using (BrushEx brushEx = graphics.Canvas.CreateSolidBrush(color))
			{
				graphics.Canvas.DrawString(text, font, brushEx, bounds, stringFormatEx);
			}
		}

		/// <summary>
		/// Paints the image only when the box has a background URL, using the background-repeat
		/// value of the style.
		/// </summary>
		private void DrawBackgroundImage(GraphicsRenderContext graphics, ICssStyleDeclaration style, RectangleF bounds)
		{
			if (!string.IsNullOrEmpty(BackgroundImageUrl))
			{
				IImageLocatorService imagesRepository = RenderContext.ImageService;
				BackgroundRepeatOption repeat = BackgroundParser.ParseBackgroundRepeat(style.GetPropertyCssValue("background-repeat").CssText);
				RenderHelpers2.FillBackground(BorderPainter.GetImage(imagesRepository, BackgroundImageUrl), graphics.Canvas, bounds, repeat, null, null);
			}
		}

		/// <summary>
		/// Borders are drawn only for inline containers; the renderer gets the visibility and both
		/// flags so it can choose which sides to draw.
		/// </summary>
		private void DrawBorders(GraphicsRenderContext graphics, RectangleF bounds, LayoutBox2 container)
		{
			if (container.BoxType == BoxType.Inline)
			{
				BorderRenderer2 borderRenderer = new BorderRenderer2(InlineStyle, bounds, graphics.Canvas, IsVisible, IsFlagOne, IsFlagTwo);
				borderRenderer.ProcessDrawBorders();
			}
		}

		private void DrawBackgroundColor(IDrawingCanvas canvas, ICssStyleDeclaration style, RectangleF bounds)
		{
			ICssValue prop = FindColorValue(style, "background-color", true);
			Color color = ((prop == null) ? Color.Transparent : HtmlBox.GetColor(prop));
			// Fills only when the alpha is not zero, since Color.Transparent has alpha 0.
			if (color.A != Color.Transparent.A)
			{
				using (BrushEx brushEx = canvas.CreateSolidBrush(color))
				{
					canvas.FillRectangle(brushEx, bounds);
				}
			}
		}

		/// <summary>
		/// Walks up the element's ancestors until one has a usable color: non-empty, and with
		/// non-zero alpha when requireOpaque is set. Returns null when the chain ends or when an
		/// InvalidOperationException is thrown.
		/// </summary>
		private ICssValue FindColorValue(ICssStyleDeclaration style, string propertyName, bool requireOpaque)
		{
			XmlNode xmlNode = Content.Element;
			do
			{
				try
				{
					ICssValue propertyCssValue = style.GetPropertyCssValue(propertyName);
					Color color = HtmlBox.GetColor(propertyCssValue);
					if (!color.IsEmpty && (!requireOpaque || color.A > 0))
					{
						return propertyCssValue;
					}
					// Moving to the parent and resolving its style; a null parent gives a null
					// style, which ends the loop.
					xmlNode = GetParentNode(xmlNode);
					style = ResolveStyle(xmlNode);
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
		/// Returns null when the node has no styled element, which stops the ancestor walk in
		/// FindColorValue.
		/// </summary>
		private static XmlNode GetParentNode(XmlNode node)
		{
			StyledElement styledElement = StyleResolver.DetermineStyledElement(node);
			if (styledElement == null)
			{
				return null;
			}
			return styledElement.ParentNode;
		}

		private static ICssStyleDeclaration ResolveStyle(XmlNode node)
		{
			if (node == null)
			{
				return null;
			}
			return StyleResolver.ResolveStyle(node, PseudoSelectors.None, true);
		}

		/// <inheritdoc/>
		public override void FillInteractivityMap(IHasActionsMap map, ILayoutArea area, PointF offset)
		{
			base.FillInteractivityMap(map, area, offset);
			// The interactive area uses the text rectangle moved by the given offset, so it
			// excludes padding and border insets.
			CalculateBounds(ComputedStyle(), out var _, out var textBounds);
			RectangleF rectangle = new RectangleF(textBounds.Location.X + offset.X, textBounds.Location.Y + offset.Y, textBounds.Width, textBounds.Height);
			AddInteractivityArea(map, area, rectangle);
		}

		/// <summary>
		/// Asks for a break after this box when the raw text is empty or when white-space
		/// processing for this line position leaves nothing.
		/// </summary>
		internal override bool ShouldBreakAfter(bool lineStart)
		{
			if (string.IsNullOrEmpty(Text))
			{
				return true;
			}
			if (string.IsNullOrEmpty(GetProcessedText(lineStart)))
			{
				return true;
			}
			return false;
		}
	}
}
