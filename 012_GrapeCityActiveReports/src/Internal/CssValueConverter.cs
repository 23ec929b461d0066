/*
 * Converts style values in both directions between the MivoVia CSS value type (a unit plus a
 * number, colour or string) and the report's own font, colour, alignment, wrapping and decoration
 * settings. Readers named XFromCSSValue look at the value's Unit first and then at its integer,
 * float, colour or string payload; writers named CSSValueFromX build a new CSSValue from an enum.
 * Each writer and reader uses the same integer codes, so most settings survive a write followed by
 * a read. SetFontDelta works the other way round: it copies only the font properties that differ
 * between two fonts onto a style rule. The class holds no state, and its methods can be called in
 * any order.
 */
using System;
using System.Drawing;
using System.Runtime;
using AR_CSS = GrapeCity.ActiveReports.AR.CSS;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Stateless helper class. Every member is static, so callers never need an instance.
	/// </summary>
	internal class CssValueConverter
	{
		public static Color BackColorFromCSSValue(MivoVia.CSSValue cssColor)
		{
			// A value that is not a colour unit falls back to Transparent rather than throwing, so
			// a keyword such as inherit yields no background.
			if (cssColor.IsColorUnit())
			{
				return cssColor.GetColorValue();
			}
            return System.Drawing.Color.Transparent;
		}

		public static string FontFamilyFromCSSValue(MivoVia.CSSValue cssFamily)
		{
			// A null string means no family was given, so the resource default is returned
			// instead.
			string fontFamily = cssFamily.GetStringValue();
			if ( fontFamily == null )
			{
				return AR_CSS.CSSResources.Default_FontFamily;
			}
			else if ( fontFamily.IndexOf(",") != -1 )
			{
				// The split happens only when a comma is present and keeps at most two parts.
				// "Tahoma|Arial, X" therefore becomes "Tahoma", because the first separator found
				// is '|'. "Arial|Tahoma" has no comma and is returned whole, and any spaces next
				// to the separator are kept.
				char[] chars = new Char[]{',', '|'};
				return fontFamily.Split(chars, 2)[0];
			}
			else
			{
				return fontFamily;
			}
		}

		/// <summary>
		/// Returns only the number. The caller takes its unit from FontUnitFromCSSValue, which
		/// reports Point for every case here except the four absolute units, so both methods must
		/// be used on the same value.
		/// </summary>
		public static float FontSizeFromCSSValue(MivoVia.CSSValue cssFontSize, MivoVia.IStyleSheetRule parentStyle)
		{
			switch ( cssFontSize.Unit )
			{
				// For these four units the raw number is returned unchanged, and
				// FontUnitFromCSSValue reports the same unit alongside it.
				case MivoVia.eCSSUnit.Inch:
				case MivoVia.eCSSUnit.Millimeter:
				case MivoVia.eCSSUnit.Point:
				case MivoVia.eCSSUnit.Pixel:
				{
					return cssFontSize.GetFloatValue();
				}

				case MivoVia.eCSSUnit.Centimeter:
				{
					// Centimetres have no matching unit in FontUnitFromCSSValue. The value is
					// first taken to twips and then through TwipsToUnits with a factor of 1f.
					return UnitConversion.TwipsToUnits(UnitConversion.CentimetersToTwips(cssFontSize.GetFloatValue()), 1f);
				}

				// Relative sizes need the parent's computed size. For example, 1.5em under a
				// parent of 12 gives 18. Without a parent the method throws instead of guessing.
				case MivoVia.eCSSUnit.EM:
				{
					if ( parentStyle != null )
					{
						return parentStyle.FontSize * cssFontSize.GetFloatValue();
					}
					else
					{
						throw new System.ApplicationException(GrapeCity.ActiveReports.Internal.Resources.CSSException5);
					}
				}

				// x-height sizes are never converted and always throw.
				case MivoVia.eCSSUnit.XHeight:
				{
					throw new System.ApplicationException(GrapeCity.ActiveReports.Internal.Resources.CSSException7);
				}

				case MivoVia.eCSSUnit.Percent:
				{
					// Scales the parent size by whatever GetPercentValue returns. As with em, a
					// missing parent throws.
					if ( parentStyle != null )
					{
						return parentStyle.FontSize * cssFontSize.GetPercentValue();
					}
					else
					{
						throw new System.ApplicationException(GrapeCity.ActiveReports.Internal.Resources.CSSException8);
					}
				}

				case MivoVia.eCSSUnit.Enumerated:
				{
					// Keyword sizes map to fixed numbers that FontUnitFromCSSValue reports as
					// points. The relative keywords do not look at parentStyle, so larger is
					// always 12 and smaller is always 10.
					switch ( cssFontSize.GetIntValue() )
					{
						case 0:	// xx-small
						{
							return 7.5f;
						}

						case 1: // x-small
						{
							return 10f;
						}

						case 2: // small
						{
							return 12f;
						}

						case 3: // medium
						{
							return 13.5f;
						}

						case 4: // large
						{
							return 18f;
						}

						case 5: // x-large
						{
							return 24f;
						}

						case 6: // xx-large
						{
							return 36f;
						}

						case 7: // larger
						{
							return 12f;
						}

						case 8: // smaller
						{
							return 10f;
						}

						default:
						{
							throw new System.ApplicationException(GrapeCity.ActiveReports.Internal.Resources.CSSException6);
						}
					}
				}
			}

			// Reached for any unit not handled above, such as Inherit or Normal, so callers must
			// expect an exception for such values.
			throw new System.ApplicationException(GrapeCity.ActiveReports.Internal.Resources.CSSException9);
		}

		/// <summary>
		/// Partner of FontSizeFromCSSValue. Absolute units pass through, and every other unit,
		/// including the relative ones already resolved there, is reported as Point. parentStyle is
		/// accepted but not read.
		/// </summary>
		public static MivoVia.eCSSUnit FontUnitFromCSSValue(MivoVia.CSSValue cssFontSize, MivoVia.IStyleSheetRule parentStyle)
		{
			switch ( cssFontSize.Unit )
			{
				case MivoVia.eCSSUnit.Inch:
				case MivoVia.eCSSUnit.Millimeter:
				case MivoVia.eCSSUnit.Point:
				case MivoVia.eCSSUnit.Pixel:
				{
					return cssFontSize.Unit;
				}

			}

			return MivoVia.eCSSUnit.Point;
		}

		/// <summary>
		/// Italic and Oblique are written as Enumerated 1 and 2, and Normal and Inherit are written
		/// as their own units. FontStyleFromCSSValue reads the same codes back, and any unlisted
		/// enum value is written as Inherit.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromFontStyle(MivoVia.ddFontStyleTypes fsValue)
		{
			switch( fsValue )
			{
				case MivoVia.ddFontStyleTypes.Inherit:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
				}

				case MivoVia.ddFontStyleTypes.Italic:
				{
					return new MivoVia.CSSValue(1, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddFontStyleTypes.Normal:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Normal);
				}

				case MivoVia.ddFontStyleTypes.Oblique:
				{
					return new MivoVia.CSSValue(2, MivoVia.eCSSUnit.Enumerated);
				}
			}

			return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
		}

		public static MivoVia.ddFontStyleTypes FontStyleFromCSSValue(MivoVia.CSSValue cssVal)
		{
			switch( cssVal.Unit )
			{
				case MivoVia.eCSSUnit.Normal:
				{
					return MivoVia.ddFontStyleTypes.Normal;
				}

				case MivoVia.eCSSUnit.Enumerated:
				{
					// Also accepts Enumerated 0 as Normal, even though the writer uses the Normal
					// unit for that case. Any other code becomes Inherit.
					switch( cssVal.GetIntValue() )
					{
						case 1:
						{
							return MivoVia.ddFontStyleTypes.Italic;
						}

						case 0:
						{
							return MivoVia.ddFontStyleTypes.Normal;
						}

						case 2:
						{
							return MivoVia.ddFontStyleTypes.Oblique;
						}
					}

					return MivoVia.ddFontStyleTypes.Inherit;
				}
			}

			return MivoVia.ddFontStyleTypes.Inherit;
		}

		/// <summary>
		/// Named weights and numeric weights use different units. Bold, Bolder and Lighter are
		/// Enumerated 700, 1 and -1, while dd100 to dd900 are Integer values.
		/// FontWeightFromCSSValue tells them apart by Unit, so changing a unit here breaks the
		/// round trip.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromFontWeight(MivoVia.ddFontWeightTypes fwValue)
		{
			switch( fwValue )
			{
				case MivoVia.ddFontWeightTypes.Bold:
				{
					return new MivoVia.CSSValue(700, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddFontWeightTypes.Bolder:
				{
					return new MivoVia.CSSValue(1, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddFontWeightTypes.dd100:
				{	
					return new MivoVia.CSSValue(100, MivoVia.eCSSUnit.Integer);
				}

				case MivoVia.ddFontWeightTypes.dd200:
				{
					return new MivoVia.CSSValue(200, MivoVia.eCSSUnit.Integer);
				}
				
				case MivoVia.ddFontWeightTypes.dd300:
				{
					return new MivoVia.CSSValue(300, MivoVia.eCSSUnit.Integer);
				}
				
				case MivoVia.ddFontWeightTypes.dd400:
				{
					return new MivoVia.CSSValue(400, MivoVia.eCSSUnit.Integer);
				}
				
				case MivoVia.ddFontWeightTypes.dd500:
				{
					return new MivoVia.CSSValue(500, MivoVia.eCSSUnit.Integer);
				}

				case MivoVia.ddFontWeightTypes.dd600:
				{
					return new MivoVia.CSSValue(600, MivoVia.eCSSUnit.Integer);
				}
				
				case MivoVia.ddFontWeightTypes.dd700:
				{
					return new MivoVia.CSSValue(700, MivoVia.eCSSUnit.Integer);
				}
				
				case MivoVia.ddFontWeightTypes.dd800:
				{
					return new MivoVia.CSSValue(800, MivoVia.eCSSUnit.Integer);
				}
				
				case MivoVia.ddFontWeightTypes.dd900:
				{
					return new MivoVia.CSSValue(900, MivoVia.eCSSUnit.Integer);
				}

				case MivoVia.ddFontWeightTypes.Inherit:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
				}

				case MivoVia.ddFontWeightTypes.Lighter:
				{
					return new MivoVia.CSSValue(-1, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddFontWeightTypes.Normal:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Normal);
				}
			}

			return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
		}

		public static MivoVia.ddFontWeightTypes FontWeightFromCSSValue(MivoVia.CSSValue cssVal)
		{
			switch( cssVal.Unit )
			{
				case MivoVia.eCSSUnit.Normal:
				{
					return MivoVia.ddFontWeightTypes.Normal;
				}

				// Only exact multiples of 100 from 100 to 900 map to a weight. A value such as 450
				// falls through to Inherit.
				case MivoVia.eCSSUnit.Integer:
				{
					int i = cssVal.GetIntValue();
					switch (i)
					{
						case 100:
						{
							return MivoVia.ddFontWeightTypes.dd100;
						}
						case 200:
						{
							return MivoVia.ddFontWeightTypes.dd200;
						}
						case 300:
						{
							return MivoVia.ddFontWeightTypes.dd300;
						}
						case 400:
						{
							return MivoVia.ddFontWeightTypes.dd400;
						}
						case 500:
						{
							return MivoVia.ddFontWeightTypes.dd500;
						}
						case 600:
						{
							return MivoVia.ddFontWeightTypes.dd600;
						}
						case 700:
						{
							return MivoVia.ddFontWeightTypes.dd700;
						}
						case 800:
						{
							return MivoVia.ddFontWeightTypes.dd800;
						}
						case 900:
						{
							return MivoVia.ddFontWeightTypes.dd900;
						}
					}
					return MivoVia.ddFontWeightTypes.Inherit;
				}

				case MivoVia.eCSSUnit.Enumerated:
				{
					// Enumerated codes cover both this class's writer, which gives 1, -1 and 700,
					// and other codes, 2 and 400. For example, Bold written as 700 reads back as
					// Bold, and 400 reads back as Normal.
					switch( cssVal.GetIntValue() )
					{
						case 2:
						{
							return MivoVia.ddFontWeightTypes.Bold;
						}

						case 1:
						{
							return MivoVia.ddFontWeightTypes.Bolder;
						}

						case -1:
						{
							return MivoVia.ddFontWeightTypes.Lighter;
						}

						case 400:
						{
							return MivoVia.ddFontWeightTypes.Normal;
						}

						case 700:
						{
							return MivoVia.ddFontWeightTypes.Bold;
						}
					}

					return MivoVia.ddFontWeightTypes.Inherit;
				}
			}

			return MivoVia.ddFontWeightTypes.Inherit;
		}

		public static Color ForeColorFromCSSValue(MivoVia.CSSValue cssColor)
		{
			// Same fallback as the background colour: a value that is not a colour becomes
			// Transparent.
			if (cssColor.IsColorUnit())
			{
				return cssColor.GetColorValue();
			}
			else
			{
                return System.Drawing.Color.Transparent;
			}
		}

		public static MivoVia.ddTextAlignTypes TextAlignFromCSSValue(MivoVia.CSSValue cssAlign)
		{
			if (cssAlign.Unit == MivoVia.eCSSUnit.Inherit)
			{
				return  MivoVia.ddTextAlignTypes.Inherit;
			}
			if (MivoVia.eCSSUnit.Enumerated == cssAlign.Unit)
			{
				// Codes 1 to 4 are the ones CSSValueFromTextAlign writes. Codes 6 and 7 are also
				// accepted and map to Center and Right. Any other code, and any other unit, gives
				// Inherit.
				switch( cssAlign.GetIntValue() )
				{
					case 1:
					{
						return MivoVia.ddTextAlignTypes.Left;
					}

					case 2:
					{
						return MivoVia.ddTextAlignTypes.Right;
					}

					case 3:
					{
						return MivoVia.ddTextAlignTypes.Center;
					}

					case 4:
					{
						return MivoVia.ddTextAlignTypes.Justify;
					}

					case 6:	// center
					{
						return MivoVia.ddTextAlignTypes.Center;
					}

					case 7:	// right
					{
						return MivoVia.ddTextAlignTypes.Right;
					}
				}
			}

			return MivoVia.ddTextAlignTypes.Inherit;
		}

		/// <summary>
		/// Inherit and None are both written as Enumerated 0, so an Inherit written here reads back
		/// as None in FontVerticalFromCSSValue.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromFontVertical(MivoVia.ddVerticalFontStyles cssVerticalText)
		{
			switch( cssVerticalText )
			{
				case MivoVia.ddVerticalFontStyles.None:
				case MivoVia.ddVerticalFontStyles.Inherit:
				{
					return new MivoVia.CSSValue(0, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddVerticalFontStyles.True:
				{
					return new MivoVia.CSSValue(1, MivoVia.eCSSUnit.Enumerated);
				}
			}
			
			return new MivoVia.CSSValue(0, MivoVia.eCSSUnit.Enumerated);
		}

		/// <summary>
		/// Builds a bit set from the flags in the enum: Blink 8, Linethrough 4, Overline 2,
		/// Underline 1. For example, Underline plus Overline gives 3. None and Inherit are handled
		/// first because they are not combined with the others.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromTextDecoration(MivoVia.ddTextDecorationTypes tdValue)
		{
			if( tdValue == MivoVia.ddTextDecorationTypes.None )
			{
				return new MivoVia.CSSValue(0, MivoVia.eCSSUnit.Enumerated);
			}
			if( tdValue == MivoVia.ddTextDecorationTypes.Inherit)
			{
				return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
			}

			int values = 0;
			if( (tdValue & MivoVia.ddTextDecorationTypes.Blink) != 0)
			{
				values |= 8;
			}

			if( (tdValue & MivoVia.ddTextDecorationTypes.Linethrough) != 0)
			{
				values |= 4;
			}

			if( (tdValue & MivoVia.ddTextDecorationTypes.Overline) != 0)
			{
				values |= 2;
			}

			if( (tdValue & MivoVia.ddTextDecorationTypes.Underline) != 0)
			{
				values |= 1;
			}

			return new MivoVia.CSSValue(values, MivoVia.eCSSUnit.Enumerated);
		}

		public static MivoVia.ddTextDecorationTypes TextDecorationFromCSSValue(MivoVia.CSSValue cssTD)
		{
			if (MivoVia.eCSSUnit.None == cssTD.Unit)
			{
				return MivoVia.ddTextDecorationTypes.None;
			}
			// The integer is cast straight to the enum, with no translation back from the bit
			// values that CSSValueFromTextDecoration writes.
			return (MivoVia.ddTextDecorationTypes)cssTD.GetIntValue();
		}

		public static MivoVia.ddShrinkToFitTypes ShrinkToFitFromCSSValue(MivoVia.CSSValue cssSTF)
		{
			if (MivoVia.eCSSUnit.None == cssSTF.Unit)
			{
				return MivoVia.ddShrinkToFitTypes.None;
			}
			// As with text decoration, any unit other than None is treated as holding the enum's
			// integer value.
			return (MivoVia.ddShrinkToFitTypes)cssSTF.GetIntValue();
		}

		public static MivoVia.ddKinsokuTypes KinsokuFromCSSValue(MivoVia.CSSValue cssSTF)
		{
			if (MivoVia.eCSSUnit.None == cssSTF.Unit)
			{
				// A None unit means no setting was made, and it defaults to Auto rather than to a
				// None member.
				return MivoVia.ddKinsokuTypes.Auto;
			}
			return (MivoVia.ddKinsokuTypes)cssSTF.GetIntValue();
		}

		public static MivoVia.CSSValue CSSValueFromTextAlign(MivoVia.ddTextAlignTypes taValue)
		{
			// Uses the codes 1 to 4 that TextAlignFromCSSValue reads first. Unlisted enum values
			// are written as Inherit.
			switch( taValue )
			{
				case MivoVia.ddTextAlignTypes.Center:
				{
					return new MivoVia.CSSValue(3, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextAlignTypes.Inherit:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
				}

				case MivoVia.ddTextAlignTypes.Justify:
				{
					return new MivoVia.CSSValue(4, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextAlignTypes.Left:
				{
					return new MivoVia.CSSValue(1, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextAlignTypes.Right:
				{
					return new MivoVia.CSSValue(2, MivoVia.eCSSUnit.Enumerated);
				}
			}

			return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
		}

		/// <summary>
		/// Codes 0 to 5 match TextJustifyFromCSSValue. Unlisted values are written as Inherit,
		/// which that reader turns into Auto.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromTextJustify(MivoVia.ddTextJustifyTypes value)
		{
			switch( value )
			{
				case MivoVia.ddTextJustifyTypes.Auto:
				{
					return new MivoVia.CSSValue(0, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextJustifyTypes.Distribute:
				{
					return new MivoVia.CSSValue(3, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextJustifyTypes.Distribute_all_lines:
				{
					return new MivoVia.CSSValue(4, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextJustifyTypes.Inter_ideograph:
				{
					return new MivoVia.CSSValue(2, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextJustifyTypes.Inter_word:
				{
					return new MivoVia.CSSValue(1, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddTextJustifyTypes.Newspaper:
				{
					return new MivoVia.CSSValue(5, MivoVia.eCSSUnit.Enumerated);
				}
			}

			return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
		}
		
		/// <summary>
		/// Uses codes 10 to 17, one per alignment. VerticalAlignFromCSSValue maps each of them back
		/// to the same member.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromVerticalAlign(MivoVia.ddVerticalAlignTypes vaValue)
		{
			switch( vaValue )
			{
				case MivoVia.ddVerticalAlignTypes.BaseLine:
				{
					return new MivoVia.CSSValue(10, MivoVia.eCSSUnit.Enumerated);
				}
				case MivoVia.ddVerticalAlignTypes.Bottom:
				{
					return new MivoVia.CSSValue(17, MivoVia.eCSSUnit.Enumerated);
				}
				case MivoVia.ddVerticalAlignTypes.Inherit:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
				}
				case MivoVia.ddVerticalAlignTypes.Middle:
				{
					return new MivoVia.CSSValue(15, MivoVia.eCSSUnit.Enumerated);
				}
				case MivoVia.ddVerticalAlignTypes.Sub:
				{
					return new MivoVia.CSSValue(11, MivoVia.eCSSUnit.Enumerated);
				}
				case MivoVia.ddVerticalAlignTypes.Super:
				{
					return new MivoVia.CSSValue(12, MivoVia.eCSSUnit.Enumerated);
				}
				case MivoVia.ddVerticalAlignTypes.TextBottom:
				{
					return new MivoVia.CSSValue(16, MivoVia.eCSSUnit.Enumerated);
				}
				case MivoVia.ddVerticalAlignTypes.TextTop:
				{
					return new MivoVia.CSSValue(14, MivoVia.eCSSUnit.Enumerated);
				}
				case MivoVia.ddVerticalAlignTypes.Top:
				{
					return new MivoVia.CSSValue(13, MivoVia.eCSSUnit.Enumerated);
				}
			}

			return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
		}

		public static MivoVia.ddVerticalAlignTypes VerticalAlignFromCSSValue(MivoVia.CSSValue cssVAlign)
		{
			// Any unit other than Enumerated, and any code outside 10 to 17, gives Inherit.
			if (MivoVia.eCSSUnit.Enumerated == cssVAlign.Unit)
			{
				switch( cssVAlign.GetIntValue() )
				{
					case 10:
					{
						return MivoVia.ddVerticalAlignTypes.BaseLine;
					}

					case 11:
					{
						return MivoVia.ddVerticalAlignTypes.Sub;
					}

					case 12:
					{
						return MivoVia.ddVerticalAlignTypes.Super;
					}

					case 13:
					{
						return MivoVia.ddVerticalAlignTypes.Top;
					}

					case 14:
					{
						return MivoVia.ddVerticalAlignTypes.TextTop;
					}

					case 15:
					{
						return MivoVia.ddVerticalAlignTypes.Middle;
					}

					case 17:
					{
						return MivoVia.ddVerticalAlignTypes.Bottom;
					}

					case 16:
					{
						return MivoVia.ddVerticalAlignTypes.TextBottom;
					}
				}
			}

			return MivoVia.ddVerticalAlignTypes.Inherit;
		}

		/// <summary>
		/// WordWrap is 0, CharWrap is 1 and NoWrap is 2, the codes WrapModeFromCSSValue expects.
		/// Inherit and unlisted values use the Inherit unit.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromWrapMode(MivoVia.ddWrapModeTypes wsValue)
		{
			switch ( wsValue )
			{
				case MivoVia.ddWrapModeTypes.Inherit:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
				}

				case MivoVia.ddWrapModeTypes.CharWrap:
				{
					return new MivoVia.CSSValue(1, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddWrapModeTypes.WordWrap:
				{
					return new MivoVia.CSSValue(0, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddWrapModeTypes.NoWrap:
				{
					return new MivoVia.CSSValue(2, MivoVia.eCSSUnit.Enumerated);
				}
			}

			return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
		}

		/// <summary>
		/// Normal uses the Normal unit rather than a code. Pre is 1 and NoWrap is 2, and
		/// WhiteSpaceFromCSSValue reads the same values.
		/// </summary>
		public static MivoVia.CSSValue CSSValueFromWhiteSpace(MivoVia.ddWhiteSpaceTypes wsValue)
		{
			switch( wsValue )
			{
				case MivoVia.ddWhiteSpaceTypes.Inherit:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
				}

				case MivoVia.ddWhiteSpaceTypes.Normal:
				{
					return new MivoVia.CSSValue(MivoVia.eCSSUnit.Normal);
				}

				case MivoVia.ddWhiteSpaceTypes.NoWrap:
				{
					return new MivoVia.CSSValue(2, MivoVia.eCSSUnit.Enumerated);
				}

				case MivoVia.ddWhiteSpaceTypes.Pre:
				{
					return new MivoVia.CSSValue(1, MivoVia.eCSSUnit.Enumerated);
				}
			}

			return new MivoVia.CSSValue(MivoVia.eCSSUnit.Inherit);
		}

		/// <summary>
		/// Writes to the rule only the properties that differ between oldFont and newFont, so
		/// values the rule already holds for unchanged properties are left alone.
		/// </summary>
		public static  void SetFontDelta(MivoVia.IStyleSheetRule rule, Document.Drawing.Font oldFont, Document.Drawing.Font newFont) 
		{
			if (oldFont.Bold != newFont.Bold)
			{  
				if(newFont.Bold)
					rule.FontWeight = MivoVia.ddFontWeightTypes.Bold;
				else
					rule.FontWeight = MivoVia.ddFontWeightTypes.Normal;
			}

			if (oldFont.Italic != newFont.Italic)
			{
				if(newFont.Italic)
					rule.FontStyle = MivoVia.ddFontStyleTypes.Italic;
				else
					rule.FontStyle = MivoVia.ddFontStyleTypes.Normal;
			}

			if (oldFont.Unit != newFont.Unit)
				rule.FontUnit = newFont.Unit;

			if (oldFont.Size != newFont.Size)
				rule.FontSize = newFont.Size;

			if (oldFont.Strikeout != newFont.Strikeout)
			{
				if(newFont.Strikeout)
				{
					rule.TextDecoration |= MivoVia.ddTextDecorationTypes.Linethrough;
				}
				else
				{
					// XOR flips the bit. It clears Linethrough only if the rule's decoration
					// already holds it, which is expected because oldFont had strikeout set.
					rule.TextDecoration ^= MivoVia.ddTextDecorationTypes.Linethrough;
				}
			}

			if (oldFont.Underline != newFont.Underline)
			{
				if(newFont.Underline)
				{
					rule.TextDecoration |= MivoVia.ddTextDecorationTypes.Underline;
				}
				else
				{
					// Same flip as for strikeout. It relies on Underline already being set in the
					// rule's decoration.
					rule.TextDecoration ^= MivoVia.ddTextDecorationTypes.Underline;
				}
			}

			if (oldFont.Name != newFont.Name)
				rule.FontFamily = newFont.Name;

			if (oldFont.GdiCharSet != newFont.GdiCharSet)
				rule.DdCharset = newFont.GdiCharSet.ToString();
		}

		public static MivoVia.ddWrapModeTypes WrapModeFromCSSValue(MivoVia.CSSValue cssWhiteSpace)
		{
			// Only Enumerated codes 0 to 2 map to a wrap mode. Every other value, including the
			// Inherit unit, gives Inherit.
			if (MivoVia.eCSSUnit.Enumerated == cssWhiteSpace.Unit)
			{
				switch( cssWhiteSpace.GetIntValue() )
				{
					case 1:
					{
						return MivoVia.ddWrapModeTypes.CharWrap;
					}

					case 0:
					{
						return MivoVia.ddWrapModeTypes.WordWrap;
					}

					case 2:
					{
						return MivoVia.ddWrapModeTypes.NoWrap;
					}
				}
			}

			return MivoVia.ddWrapModeTypes.Inherit;
		}

		public static MivoVia.ddWhiteSpaceTypes WhiteSpaceFromCSSValue(MivoVia.CSSValue cssWhiteSpace)
		{
			// Enumerated 0 is not matched here. It also fails the Normal-unit test below, so it
			// ends up as Inherit.
			if (MivoVia.eCSSUnit.Enumerated == cssWhiteSpace.Unit)
			{
				switch( cssWhiteSpace.GetIntValue() )
				{
					case 1:
					{
						return MivoVia.ddWhiteSpaceTypes.Pre;
					}

					case 2:
					{
						return MivoVia.ddWhiteSpaceTypes.NoWrap;
					}
				}
			}

			if (MivoVia.eCSSUnit.Normal == cssWhiteSpace.Unit)
			{
				return MivoVia.ddWhiteSpaceTypes.Normal;
			}

			return MivoVia.ddWhiteSpaceTypes.Inherit;
		}

		public static MivoVia.ddTextJustifyTypes TextJustifyFromCSSValue(MivoVia.CSSValue cssAlign)
		{
			// Inherit reads back as Auto, not as a distinct value, and so does any unknown code or
			// unit.
			if (cssAlign.Unit == MivoVia.eCSSUnit.Inherit)
			{
				return  MivoVia.ddTextJustifyTypes.Auto;
			}
			if (MivoVia.eCSSUnit.Enumerated == cssAlign.Unit)
			{
				switch( cssAlign.GetIntValue() )
				{
					case 0:
					{
						return MivoVia.ddTextJustifyTypes.Auto;
					}

					case 3:
					{
						return MivoVia.ddTextJustifyTypes.Distribute;
					}

					case 4:
					{
						return MivoVia.ddTextJustifyTypes.Distribute_all_lines;
					}

					case 2:
					{
						return MivoVia.ddTextJustifyTypes.Inter_ideograph;
					}

					case 1:	
					{
						return MivoVia.ddTextJustifyTypes.Inter_word;
					}

					case 5:
					{
						return MivoVia.ddTextJustifyTypes.Newspaper;
					}
				}
			}

			return MivoVia.ddTextJustifyTypes.Auto;
		}

		public static MivoVia.ddVerticalFontStyles FontVerticalFromCSSValue(MivoVia.CSSValue cssVertical)
		{
			// Only the Inherit unit gives Inherit. An unknown code or another unit gives None,
			// matching the writer's use of 0 for both.
			if (cssVertical.Unit == MivoVia.eCSSUnit.Inherit)
			{
				return  MivoVia.ddVerticalFontStyles.Inherit;
			}
			if (MivoVia.eCSSUnit.Enumerated == cssVertical.Unit)
			{
				switch( cssVertical.GetIntValue() )
				{
					case 0:
					{
						return MivoVia.ddVerticalFontStyles.None;
					}

					case 1:
					{
						return MivoVia.ddVerticalFontStyles.True;
					}
				}
			}

			return MivoVia.ddVerticalFontStyles.None;
		}

		/// <summary>
		/// Four units map one to one. Any other graphics unit is reported as Point, so its numeric
		/// size would then be read as points.
		/// </summary>
		public static MivoVia.eCSSUnit GetCssUnit(GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit gUnit)
		{
			switch(gUnit)
			{
				case Document.Drawing.GraphicsUnit.Point:
					return MivoVia.eCSSUnit.Point;
				case Document.Drawing.GraphicsUnit.Pixel:
					return  MivoVia.eCSSUnit.Pixel;
				case Document.Drawing.GraphicsUnit.Inch:
					return  MivoVia.eCSSUnit.Inch;
				case Document.Drawing.GraphicsUnit.Millimeter:
					return  MivoVia.eCSSUnit.Millimeter;
				default:
					return  MivoVia.eCSSUnit.Point;
			}
		}

		/// <summary>
		/// Inverse of GetCssUnit for the same four units. Other CSS units, such as Centimeter or
		/// EM, fall back to Point.
		/// </summary>
		public static  GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit GetGraphicsUnit(MivoVia.eCSSUnit cssUnit)
		{
			switch(cssUnit)
			{
				case MivoVia.eCSSUnit.Point:
					return  Document.Drawing.GraphicsUnit.Point;
				case MivoVia.eCSSUnit.Pixel:
					return  Document.Drawing.GraphicsUnit.Pixel;
				case MivoVia.eCSSUnit.Inch:
					return Document.Drawing.GraphicsUnit.Inch;
				case MivoVia.eCSSUnit.Millimeter:
					return  Document.Drawing.GraphicsUnit.Millimeter;
				default:
					return Document.Drawing.GraphicsUnit.Point;
			}
		}
	}
}
