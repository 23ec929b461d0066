/*
 * Builds and paints the marker of one list item (a bullet, number, letter or roman numeral) as an
 * inline layout box. The constructor turns the list style, item index and item count into text
 * content through GetMarkerContent. MeasureContent and GetTextSize each measure that text once and
 * cache the result in their own field. Draw paints the text using the container's margins and,
 * when visible, shifts it left by the width cached by GetTextSize, so GetTextSize must run before
 * Draw or that shift is zero. ParseListStyleType maps CSS keywords to the enum, and RomanNumerals
 * supplies the roman forms.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using System;
using System.Drawing;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ListItemBox2 : LayoutBox2
	{
		/// <summary>
		/// Converts CSS pixel margins into layout units: a margin-left of 10px becomes 150.
		/// </summary>
		private const float TwipsPerPx = 15f;

		private readonly ListStyleType _listStyleType;
		/// <summary>
		/// Measured box size, with the width possibly widened by the parent; Empty means not
		/// measured yet.
		/// </summary>
		private SizeF _markerSize = SizeF.Empty;
		/// <summary>
		/// Plain text size of the marker, filled only by GetTextSize; until then its width is 0 and
		/// Draw applies no left shift.
		/// </summary>
		private SizeF _markerSizeWithoutPadding = SizeF.Empty;

		/// <summary>
		/// The marker content is built in a static helper because it must exist before the base
		/// constructor runs.
		/// </summary>
		public ListItemBox2(ILayoutBox container, ListStyleType listStyleType, int index, int count,
			XmlNode element, RenderContext context)
			: base(GetMarkerContent(listStyleType, index, count, element), container, BoxType.Inline, context)
		{
			_listStyleType = listStyleType;
		}

		protected override SizeF MeasureContent(SizeF availableSize)
		{
			// Measures once and returns the cache afterwards; a result that is still Empty (no
			// text and no parent width) is measured again on the next call.
			if (_markerSize.IsEmpty)
			{
				var font = Context.Resources.GetFontForStyle(
					ComputedStyle(), Content.Element, PseudoSelectors.None, Context.MetricsProvider as IFontNameResolver, Context.DefaultFont);
				var probableContainerWidth = ListItemBox.GetMaxMarkerWidth(Container.Parent);
				var size = SizeF.Empty;
				if (Content is TextContent content)
				{
					size = TextLayoutHelper.CalcStringSize(Context.MetricsProvider, content.Text, font).ToSize();
					Baseline = Context.MetricsProvider.GetFontMetrics(font).BaseLine;
				}

				// A positive maximum marker width from the parent replaces only the width; the
				// height still comes from the text.
				if (probableContainerWidth > 0)
				{
					size.Width = probableContainerWidth;
				}

				_markerSize = size;
			}

			return _markerSize;
		}

		public override void Draw(GraphicsRenderContext context, IBoxStatusTracker content)
		{
			var brushColor = Color.Black;
			string direction = string.Empty;
			var style = ComputedStyle();
			if (style != null)
			{
				var val = style.GetPropertyCssValue("color");

				if (val != null)
				{
					brushColor = BlockBox.ParseCssColor(val);
					// A colour whose alpha is 0 would draw nothing, so it falls back to black.
					if (brushColor.A == Color.Transparent.A)
					{
						brushColor = Color.Black;
					}
				}
				direction = style.GetPropertyValue("direction");
			}

			var fontInfo = Context.Resources.GetFontForStyle(
				ComputedStyle(), Content.Element, PseudoSelectors.None, Context.MetricsProvider as IFontNameResolver,
				Context.DefaultFont);

			if (_listStyleType != ListStyleType.None && Content is TextContent textContent)
			{
				float offset = 0f;

				float lineHeight = LineBox.DetermineLineHeight(style, Content.Element,
					PseudoState);

				// Centres the marker vertically in the line: a line height of 300 and a box height
				// of 200 give an offset of 50.
				if (lineHeight > Size.Height)
				{
					offset = (lineHeight - Size.Height) / 2;
				}

				var rect = new RectangleF(Location.X, Location.Y + offset, Size.Width,
					Size.Height);

				var containerStyle = (Container as BlockBox)?.ComputedStyle();
				if (containerStyle != null)
				{
					// The container's top margin is read in pixels and added in layout units; the
					// value is cast to a primitive value without a check.
					rect.Y +=
						(float)((ICssPrimitiveValue)containerStyle.GetPropertyCssValue("margin-top"))
							.GetFloatValue(CssPrimitiveType.Px) * TwipsPerPx;
				}

				if (IsVisible)
				{
					if (containerStyle != null)
					{
						rect.X += (float)((ICssPrimitiveValue)containerStyle.GetPropertyCssValue("margin-left")).GetFloatValue(CssPrimitiveType.Px) * TwipsPerPx;
					}

					// Moves the marker left by its own text width so it ends where the box starts.
					rect.X -= _markerSizeWithoutPadding.Width;
				}

				string text = textContent.Text;
				if (Context.MetricsProvider != null && !string.IsNullOrEmpty(text))
				{
					var format = StringFormatEx.GetGenericTypographic;
					// Matches "rtl" in any case; when no style exists, direction stays empty and
					// the text runs left to right.
					format.IsRightToLeft = direction.Equals("RTL", StringComparison.InvariantCultureIgnoreCase);
					using (var brush = context.Canvas.CreateSolidBrush(brushColor))
						context.Canvas.DrawString(text, fontInfo, brush, rect,
							format);
				}
			}
		}

		/// <summary>
		/// Returns the text size without the parent-imposed width and caches it; a box whose
		/// content is not text keeps an Empty size.
		/// </summary>
		internal SizeF GetTextSize()
		{
			if (_markerSizeWithoutPadding.IsEmpty)
			{
				FontInfo fontInfo = Context.Resources.GetFontForStyle(
					ComputedStyle(), Content.Element, PseudoSelectors.None, Context.MetricsProvider as IFontNameResolver,
					Context.DefaultFont);

				if (Content is TextContent textContent)
				{
					_markerSizeWithoutPadding = TextLayoutHelper.CalcStringSize(Context.MetricsProvider,
						textContent.Text, fontInfo);
				}
			}

			return _markerSizeWithoutPadding;
		}

		/// <summary>
		/// Alphabetic styles clamp large indexes to their last letter, so lower-latin with index 30
		/// gives "z.".
		/// </summary>
		private static ContentNode GetMarkerContent(ListStyleType listStyleType, int index, int count, XmlNode node)
		{
			switch (listStyleType)
			{
				case ListStyleType.Armenian:
					if (index > 25)
					{
						index = 25;
					}
					char armenianChar = ((char)('ա' + (char)(index - 1)));
					var armenianString = $"{armenianChar}.";
					return new TextContent2(armenianString, 0, armenianString.Length, node);
				case ListStyleType.Georgian:
					if (index > 26)
					{
						index = 26;
					}
					char georgianChar = ((char)('ა' + (char)(index - 1)));
					var georgianString = $"{georgianChar}.";
					return new TextContent2(georgianString, 0, georgianString.Length, node);
				case ListStyleType.Decimal:
					var indexString = $"{index}.";
					return new TextContent2(indexString, 0, indexString.Length, node);
				case ListStyleType.DecimalLeadingZero:
					// Pads to the digit count of the whole list: with count 120, index 7 becomes
					// "007.".
					var strLengthCount = count.ToString().Length;
					var decimalLeadingZerosString = $"{index.ToString($"D{strLengthCount}")}.";
					return new TextContent2(decimalLeadingZerosString, 0, decimalLeadingZerosString.Length, node);
				case ListStyleType.LowerRoman:
					// An index of 0 or less makes ToRoman return an empty string, leaving only
					// ".".
					var lowerRomanChar = RomanNumerals.ToRoman(index).ToLower();
					var lowerRomanString = $"{lowerRomanChar}.";
					return new TextContent2(lowerRomanString, 0, lowerRomanString.Length, node);
				case ListStyleType.UpperRoman:
					var upperRomanChar = RomanNumerals.ToRoman(index).ToUpper();
					var upperRomanString = $"{upperRomanChar}.";
					return new TextContent2(upperRomanString, 0, upperRomanString.Length, node);
				case ListStyleType.LowerGreek:
					if (index > 25)
					{
						index = 25;
					}
					char lowerGreekChar = ((char)('α' + (char)(index - 1)));
					var lowerGreekString = $"{lowerGreekChar}.";
					return new TextContent2(lowerGreekString, 0, lowerGreekString.Length, node);
				case ListStyleType.LowerLatin:
					if (index > 26)
					{
						index = 26;
					}
					char lowerLatin = ((char)('a' + (char)(index - 1)));
					var lowerLatinString = $"{lowerLatin}.";
					return new TextContent2(lowerLatinString, 0, lowerLatinString.Length, node);
				case ListStyleType.UpperLatin:
					if (index > 26)
					{
						index = 26;
					}
					char upperLatinChar = ((char)('A' + (char)(index - 1)));
					var upperLatinString = $"{upperLatinChar}.";
					return new TextContent2(upperLatinString, 0, upperLatinString.Length, node);
				// Bullet styles (circle, square, disc) carry no trailing period.
				case ListStyleType.Circle:
					char circleChar = '◦';
					var circleCharString = circleChar.ToString();
					return new TextContent2(circleCharString, 0, circleCharString.Length, node);
				case ListStyleType.Square:
					char squareChar = '▪';
					var squareCharString = squareChar.ToString();
					return new TextContent2(squareCharString, 0, squareCharString.Length, node);
				// A plain ContentNode is not TextContent, so MeasureContent skips text measurement
				// and Draw paints nothing.
				case ListStyleType.None:
					return new ContentNode(node);
				// Disc and any enum value without its own case draw a filled bullet.
				default:
					char discChar = '•';
					var discCharString = discChar.ToString();
					return new TextContent2(discCharString, 0, discCharString.Length, node);
			}
		}

		/// <summary>
		/// Matching is case-sensitive; "lower-alpha" and "upper-alpha" are aliases of the latin
		/// styles, and any unknown value or null yields Disc.
		/// </summary>
		internal static ListStyleType ParseListStyleType(string value)
		{
			switch (value)
			{
				case "lower-alpha":
				case "lower-latin":
					return ListStyleType.LowerLatin;
				case "upper-alpha":
				case "upper-latin":
					return ListStyleType.UpperLatin;
				case "decimal":
					return ListStyleType.Decimal;
				case "decimal-leading-zero":
					return ListStyleType.DecimalLeadingZero;
				case "armenian":
					return ListStyleType.Armenian;
				case "georgian":
					return ListStyleType.Georgian;
				case "lower-roman":
					return ListStyleType.LowerRoman;
				case "upper-roman":
					return ListStyleType.UpperRoman;
				case "lower-greek":
					return ListStyleType.LowerGreek;
				case "circle":
					return ListStyleType.Circle;
				case "square":
					return ListStyleType.Square;
				case "none":
					return ListStyleType.None;
				default:
					return ListStyleType.Disc;
			}
		}

		internal class RomanNumerals
		{
			internal struct RomanNumeral
			{
				private int value;
				private string symbol;
				
				internal RomanNumeral(int value, string symbol)
				{
					this.value = value;
					this.symbol = symbol;
				}

				public int Value
				{
					get { return value; }
				}

				public string Symbol
				{
					get { return symbol; }
				}
			}

			/// <summary>
			/// Ordered from largest to smallest, with the subtractive pairs placed between, which
			/// the greedy loop in ToRoman depends on.
			/// </summary>
			private static RomanNumeral[] numbers = {
			  new RomanNumeral(1000, "M"),
			  new RomanNumeral(900, "CM"),
			  new RomanNumeral(500, "D"),
			  new RomanNumeral(400, "CD"),
			  new RomanNumeral(100, "C"),
			  new RomanNumeral(90, "XC"),
			  new RomanNumeral(50,  "L"),
			  new RomanNumeral(40, "XL"),
			  new RomanNumeral(10, "X"),
			  new RomanNumeral(9, "IX"),
			  new RomanNumeral(5, "V"),
			  new RomanNumeral(4, "IV"),
			  new RomanNumeral(1, "I")
		  };

			/// <summary>
			/// Greedily takes the largest symbol that still fits: 1994 gives M, CM, XC, IV, which
			/// is "MCMXCIV".
			/// </summary>
			internal static string ToRoman(int value)
			{
				var sb = new StringBuilder();
				int i = 0;
				// The index cannot run past the table, because the final entry of 1 always reduces
				// any positive remainder to 0.
				while (value > 0)
				{
					int charValue = numbers[i].Value;
					if (charValue <= value)
					{
						value -= charValue;
						sb.Append(numbers[i].Symbol);
					}else
					{
						i++;
					}
				}

				return sb.ToString();
			}
		}
	}
}
