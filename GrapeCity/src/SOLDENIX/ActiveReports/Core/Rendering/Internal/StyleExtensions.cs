/*
 * Extension methods that read an IStyle and turn its string and Length settings into layout
 * numbers and text drawing settings. The border helpers pick the side-specific style, width or
 * color and fall back to the style's defaults when a side is unset, and widths are converted to
 * twips. The alignment, direction and wrapping helpers feed GetStringFormat, which builds a
 * StringFormatEx from these settings unless an IStyleExtended supplies its own. String settings
 * are compared case-insensitively, and unrecognized values fall back to a fixed default.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;
	internal static class StyleExtensions
	{
		/// <summary>
		/// Sums only top and bottom padding, in twips; border widths are not added.
		/// </summary>
		public static float VertMarginsAndBorders(this IStyle style)
		{
			return style.PaddingTop.ToTwips() + style.PaddingBottom.ToTwips();
		}

		public static float HorzMarginsAndBorders(this IStyle style)
		{
			return style.PaddingLeft.ToTwips() + style.PaddingRight.ToTwips();
		}

		public static float GetBorderWidthTwips(this IStyle style, BorderType type)
		{
			return GetBorderWidth(style, type).ToTwips();
		}

		/// <summary>
		/// A border whose style parses to None contributes 0; otherwise its resolved width counts,
		/// so a Top border styled 'none' measures 0 even if its width is set.
		/// </summary>
		public static float GetActualBorderWidth(this IStyle style, BorderType type)
		{
			return StyleParser.ParseBorderStyle(style.GetBorderStyle(type, style.GetDefaultBorderStyle())) == BorderDrawingStyle.None ? 0 : GetBorderWidth(style, type).ToTwips();
		}

		/// <summary>
		/// A null style or an unknown side gives 'none'; an empty side style takes the supplied
		/// default.
		/// </summary>
		public static string GetBorderStyle(this IStyle style, BorderType type, string defaultBorderStyle)
		{
			if (style == null)
				return "none";
			string borderStyle;
			switch (type)
			{
				case BorderType.Top:
					borderStyle = style.TopBorderStyle;
					break;
				case BorderType.Left:
					borderStyle = style.LeftBorderStyle;
					break;
				case BorderType.Right:
					borderStyle = style.RightBorderStyle;
					break;
				case BorderType.Bottom:
					borderStyle = style.BottomBorderStyle;
					break;
				default:
					return "none";
			}
			if (string.IsNullOrEmpty(borderStyle))
				borderStyle = defaultBorderStyle;
			
			return borderStyle;
		}

		public static string GetDefaultBorderStyle(this IStyle style)
		{
			if (style == null)
				return "none";
			return style.DefaultBorderStyle;
		}

		/// <summary>
		/// Gets thickness of the specified border.
		/// </summary>
		/// <remarks>
		/// If the border thickness is not specified (<see cref="Length.Empty"/>) the value of
		/// <see cref="IStyle.DefaultBorderWidth"/> is returned.
		/// </remarks>
		public static Length GetBorderWidth(this IStyle style, BorderType type)
		{
			// A null style or an unknown side gives Length.Empty.
			if (style == null)
				return Length.Empty;
			Length width;
			switch (type)
			{
				case BorderType.Top:
					width = style.TopBorderWidth;
					break;
				case BorderType.Left:
					width = style.LeftBorderWidth;
					break;
				case BorderType.Right:
					width = style.RightBorderWidth;
					break;
				case BorderType.Bottom:
					width = style.BottomBorderWidth;
					break;
				default:
					return Length.Empty;
			}

			// An unset or zero side width takes DefaultBorderWidth, so a Top width of 0pt with a
			// 1pt default yields 1pt.
			if (width.IsUndefined || width.ToTwips() == 0)
				width = style.DefaultBorderWidth;
			return width;
		}

		public static Color GetBorderColor(this IStyle style, BorderType type, string defaultBorderColor)
		{
			return GetBorderColorAsString(style, type, defaultBorderColor).ToColor();
		}

		/// <summary>
		/// A null style or an unknown side gives an empty string; an empty side color takes the
		/// supplied default.
		/// </summary>
		public static string GetBorderColorAsString(this IStyle style, BorderType type, string defaultBorderColor)
		{
			if (style == null)
				return string.Empty;

			string borderColor;
			switch (type)
			{
				case BorderType.Top:
					borderColor = style.TopBorderColor;
					break;
				case BorderType.Left:
					borderColor = style.LeftBorderColor;
					break;
				case BorderType.Right:
					borderColor = style.RightBorderColor;
					break;
				case BorderType.Bottom:
					borderColor = style.BottomBorderColor;
					break;
				default:
					return string.Empty;
			}
			if (string.IsNullOrEmpty(borderColor))
				borderColor = defaultBorderColor;
			return borderColor;
		}

		public static bool IsVertical(this IStyle style)
		{
            // Any writing mode other than 'lr-tb', including null or empty, counts as vertical.
            return !string.Equals(style.WritingMode, "lr-tb", StringComparison.OrdinalIgnoreCase);
		}

		public static bool HasBackgroundImage(this IStyle style)
		{
			if (style == null)
				return false;
			object backImg = style.BackgroundImageValue;
			if (backImg is string s)
				return s.Length > 0;
			return backImg != null;
		}

		public static bool IsRightToLeft(this IStyle style)
		{
			if (style == null)
				throw new ArgumentNullException("style");
            // Reports right-to-left when the writing mode is not 'lr-tb' or the direction is not
            // 'LTR', so every vertical mode also counts as right-to-left.
            return !string.Equals(style.WritingMode, "lr-tb", StringComparison.InvariantCultureIgnoreCase) ||
                   !string.Equals(style.Direction, "LTR", StringComparison.InvariantCultureIgnoreCase);
		}

		public static StringLineAlignmentEx GetVerticalAlignment(this IStyle style, object value)
		{
			if (style == null)
				throw new ArgumentNullException("style");

			// An empty value or 'Top' gives Near and 'Middle' gives Center; anything else, such as
			// 'Bottom' or a misspelled value, gives Far.
			var align = style.VerticalAlign;
			if (string.IsNullOrEmpty(align))
				return StringLineAlignmentEx.Near;

			if (string.Equals(align, "Top", StringComparison.InvariantCultureIgnoreCase))
				return StringLineAlignmentEx.Near;
			if (string.Equals(align, "Middle", StringComparison.InvariantCultureIgnoreCase))
				return StringLineAlignmentEx.Center;

			return StringLineAlignmentEx.Far;
		}

		public static StringAlignmentEx GetHorizontalAlignment(this IStyle style, object value)
		{
			if (style == null)
				throw new ArgumentNullException("style");

			var align = style.TextAlign;
			// For an empty or 'General' setting, numbers, DateTime and TimeSpan values align Far
			// and everything else aligns Near; the overloads without a value pass string.Empty, so
			// 'General' maps to Near there.
			if (string.IsNullOrEmpty(align) || string.Equals(align, "General", StringComparison.InvariantCultureIgnoreCase))
				return IsNumeric(value) || IsDateOrTime(value) ? StringAlignmentEx.Far : StringAlignmentEx.Near;

			if (string.Equals(align, "Left", StringComparison.InvariantCultureIgnoreCase))
				return StringAlignmentEx.Near;
			if (string.Equals(align, "Center", StringComparison.InvariantCultureIgnoreCase))
				return StringAlignmentEx.Center;
			if (string.Equals(align, "Justify", StringComparison.InvariantCultureIgnoreCase))
				return StringAlignmentEx.Justify;
			
			// Any unrecognized TextAlign, such as 'Right', aligns Far.
			return StringAlignmentEx.Far;
		}

		public static StringLineAlignmentEx GetVerticalAlignment(this IStyle style)
		{
			return GetVerticalAlignment(style, string.Empty);
		}

		public static StringAlignmentEx GetHorizontalAlignment(this IStyle style)
		{
			return GetHorizontalAlignment(style, string.Empty);
		}

		private static bool IsNumeric(object value)
		{
			if (value == null)
				return false;

			return value.IsNumber();
		}

		private static bool IsDateOrTime(object value)
		{
			if (value == null)
				return false;

			return value is DateTime || value is TimeSpan;
		}

		/// <summary>
		/// A font already prepared by an IStyleExtended is preferred; otherwise one is built from
		/// the style's font settings, with the size in points.
		/// </summary>
		public static FontInfo GetDrawingFont(this IStyle style)
		{
			FontInfo fontInfo = null;
			if (style is IStyleExtended extStyle)
				fontInfo = extStyle.FontInfo;

			if (fontInfo == null)
			{
				var fontSize = style.FontSize.ToPoints();
				fontInfo = new FontInfo(style.FontFamily, fontSize, style.FontStyle, style.FontWeight, style.TextDecoration);
			}
			return fontInfo;
		}

		/// <summary>
		/// An IStyleExtended supplies a finished format; otherwise a base format is built for the
		/// given culture, or the current culture when none is given, and FixStringFormat then adds
		/// the wrapping and spacing settings.
		/// </summary>
		public static StringFormatEx GetStringFormat(this IStyle style, float height, System.Globalization.CultureInfo culture = null)
		{
			StringFormatEx format;
			if (style is IStyleExtended styleExt)
				format = styleExt.GetStringFormat(height);
			else
			{
				format = style.GetStringFormat(culture ?? System.Globalization.CultureInfo.CurrentCulture, height);
				style.FixStringFormat(format);
			}

			return format;
		}

		private static StringFormatEx GetStringFormat(this IStyle style, System.Globalization.CultureInfo culture, float height)
		{
			// Line limiting is on by default; alignment is set here only when the height is
			// positive, and FixStringFormat sets horizontal alignment again in every case.
			var format = new StringFormatEx { LineLimit = true };
			if (style != null)
			{
				format.IsVertical = style.IsVertical();
				format.IsRightToLeft = style.IsRightToLeft();
				if (height > 0)
				{
					format.LineAlignment = style.GetVerticalAlignment();
					format.Alignment = style.GetHorizontalAlignment();
				}
			}

			return format;
		}

		public static void FixStringFormat(this IStyle style, StringFormatEx format)
		{
			// 'NoWrap' uses ellipsis trimming unless ShrinkToFit is set, 'CharWrap' trims by
			// character, and any other value, including null, falls back to word wrap and word
			// trimming.
			string wrapMode = style.WrapMode;
			if (string.Equals(wrapMode, "NoWrap", StringComparison.InvariantCultureIgnoreCase))
			{
				format.Trimming = style.ShrinkToFit ? StringTrimmingEx.None : StringTrimmingEx.EllipsisCharacter;
				format.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.NoWrap;
			}

			else if (string.Equals(wrapMode, "CharWrap", StringComparison.InvariantCultureIgnoreCase))
			{
				format.Trimming = StringTrimmingEx.Character;
				format.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.CharWrap;
			}
			else
			{
				format.Trimming = StringTrimmingEx.Word;
				format.WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.WordWrap;
			}

			format.Alignment = style.GetHorizontalAlignment();
			format.TextJustify = GetTextJustify(style.TextJustify);
			// Line and character spacing are converted to twips like the other measurements.
			format.LineSpacing = style.LineSpacing.ToTwips();
			format.CharacterSpacing = style.CharacterSpacing.ToTwips();

			if (style is IUprightTextStyle uprightStyle)
				format.UprightInVerticalText = GetUprightInVerticalText(uprightStyle.UprightInVerticalText);

			// Vertical text turns off line limiting and sets NoClip to false, overriding the
			// defaults made by the builder.
			if (style.IsVertical())
			{
				format.LineLimit = false;
				format.NoClip = false;
			}
		}

		/// <summary>
		/// Only 'distribute' and 'distributealllines' are recognized; anything else gives Auto.
		/// </summary>
		private static TextJustify GetTextJustify(string textJustify)
		{
			if (string.Equals(textJustify, "distribute", StringComparison.InvariantCultureIgnoreCase))
				return TextJustify.Distribute;
			if (string.Equals(textJustify, "distributealllines", StringComparison.InvariantCultureIgnoreCase))
				return TextJustify.DistributeAllLines;
			return TextJustify.Auto;
		}

		/// <summary>
		/// Only 'Digits' and 'DigitsAndLatinLetters' are recognized; anything else gives None.
		/// </summary>
		private static UprightTextMode GetUprightInVerticalText(string uprightInVerticalText)
		{
			if (string.Equals(uprightInVerticalText, "Digits", StringComparison.InvariantCultureIgnoreCase))
				return UprightTextMode.Digits;
			if (string.Equals(uprightInVerticalText, "DigitsAndLatinLetters", StringComparison.InvariantCultureIgnoreCase))
				return UprightTextMode.DigitsAndLatinLetters;
			return UprightTextMode.None;
		}
	}
}
