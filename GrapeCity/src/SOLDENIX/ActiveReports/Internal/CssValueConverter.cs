/*
 * Converts between CSS stylesheet values (a CSSValue with an eCSSUnit and an int, float, string or
 * color payload) and the report's typed style enums, colors, font sizes and graphics units, in
 * both directions. The readers check the value's Unit first and only then read the payload. Most
 * readers return an Inherit or default member for codes they do not know, but FontSizeFromCSSValue
 * throws. The writers pack enums into Enumerated or Integer codes that the matching reader
 * decodes, and SetFontDelta writes to a rule only the font properties that differ between two
 * fonts. Every member is static and they share no state.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.AR.CSS;
using MivoVia;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using GraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;

namespace GrapeCity.ActiveReports.Internal {
	internal class CssValueConverter {
		/// <summary>
		/// Any value that is not a color unit, Inherit included, yields Transparent, so an explicit
		/// transparent color and an absent one look the same to the caller.
		/// </summary>
		public static Color BackColorFromCSSValue(CSSValue value) {
			if (value.IsColorUnit()) {
				return value.GetColorValue();
			}
			else {
				return Color.Transparent;
			}
		}
		/// <summary>
		/// A null string falls back to the default family resource; otherwise only the first family
		/// of a comma list is kept, e.g. "Arial, Helvetica" gives "Arial".
		/// </summary>
		public static string FontFamilyFromCSSValue(CSSValue value) {
			string family = value.GetStringValue();
			if (family == null) {
				return CSSResources.Default_FontFamily;
			}
			else {
				if (family.IndexOf(",") != -1) {
					// The split happens only when a comma is present, but then a '|' before it
					// also ends the first name, e.g. "A|B,C" gives "A"; a string holding '|' but
					// no comma is returned whole.
					char[] separators = new char[] { ',', '|' };
					return family.Split(separators, 2)[0];
				}
				return family;
			}
		}
		/// <summary>
		/// Returns a bare number whose unit is the one FontUnitFromCSSValue reports for the same
		/// value and parent, so the two must be used together.
		/// </summary>
		public static float FontSizeFromCSSValue(CSSValue value, IStyleSheetRule parentRule) {
			switch (value.Unit) {
				case eCSSUnit.Enumerated: {
					// Codes 0 to 6 map to a rising scale from 7.5 to 36, codes 7 and 8 reuse 12
					// and 10, and any other code throws.
					switch (value.GetIntValue()) {
						case 0:
						return 7.5f;

						case 1:
						return 10;

						case 2:
						return 12;

						case 3:
						return 13.5f;

						case 4:
						return 18;

						case 5:
						return 24;

						case 6:
						return 36;

						case 7:
						return 12;

						case 8:
						return 10;

						default:
						throw (new ApplicationException(Resources.CSSException6));
					}
				}

				// The parent size is multiplied by the stored float as is, with no division by
				// 100, so a parent size of 10 and a stored 1.5 give 15.
				case eCSSUnit.Percent: {
					if (parentRule != null) {
						return (parentRule.FontSize * value.GetFloatValue());
					}
					throw (new ApplicationException(Resources.CSSException8));
				}

				// These lengths pass through unchanged; their unit is kept by FontUnitFromCSSValue
				// rather than converted here.
				case eCSSUnit.Inch:
				case eCSSUnit.Millimeter:
				case eCSSUnit.Pixel:
				case eCSSUnit.Point: {
					return value.GetFloatValue();
				}

				// Same product as for percent, but a missing parent raises a different resource
				// message.
				case eCSSUnit.EM: {
					if (parentRule != null) {
						return (parentRule.FontSize * value.GetFloatValue());
					}
					throw (new ApplicationException(Resources.CSSException5));
				}

				// An x-height size always throws.
				case eCSSUnit.XHeight:
				throw (new ApplicationException(Resources.CSSException7));

				// Centimeters are the only length converted here, going through twips with
				// UnitConverter.
				case eCSSUnit.Centimeter: {
					return UnitConverter.TwipsToUnits(UnitConverter.CentimetersToTwips(value.GetFloatValue()), 1);
				}
			}
			// Every unit not handled above, such as Inherit or Normal, throws, so callers must
			// resolve those before asking for a size.
			throw (new ApplicationException(Resources.CSSException9));
		}
		/// <summary>
		/// Keeps only the four units a font can carry directly. Percent and em take the parent's
		/// unit, matching sizes scaled from the parent. Everything else, including centimeter,
		/// becomes Point, matching sizes that were already resolved to points.
		/// </summary>
		public static eCSSUnit FontUnitFromCSSValue(CSSValue value, IStyleSheetRule parentRule) {
			switch (value.Unit) {
				case eCSSUnit.Pixel:
				case eCSSUnit.Point:
				case eCSSUnit.Inch:
				case eCSSUnit.Millimeter: {
					return value.Unit;
				}

				case eCSSUnit.Percent:
				case eCSSUnit.EM: {
					if (parentRule != null) {
						return GetCssUnit(parentRule.FontUnit);
					}
					// Without a parent rule, percent and em leave the switch and get Point,
					// whereas FontSizeFromCSSValue throws for the same input.
					break;
				}
			}
			return eCSSUnit.Point;
		}
		/// <summary>
		/// Inherit and Normal become unit-only values, while Italic and Oblique become Enumerated
		/// codes 1 and 2, which FontStyleFromCSSValue reads back; any unlisted member becomes
		/// Inherit.
		/// </summary>
		public static CSSValue CSSValueFromFontStyle(ddFontStyleTypes fontStyle) {
			switch (fontStyle) {
				case ddFontStyleTypes.Inherit:
				return new CSSValue(eCSSUnit.Inherit);

				case ddFontStyleTypes.Italic:
				return new CSSValue(1, eCSSUnit.Enumerated);

				case ddFontStyleTypes.Normal:
				return new CSSValue(eCSSUnit.Normal);

				case ddFontStyleTypes.Oblique:
				return new CSSValue(2, eCSSUnit.Enumerated);
			}
			return new CSSValue(eCSSUnit.Inherit);
		}
		/// <summary>
		/// Enumerated 0 also reads as Normal, though the writer never emits it; any other code or
		/// unit gives Inherit.
		/// </summary>
		public static ddFontStyleTypes FontStyleFromCSSValue(CSSValue value) {
			switch (value.Unit) {
				case eCSSUnit.Normal:
				return ddFontStyleTypes.Normal;

				case eCSSUnit.Enumerated: {
					switch (value.GetIntValue()) {
						case 1:
						return ddFontStyleTypes.Italic;

						case 0:
						return ddFontStyleTypes.Normal;

						case 2:
						return ddFontStyleTypes.Oblique;

						default:
						return ddFontStyleTypes.Inherit;
					}
				}
			}
			return ddFontStyleTypes.Inherit;
		}
		/// <summary>
		/// Keyword weights are Enumerated (Bold 700, Bolder 1, Lighter -1), and dd100 to dd900 are
		/// Integer with the same number, so only the unit keeps Bold and dd700 apart although both
		/// carry 700.
		/// </summary>
		public static CSSValue CSSValueFromFontWeight(ddFontWeightTypes fontWeight) {
			switch (fontWeight) {
				case ddFontWeightTypes.Bold:
				return new CSSValue(700, eCSSUnit.Enumerated);

				case ddFontWeightTypes.Bolder:
				return new CSSValue(1, eCSSUnit.Enumerated);

				case ddFontWeightTypes.Inherit:
				return new CSSValue(eCSSUnit.Inherit);

				case ddFontWeightTypes.Lighter:
				return new CSSValue(-1, eCSSUnit.Enumerated);

				case ddFontWeightTypes.Normal:
				return new CSSValue(eCSSUnit.Normal);

				case ddFontWeightTypes.dd100:
				return new CSSValue(100, eCSSUnit.Integer);

				case ddFontWeightTypes.dd200:
				return new CSSValue(200, eCSSUnit.Integer);

				case ddFontWeightTypes.dd300:
				return new CSSValue(300, eCSSUnit.Integer);

				case ddFontWeightTypes.dd400:
				return new CSSValue(400, eCSSUnit.Integer);

				case ddFontWeightTypes.dd500:
				return new CSSValue(500, eCSSUnit.Integer);

				case ddFontWeightTypes.dd600:
				return new CSSValue(600, eCSSUnit.Integer);

				case ddFontWeightTypes.dd700:
				return new CSSValue(700, eCSSUnit.Integer);

				case ddFontWeightTypes.dd800:
				return new CSSValue(800, eCSSUnit.Integer);

				case ddFontWeightTypes.dd900:
				return new CSSValue(900, eCSSUnit.Integer);
			}
			return new CSSValue(eCSSUnit.Inherit);
		}
		/// <summary>
		/// Enumerated 700 and 2 both read as Bold and 400 as Normal; code 0 breaks out of the
		/// switch to Inherit like any unknown code.
		/// </summary>
		public static ddFontWeightTypes FontWeightFromCSSValue(CSSValue value) {
			switch (value.Unit) {
				case eCSSUnit.Enumerated: {
					int weight = value.GetIntValue();
					switch (weight) {
						case 2:
						return ddFontWeightTypes.Bold;

						case 1:
						return ddFontWeightTypes.Bolder;

						case -1:
						return ddFontWeightTypes.Lighter;

						case 0:
						break;

						case 400:
						return ddFontWeightTypes.Normal;

						case 700:
						return ddFontWeightTypes.Bold;
					}
					return ddFontWeightTypes.Inherit;
				}

				// Only the nine hundreds from 100 to 900 map to members; e.g. Integer 450 gives
				// Inherit.
				case eCSSUnit.Integer: {
					int weight = value.GetIntValue();
					switch (weight) {
						case 100:
						return ddFontWeightTypes.dd100;

						case 200:
						return ddFontWeightTypes.dd200;

						case 300:
						return ddFontWeightTypes.dd300;

						case 400:
						return ddFontWeightTypes.dd400;

						case 500:
						return ddFontWeightTypes.dd500;

						case 600:
						return ddFontWeightTypes.dd600;

						case 700:
						return ddFontWeightTypes.dd700;

						case 800:
						return ddFontWeightTypes.dd800;

						case 900:
						return ddFontWeightTypes.dd900;
					}
					return ddFontWeightTypes.Inherit;
				}

				case eCSSUnit.Normal:
				return ddFontWeightTypes.Normal;
			}
			return ddFontWeightTypes.Inherit;
		}
		/// <summary>
		/// Same fallback as BackColorFromCSSValue: anything that is not a color is Transparent.
		/// </summary>
		public static Color ForeColorFromCSSValue(CSSValue value) {
			if (value.IsColorUnit()) {
				return value.GetColorValue();
			}
			return Color.Transparent;
		}
		/// <summary>
		/// Codes 1 to 4 mirror CSSValueFromTextAlign; 6 and 7 also read as Center and Right though
		/// the writer never emits them, and 5 or any other code gives Inherit.
		/// </summary>
		public static ddTextAlignTypes TextAlignFromCSSValue(CSSValue value) {
			if (value.Unit == eCSSUnit.Inherit) {
				return ddTextAlignTypes.Inherit;
			}
			if (eCSSUnit.Enumerated == value.Unit) {
				switch (value.GetIntValue()) {
					case 1:
					return ddTextAlignTypes.Left;

					case 2:
					return ddTextAlignTypes.Right;

					case 3:
					return ddTextAlignTypes.Center;

					case 4:
					return ddTextAlignTypes.Justify;

					case 6:
					return ddTextAlignTypes.Center;

					case 7:
					return ddTextAlignTypes.Right;

					default:
					return ddTextAlignTypes.Inherit;
				}
			}
			return ddTextAlignTypes.Inherit;
		}
		/// <summary>
		/// None, Inherit and unlisted members all write code 0, which FontVerticalFromCSSValue
		/// reads back as None, so Inherit is lost in a round trip.
		/// </summary>
		public static CSSValue CSSValueFromFontVertical(ddVerticalFontStyles verticalStyle) {
			switch (verticalStyle) {
				case ddVerticalFontStyles.None:
				case ddVerticalFontStyles.Inherit:
				return new CSSValue(0, eCSSUnit.Enumerated);

				case ddVerticalFontStyles.True:
				return new CSSValue(1, eCSSUnit.Enumerated);

				default:
				return new CSSValue(0, eCSSUnit.Enumerated);
			}
		}
		/// <summary>
		/// A zero enum value writes Enumerated 0, and Inherit writes a unit-only value.
		/// </summary>
		public static CSSValue CSSValueFromTextDecoration(ddTextDecorationTypes decoration) {
			if (decoration == 0) {
				return new CSSValue(0, eCSSUnit.Enumerated);
			}
			if (decoration == ddTextDecorationTypes.Inherit) {
				return new CSSValue(eCSSUnit.Inherit);
			}
			// Each enum flag becomes one bit (underline 1, overline 2, line-through 4, blink 8),
			// e.g. Underline with Linethrough gives 5.
			int flags = 0;
			if ((decoration & ddTextDecorationTypes.Blink) != 0) {
				flags = flags | 8;
			}
			if ((decoration & ddTextDecorationTypes.Linethrough) != 0) {
				flags = flags | 4;
			}
			if ((decoration & ddTextDecorationTypes.Overline) != 0) {
				flags = flags | 2;
			}
			if ((decoration & ddTextDecorationTypes.Underline) != 0) {
				flags = flags | 1;
			}
			return new CSSValue(flags, eCSSUnit.Enumerated);
		}
		/// <summary>
		/// The int is cast straight back to the enum, so flags survive a round trip only while the
		/// enum's values equal the bits CSSValueFromTextDecoration sets; only unit None is
		/// special-cased.
		/// </summary>
		public static ddTextDecorationTypes TextDecorationFromCSSValue(CSSValue value) {
			if (eCSSUnit.None == value.Unit) {
				return ddTextDecorationTypes.None;
			}
			return (ddTextDecorationTypes)(value.GetIntValue());
		}
		/// <summary>
		/// Same direct cast as for text decoration, with unit None giving None.
		/// </summary>
		public static ddShrinkToFitTypes ShrinkToFitFromCSSValue(CSSValue value) {
			if (eCSSUnit.None == value.Unit) {
				return ddShrinkToFitTypes.None;
			}
			return (ddShrinkToFitTypes)(value.GetIntValue());
		}
		/// <summary>
		/// Same direct cast, except that unit None gives Auto rather than a None member.
		/// </summary>
		public static ddKinsokuTypes KinsokuFromCSSValue(CSSValue value) {
			if (eCSSUnit.None == value.Unit) {
				return ddKinsokuTypes.Auto;
			}
			return (ddKinsokuTypes)(value.GetIntValue());
		}
		/// <summary>
		/// Codes 1 to 4 match the cases TextAlignFromCSSValue decodes; unlisted members write
		/// Inherit.
		/// </summary>
		public static CSSValue CSSValueFromTextAlign(ddTextAlignTypes textAlign) {
			switch (textAlign) {
				case ddTextAlignTypes.Center:
				return new CSSValue(3, eCSSUnit.Enumerated);

				case ddTextAlignTypes.Inherit:
				return new CSSValue(eCSSUnit.Inherit);

				case ddTextAlignTypes.Justify:
				return new CSSValue(4, eCSSUnit.Enumerated);

				case ddTextAlignTypes.Left:
				return new CSSValue(1, eCSSUnit.Enumerated);

				case ddTextAlignTypes.Right:
				return new CSSValue(2, eCSSUnit.Enumerated);

				default:
				return new CSSValue(eCSSUnit.Inherit);
			}
		}
		/// <summary>
		/// Codes 0 to 5 mirror TextJustifyFromCSSValue; unlisted members write Inherit, which that
		/// reader turns into Auto.
		/// </summary>
		public static CSSValue CSSValueFromTextJustify(ddTextJustifyTypes textJustify) {
			switch (textJustify) {
				case ddTextJustifyTypes.Auto:
				return new CSSValue(0, eCSSUnit.Enumerated);

				case ddTextJustifyTypes.Distribute:
				return new CSSValue(3, eCSSUnit.Enumerated);

				case ddTextJustifyTypes.Distribute_all_lines:
				return new CSSValue(4, eCSSUnit.Enumerated);

				case ddTextJustifyTypes.Inter_ideograph:
				return new CSSValue(2, eCSSUnit.Enumerated);

				case ddTextJustifyTypes.Inter_word:
				return new CSSValue(1, eCSSUnit.Enumerated);

				case ddTextJustifyTypes.Newspaper:
				return new CSSValue(5, eCSSUnit.Enumerated);

				default:
				return new CSSValue(eCSSUnit.Inherit);
			}
		}
		/// <summary>
		/// Codes 10 to 17 mirror VerticalAlignFromCSSValue one for one.
		/// </summary>
		public static CSSValue CSSValueFromVerticalAlign(ddVerticalAlignTypes verticalAlign) {
			switch (verticalAlign) {
				case ddVerticalAlignTypes.BaseLine:
				return new CSSValue(10, eCSSUnit.Enumerated);

				case ddVerticalAlignTypes.Bottom:
				return new CSSValue(17, eCSSUnit.Enumerated);

				case ddVerticalAlignTypes.Inherit:
				return new CSSValue(eCSSUnit.Inherit);

				case ddVerticalAlignTypes.Middle:
				return new CSSValue(15, eCSSUnit.Enumerated);

				case ddVerticalAlignTypes.Sub:
				return new CSSValue(11, eCSSUnit.Enumerated);

				case ddVerticalAlignTypes.Super:
				return new CSSValue(12, eCSSUnit.Enumerated);

				case ddVerticalAlignTypes.TextBottom:
				return new CSSValue(16, eCSSUnit.Enumerated);

				case ddVerticalAlignTypes.TextTop:
				return new CSSValue(14, eCSSUnit.Enumerated);

				case ddVerticalAlignTypes.Top:
				return new CSSValue(13, eCSSUnit.Enumerated);

				default:
				return new CSSValue(eCSSUnit.Inherit);
			}
		}
		/// <summary>
		/// A non-Enumerated unit or a code outside 10 to 17 gives Inherit.
		/// </summary>
		public static ddVerticalAlignTypes VerticalAlignFromCSSValue(CSSValue value) {
			if (eCSSUnit.Enumerated == value.Unit) {
				switch (value.GetIntValue()) {
					case 10:
					return ddVerticalAlignTypes.BaseLine;

					case 11:
					return ddVerticalAlignTypes.Sub;

					case 12:
					return ddVerticalAlignTypes.Super;

					case 13:
					return ddVerticalAlignTypes.Top;

					case 14:
					return ddVerticalAlignTypes.TextTop;

					case 15:
					return ddVerticalAlignTypes.Middle;

					case 17:
					return ddVerticalAlignTypes.Bottom;

					case 16:
					return ddVerticalAlignTypes.TextBottom;
				}
			}
			return ddVerticalAlignTypes.Inherit;
		}
		/// <summary>
		/// WordWrap 0, CharWrap 1 and NoWrap 2 match WrapModeFromCSSValue.
		/// </summary>
		public static CSSValue CSSValueFromWrapMode(ddWrapModeTypes wrapMode) {
			switch (wrapMode) {
				case ddWrapModeTypes.Inherit:
				return new CSSValue(eCSSUnit.Inherit);

				case ddWrapModeTypes.CharWrap:
				return new CSSValue(1, eCSSUnit.Enumerated);

				case ddWrapModeTypes.WordWrap:
				return new CSSValue(0, eCSSUnit.Enumerated);

				case ddWrapModeTypes.NoWrap:
				return new CSSValue(2, eCSSUnit.Enumerated);
			}
			return new CSSValue(eCSSUnit.Inherit);
		}
		/// <summary>
		/// Normal uses a unit-only value while Pre and NoWrap use codes 1 and 2, which
		/// WhiteSpaceFromCSSValue reads back.
		/// </summary>
		public static CSSValue CSSValueFromWhiteSpace(ddWhiteSpaceTypes whiteSpace) {
			switch (whiteSpace) {
				case ddWhiteSpaceTypes.Inherit:
				return new CSSValue(eCSSUnit.Inherit);

				case ddWhiteSpaceTypes.Normal:
				return new CSSValue(eCSSUnit.Normal);

				case ddWhiteSpaceTypes.NoWrap:
				return new CSSValue(2, eCSSUnit.Enumerated);

				case ddWhiteSpaceTypes.Pre:
				return new CSSValue(1, eCSSUnit.Enumerated);
			}
			return new CSSValue(eCSSUnit.Inherit);
		}
		/// <summary>
		/// Writes only properties where newFont differs from baseFont, leaving the rest of the rule
		/// untouched, so the rule holds a delta over the base font. Unit and size are compared
		/// separately, so a change of unit alone does not rewrite the size.
		/// </summary>
		public static void SetFontDelta(IStyleSheetRule rule, Font baseFont, Font newFont) {
			if (baseFont.Bold != newFont.Bold) {
				if (newFont.Bold) {
					rule.FontWeight = ddFontWeightTypes.Bold;
				}
				else {
					rule.FontWeight = ddFontWeightTypes.Normal;
				}
			}
			if (baseFont.Italic != newFont.Italic) {
				if (newFont.Italic) {
					rule.FontStyle = ddFontStyleTypes.Italic;
				}
				else {
					rule.FontStyle = ddFontStyleTypes.Normal;
				}
			}
			if (baseFont.Unit != newFont.Unit) {
				rule.FontUnit = newFont.Unit;
			}
			if (baseFont.Size != newFont.Size) {
				rule.FontSize = newFont.Size;
			}
			// Strikeout and underline are set or cleared as single bits of the rule's existing
			// TextDecoration, so other flags such as overline are kept.
			if (baseFont.Strikeout != newFont.Strikeout) {
				if (newFont.Strikeout) {
					rule.TextDecoration = rule.TextDecoration | ddTextDecorationTypes.Linethrough;
				}
				else {
					// Clears the Linethrough bit whatever the rule's current decoration holds.
					rule.TextDecoration = rule.TextDecoration & ~ddTextDecorationTypes.Linethrough;
				}
			}
			if (baseFont.Underline != newFont.Underline) {
				if (newFont.Underline) {
					rule.TextDecoration = rule.TextDecoration | ddTextDecorationTypes.Underline;
				}
				else {
					// Same clearing as for strikeout, here for the Underline bit.
					rule.TextDecoration = rule.TextDecoration & ~ddTextDecorationTypes.Underline;
				}
			}
			if (baseFont.Name != newFont.Name) {
				rule.FontFamily = newFont.Name;
			}
			// The charset is stored in its string form.
			if (baseFont.GdiCharSet != newFont.GdiCharSet) {
				rule.DdCharset = newFont.GdiCharSet.ToString();
			}
		}
		/// <summary>
		/// Any non-Enumerated unit or a code outside 0 to 2 gives Inherit.
		/// </summary>
		public static ddWrapModeTypes WrapModeFromCSSValue(CSSValue value) {
			if (eCSSUnit.Enumerated == value.Unit) {
				switch (value.GetIntValue()) {
					case 1:
					return ddWrapModeTypes.CharWrap;

					case 0:
					return ddWrapModeTypes.WordWrap;

					case 2:
					return ddWrapModeTypes.NoWrap;
				}
			}
			return ddWrapModeTypes.Inherit;
		}
		/// <summary>
		/// Enumerated codes other than 1 and 2 fall through and, since the unit is not Normal, give
		/// Inherit.
		/// </summary>
		public static ddWhiteSpaceTypes WhiteSpaceFromCSSValue(CSSValue value) {
			if (eCSSUnit.Enumerated == value.Unit) {
				int code = value.GetIntValue();
				switch (code) {
					case 1:
					return ddWhiteSpaceTypes.Pre;

					case 2:
					return ddWhiteSpaceTypes.NoWrap;
				}
			}
			if (eCSSUnit.Normal == value.Unit) {
				return ddWhiteSpaceTypes.Normal;
			}
			return ddWhiteSpaceTypes.Inherit;
		}
		/// <summary>
		/// Inherit, unknown codes and non-Enumerated units all give Auto, so this reader never
		/// returns an Inherit member.
		/// </summary>
		public static ddTextJustifyTypes TextJustifyFromCSSValue(CSSValue value) {
			if (value.Unit == eCSSUnit.Inherit) {
				return ddTextJustifyTypes.Auto;
			}
			if (eCSSUnit.Enumerated == value.Unit) {
				switch (value.GetIntValue()) {
					case 0:
					return ddTextJustifyTypes.Auto;

					case 3:
					return ddTextJustifyTypes.Distribute;

					case 4:
					return ddTextJustifyTypes.Distribute_all_lines;

					case 2:
					return ddTextJustifyTypes.Inter_ideograph;

					case 1:
					return ddTextJustifyTypes.Inter_word;

					case 5:
					return ddTextJustifyTypes.Newspaper;

					default:
					return ddTextJustifyTypes.Auto;
				}
			}
			return ddTextJustifyTypes.Auto;
		}
		/// <summary>
		/// Only the Inherit unit gives Inherit; any other non-Enumerated unit or unknown code gives
		/// None.
		/// </summary>
		public static ddVerticalFontStyles FontVerticalFromCSSValue(CSSValue value) {
			if (value.Unit == eCSSUnit.Inherit) {
				return ddVerticalFontStyles.Inherit;
			}
			if (eCSSUnit.Enumerated == value.Unit) {
				int code = value.GetIntValue();
				switch (code) {
					case 0:
					return ddVerticalFontStyles.None;

					case 1:
					return ddVerticalFontStyles.True;

					default:
					return ddVerticalFontStyles.None;
				}
			}
			return ddVerticalFontStyles.None;
		}
		/// <summary>
		/// Inverse of GetGraphicsUnit for the four shared units; any other graphics unit maps to
		/// Point.
		/// </summary>
		public static eCSSUnit GetCssUnit(GraphicsUnit unit) {
			switch (unit) {
				case GraphicsUnit.Point:
				return eCSSUnit.Point;

				case GraphicsUnit.Pixel:
				return eCSSUnit.Pixel;

				case GraphicsUnit.Inch:
				return eCSSUnit.Inch;

				case GraphicsUnit.Millimeter:
				return eCSSUnit.Millimeter;
			}
			return eCSSUnit.Point;
		}
		/// <summary>
		/// Any CSS unit other than these four, percent and em included, maps to Point.
		/// </summary>
		public static GraphicsUnit GetGraphicsUnit(eCSSUnit unit) {
			switch (unit) {
				case eCSSUnit.Pixel:
				return GraphicsUnit.Pixel;

				case eCSSUnit.Point:
				return GraphicsUnit.Point;

				case eCSSUnit.Inch:
				return GraphicsUnit.Inch;

				case eCSSUnit.Millimeter:
				return GraphicsUnit.Millimeter;
			}
			return GraphicsUnit.Point;
		}
    }
}
