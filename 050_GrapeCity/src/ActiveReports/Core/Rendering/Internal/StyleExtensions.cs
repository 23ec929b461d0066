using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class StyleExtensions
	{
		/// <summary>
		/// Gets whether the style has a background image
		/// </summary>
		/// <param name="evaluator">style to check</param>
		/// <returns>True if the style has a background image</returns>
		public static bool HasBackgroundImage(this IStyle evaluator)
		{
			if (evaluator == null)
				return false;

			object imageValue = evaluator.BackgroundImageValue;
			// An empty string counts as no image; any other non-null value, such as image data,
			// counts as an image.
			if (imageValue is string)
				return (imageValue as string).Length > 0;

			return imageValue != null;
		}

		/// <summary>
		/// Get Text Alignment as horizontal Alignment.
		/// </summary>
		/// <param name="style">
		/// Inheritable style
		/// </param>
		/// <exception cref="ArgumentNullException">style is null.</exception>
		/// <returns>
		/// Text Alignmnet as horizontal value.
		/// </returns>
		public static StringAlignmentEx GetHorizontalAlignment(this IStyle style)
		{
			// An empty string is neither a number nor a date, so a "General" or unset TextAlign
			// resolves to Near here.
			return GetHorizontalAlignment(style, (object)string.Empty);
		}

		/// <summary>
		/// Get Text Alignment as horizontal Alignment for the specified value.
		/// </summary>
		/// <param name="style">Inheritable style</param>
		/// <param name="value">Value used to resolve the general alignment.</param>
		/// <exception cref="ArgumentNullException">style is null.</exception>
		/// <returns>Text Alignmnet as horizontal value.</returns>
		public static StringAlignmentEx GetHorizontalAlignment(this IStyle style, object value)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			string textAlign = style.TextAlign;
			// An unset or "General" alignment follows the value: numbers, DateTime and TimeSpan go
			// Far, everything else Near.
			if (IsGeneralAlignment(textAlign))
				return GetNumericOrDateAlignment(value);
			if (string.Equals(textAlign, "Left", StringComparison.InvariantCultureIgnoreCase))
				return StringAlignmentEx.Near;
			if (string.Equals(textAlign, "Center", StringComparison.InvariantCultureIgnoreCase))
				return StringAlignmentEx.Center;
			if (string.Equals(textAlign, "Justify", StringComparison.InvariantCultureIgnoreCase))
				return StringAlignmentEx.Justify;
			// Any value other than Left, Center, Justify or General, including "Right" and unknown
			// strings, resolves to Far.
			return StringAlignmentEx.Far;
		}

		/// <summary>
		/// Gets the specific border width.
		/// </summary>
		/// <param name="style">InheritableStyle</param>
		/// <param name="border">Specifies the return border width</param>
		/// <returns>The specific border width measured in twips</returns>
		public static float GetBorderWidthTwips(this IStyle style, BorderType border)
		{
			return style.GetBorderWidth(border).ToTwips();
		}

		/// <summary>
		/// Gets the vertical paddings.
		/// </summary>
		/// <param name="style">Style on item</param>
		/// <returns>The sum of the top and bottom paddings measured in twips</returns>
		public static float VertMarginsAndBorders(this IStyle style)
		{
			return style.PaddingTop.ToTwips() + style.PaddingBottom.ToTwips();
		}

		/// <summary>
		/// Gets the horizontal paddings.
		/// </summary>
		/// <param name="style">Style on item</param>
		/// <returns>The sum of the left and right paddings measured in twips</returns>
		public static float HorzMarginsAndBorders(this IStyle style)
		{
			return style.PaddingLeft.ToTwips() + style.PaddingRight.ToTwips();
		}

		/// <summary>
		/// Gets the width of the specified border if it is visible
		/// </summary>
		/// <returns>The border width measured in twips, or 0 if the border is not visible.</returns>
		public static float GetActualBorderWidth(this IStyle evaluator, BorderType border)
		{
			// A border whose own style is empty falls back to the default style; a style that
			// parses to None contributes zero width even if a width is set.
			BorderDrawingStyle style = StyleParsers.ParseBorderStyle(GetBorderStyle(evaluator, border, GetDefaultBorderStyle(evaluator)));
			return style == BorderDrawingStyle.None ? 0 : GetBorderWidth(evaluator, border).ToTwips();
		}

		/// <summary>
		/// Gets whether text is drawn vertically
		/// </summary>
		/// <returns>True if vertical text</returns>
		public static bool IsVertical(this IStyle style)
		{
			// Any writing mode other than "lr-tb", including null, is treated as vertical.
			return !string.Equals(style.WritingMode, "lr-tb", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Gets whether the direction of the text is right-to-left
		/// </summary>
		/// <returns>True if text right-to-left</returns>
		public static bool IsRightToLeft(this IStyle style)
		{
			if (style == null)
				throw new ArgumentNullException("style");

			// Vertical writing modes count as right-to-left even when Direction is "LTR"; a null
			// Direction also counts as right-to-left.
			return !string.Equals(style.WritingMode, "lr-tb", StringComparison.InvariantCultureIgnoreCase)
				|| !string.Equals(style.Direction, "LTR", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Gets the default border style
		/// </summary>
		public static string GetDefaultBorderStyle(this IStyle evaluator)
		{
			// With no style, borders are reported as "none" rather than throwing.
			if (evaluator == null)
				return "none";

			return evaluator.DefaultBorderStyle;
		}

		/// <summary>
		/// Gets the style of the specified border
		/// </summary>
		public static string GetBorderStyle(this IStyle evaluator, BorderType border, string defaultStyle)
		{
			if (evaluator == null)
				return "none";

			string result;
			switch (border)
			{
				case BorderType.Top:
					result = evaluator.TopBorderStyle;
					break;
				case BorderType.Left:
					result = evaluator.LeftBorderStyle;
					break;
				case BorderType.Right:
					result = evaluator.RightBorderStyle;
					break;
				case BorderType.Bottom:
					result = evaluator.BottomBorderStyle;
					break;
				default:
					return "none";
			}

			// An empty per-side style inherits the default style passed in by the caller.
			if (string.IsNullOrEmpty(result))
				result = defaultStyle;

			return result;
		}

		/// <summary>
		/// Gets the width of the specified border
		/// </summary>
		public static Length GetBorderWidth(this IStyle evaluator, BorderType border)
		{
			if (evaluator == null)
				return Length.Empty;

			Length result;
			switch (border)
			{
				case BorderType.Top:
					result = evaluator.TopBorderWidth;
					break;
				case BorderType.Left:
					result = evaluator.LeftBorderWidth;
					break;
				case BorderType.Right:
					result = evaluator.RightBorderWidth;
					break;
				case BorderType.Bottom:
					result = evaluator.BottomBorderWidth; break;
				default:
					return Length.Empty;
			}

			// A zero width is treated like an undefined one, so a side cannot be set narrower than
			// the default width.
			if (result.IsUndefined || result.ToTwips() == 0)
				result = evaluator.DefaultBorderWidth;
			return result;
		}

		/// <summary>
		/// Gets color for the borders
		/// </summary>
		public static Color GetBorderColor(this IStyle evaluator, BorderType border, string defaultColor)
		{
			return evaluator.GetBorderColorAsString(border, defaultColor).ToColor();
		}

		/// <summary>
		/// Gets color for the borders
		/// </summary>
		public static string GetBorderColorAsString(this IStyle evaluator, BorderType border, string defaultColor)
		{
			if (evaluator == null)
				return string.Empty;

			string result;
			switch (border)
			{
				case BorderType.Top:
					result = evaluator.TopBorderColor;
					break;
				case BorderType.Left:
					result = evaluator.LeftBorderColor;
					break;
				case BorderType.Right:
					result = evaluator.RightBorderColor;
					break;
				case BorderType.Bottom:
					result = evaluator.BottomBorderColor;
					break;
				default:
					return string.Empty;
			}

			// An empty per-side color falls back to the caller's default color.
			if (string.IsNullOrEmpty(result))
				result = defaultColor;

			return result;
		}

		/// <summary>
		/// Get Vertical Alinment in String Line Alignment.
		/// </summary>
		/// <param name="style">Style on item</param>
		/// <returns>Value String Line Alignment.</returns>
		public static StringLineAlignmentEx GetVerticalAlignment(this IStyle style)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			var alignEx = style.VerticalAlign;
			// An unset vertical alignment means Top; any value other than Top or Middle, including
			// unknown strings, resolves to Far.
			if (string.IsNullOrEmpty(alignEx))
				return StringLineAlignmentEx.Near;
			if (string.Equals(alignEx, "Top", StringComparison.InvariantCultureIgnoreCase))
				return StringLineAlignmentEx.Near;
			if (string.Equals(alignEx, "Middle", StringComparison.InvariantCultureIgnoreCase))
				return StringLineAlignmentEx.Center;
			return StringLineAlignmentEx.Far;
		}

		internal static bool IsGeneralAlignment(string textAlign)
		{
			return string.IsNullOrEmpty(textAlign) || string.Equals(textAlign, "General", StringComparison.InvariantCultureIgnoreCase);
		}

		internal static StringAlignmentEx GetNumericOrDateAlignment(object evaluatedValue)
		{
			// Null is neither a number nor a date, so it aligns Near.
			if (IsValueNumber(evaluatedValue) || IsValueDateOrTime(evaluatedValue))
				return StringAlignmentEx.Far;
			return StringAlignmentEx.Near;
		}

		static bool IsValueNumber(object value)
		{
			if (value == null)
				return false;
			return ObjectExtensions.IsNumber(value);
		}

		static bool IsValueDateOrTime(object value)
		{
			if (value == null)
				return false;
			return value is DateTime || value is TimeSpan;
		}

		/// <summary>
		/// Gets <see cref="FontInfo"/> set depending on passed <see cref="IStyle"/> parameters.
		/// </summary>
		/// <param name="style">Style parameters for font creation.</param>
		/// <returns>Generated font.</returns>
		public static FontInfo GetDrawingFont(this IStyle style)
		{
			FontInfo font = null;
			if (style is IStyleExtended extended)
				font = extended.FontInfo; //Possible chance to avoid many FontInfo instantiations
			if (font == null)
			{
				// FontInfo takes the size in points while the other measurements here are in
				// twips.
				float fsize = style.FontSize.ToPoints();
				font = new FontInfo(style.FontFamily, fsize, style.FontStyle, style.FontWeight,
					style.TextDecoration);
			}

			return font;
		}

		/// <summary>
		/// Gets <see cref="StringFormatEx"/> set depending on passed <see cref="IStyle"/> parameters.
		/// </summary>
		/// <param name="style">Style parameters for creation specific string format object.</param>
		/// <param name="boundHeight">Height of style owner <see cref="ReportItem"/>.</param>
		/// <param name="reportCulture">Culture used for date/number formatting.</param>
		/// <returns>String format object.</returns>
		public static StringFormatEx GetStringFormat(this IStyle style, float boundHeight, CultureInfo? reportCulture = null)
		{
			StringFormatEx stringFormat;
			if (style is IStyleExtended extended)
			{
				// An extended style builds its own format, so the report culture and
				// FixStringFormat are not applied on this path.
				stringFormat = extended.GetStringFormat(boundHeight);
			}
			else
			{
				stringFormat = style.GetStringFormatCore(reportCulture ?? CultureInfo.CurrentCulture, boundHeight);
				// The wrap, trimming and spacing settings are applied after the core format and
				// override its horizontal alignment even when boundHeight is zero.
				FixStringFormat(style, stringFormat);
			}

			return stringFormat;
		}

		static StringFormatEx GetStringFormatCore(this IStyle style, CultureInfo culture, float boundHeight)
		{
			// LineLimit starts true for horizontal text; FixStringFormat clears it for vertical
			// text.
			var stringFormat = new StringFormatEx() { LineLimit = true }; //apply hardcoded value of style builder

			if (style != null)
			{
				stringFormat.IsVertical = style.IsVertical();
				stringFormat.IsRightToLeft = style.IsRightToLeft();

				//Alignment is very important for calculating a position of a line in the list of lines. So we need to take it into account on estimation stage
				if (boundHeight > 0) //do not apply alignment to align the placeholder, only the actual value
				{
					stringFormat.LineAlignment = style.GetVerticalAlignment();
					stringFormat.Alignment = style.GetHorizontalAlignment();
				}
			}

			return stringFormat;
		}

		/// <summary>
		/// Fixes strinf format parameters according to specific style parametsrs
		/// </summary>
		/// <param name="style"></param>
		/// <param name="stringFormat"></param>
		public static void FixStringFormat(this IStyle style, StringFormatEx stringFormat)
		{
			var wrapMode = style.WrapMode;
			if (string.Equals(wrapMode, "NoWrap", StringComparison.InvariantCultureIgnoreCase))
			{
				// Without wrapping, text is trimmed at a character unless shrink-to-fit is on, in
				// which case nothing is trimmed.
				stringFormat.Trimming = style.ShrinkToFit
					? StringTrimmingEx.None
					: StringTrimmingEx.Character;
				stringFormat.WrapMode = WrapMode.NoWrap;
			}
			else if (string.Equals(wrapMode, "CharWrap", StringComparison.InvariantCultureIgnoreCase))
			{
				stringFormat.Trimming = StringTrimmingEx.Character;
				stringFormat.WrapMode = WrapMode.CharWrap;
			}
			else
			{
				// Any wrap mode other than NoWrap or CharWrap, including null, gives word
				// wrapping.
				stringFormat.Trimming = StringTrimmingEx.Word;
				stringFormat.WrapMode = WrapMode.WordWrap;
			}

			stringFormat.Alignment = style.GetHorizontalAlignment();
			stringFormat.TextJustify = GetTextJustify(style.TextJustify);

			stringFormat.LineSpacing = style.LineSpacing.ToTwips();
			stringFormat.CharacterSpacing = style.CharacterSpacing.ToTwips();

			if (style is IUprightTextStyle uprightTextStyle)
				stringFormat.UprightInVerticalText = GetUprightTextMode(uprightTextStyle.UprightInVerticalText);

			// Vertical text turns off both line limiting and NoClip.
			if (style.IsVertical())
			{
				stringFormat.LineLimit = false;
				stringFormat.NoClip = false;
			}
		}

		static TextJustify GetTextJustify(string textJustify)
		{
			if (string.Equals(textJustify, "distribute", StringComparison.InvariantCultureIgnoreCase))
				return TextJustify.Distribute;
			if (string.Equals(textJustify, "distributealllines", StringComparison.InvariantCultureIgnoreCase))
				return TextJustify.DistributeAllLines;

			return TextJustify.Auto;
		}

		static UprightTextMode GetUprightTextMode(string uprightText)
		{
			if (string.Equals(uprightText, "Digits", StringComparison.InvariantCultureIgnoreCase))
				return UprightTextMode.Digits;
			if (string.Equals(uprightText, "DigitsAndLatinLetters", StringComparison.InvariantCultureIgnoreCase))
				return UprightTextMode.DigitsAndLatinLetters;

			return UprightTextMode.None;
		}
	}
}
