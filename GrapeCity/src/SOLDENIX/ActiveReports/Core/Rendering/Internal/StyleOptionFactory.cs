/*
 * Builds chart style options (element, line, text, padding, data point and decoration) from report
 * style properties. Colors go through OptionValueConverter to rgba strings, lengths are turned
 * into pixels via twips, and border style names become dash-array strings. Several builders parse
 * DefaultBorderStyle as a BorderDrawingStyle name, so a style whose border name does not parse
 * makes them throw.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using FontWeight = GrapeCity.ActiveReports.Drawing.FontWeight;
	static class StyleOptionFactory
	{
		public static _StyleOption GetElementStyle(IStyle s)
		{
			// Background color feeds both backgroundColor and fill; an empty border color leaves
			// stroke null.
			return new _StyleOption()
			{
				backgroundColor = OptionValueConverter.CreateColorOption(s.BackgroundColor),
				fill = OptionValueConverter.CreateColorOption(s.BackgroundColor),
				stroke = string.IsNullOrEmpty(s.DefaultBorderColor) ? null : OptionValueConverter.CreateColorOption(s.DefaultBorderColor),
				strokeDasharray = GetDashArray(s),
				strokeWidth = GetStrokeWidth(s)
			};
		}

		public static _LineStyleOption GetLineStyle(this IStyle s)
		{
			return new _LineStyleOption
			{
				stroke = string.IsNullOrEmpty(s.DefaultBorderColor) ? null : OptionValueConverter.CreateColorOption(s.DefaultBorderColor),
				strokeWidth = GetStrokeWidth(s),
				strokeDasharray = GetDashArray(s)
			};
		}

		public static _TextStyleOption GetTextStyle(this IStyle s)
		{
			GrapeCity.DataVisualization.Chart.FontStyle fontStyle;
			// A failed parse leaves the enum's default value; font style ignores case, font weight
			// does not.
			Enum.TryParse(s.FontStyle, true, out fontStyle);

			FontWeight fontWeight;
			Enum.TryParse(s.FontWeight, out fontWeight);

			// Only "tb-rl", in any case, gives vertical text; every other value is horizontal.
			var writingMode = string.Equals(s.WritingMode, "tb-rl", StringComparison.InvariantCultureIgnoreCase)
				? global::GrapeCity.DataVisualization.Chart.TextWritingMode.Vertical
				: global::GrapeCity.DataVisualization.Chart.TextWritingMode.Horizontal;

			// Font size is sent as points with a unit suffix, so a 10-point size becomes "10pt".
			return new _TextStyleOption()
			{
				color = s.Color,
				fontFamily = s.FontFamily,
				fontSize = s.FontSize.ToPoints() + "pt",
				fontStyle = fontStyle,
				fontWeight = CorrectFontWeight(fontWeight),
				textDecoration = GetTextDecorationOption(s),
				writingMode = writingMode
			};
		}

		/// <summary>
		/// Bolder and Lighter are replaced by Heavy and Thin; every weight is then returned as its
		/// underlying integer in text.
		/// </summary>
		static string CorrectFontWeight(FontWeight fontWeight)
		{
			switch (fontWeight)
			{
				case FontWeight.Bolder:
					fontWeight = FontWeight.Heavy;
					break;
				case FontWeight.Lighter:
					fontWeight = FontWeight.Thin;
					break;
			}
			return ((int)fontWeight).ToString();
		}

		public static _PaddingOption GetPaddings(this IStyle s)
		{
			return new _PaddingOption()
			{
				left = OptionValueConverter.CreateValueOption(s.PaddingLeft.ToTwips() / OptionValueConverter.TwipsPerPx, ValueOptionType.Pixel),
				right = OptionValueConverter.CreateValueOption(s.PaddingRight.ToTwips() / OptionValueConverter.TwipsPerPx, ValueOptionType.Pixel),
				top = OptionValueConverter.CreateValueOption(s.PaddingTop.ToTwips() / OptionValueConverter.TwipsPerPx, ValueOptionType.Pixel),
				bottom = OptionValueConverter.CreateValueOption(s.PaddingBottom.ToTwips() / OptionValueConverter.TwipsPerPx, ValueOptionType.Pixel)
			};
		}

		public static float GetStrokeWidth(this IStyle s)
		{
			// A "none" border in any case has width 0; otherwise the border width in twips is
			// divided by 15, so 30 twips gives 2.
			return s.DefaultBorderStyle.ToLower() == "none" ? 0 : s.DefaultBorderWidth.ToTwips() / OptionValueConverter.TwipsPerPx;
		}

		public static string GetDashArray(this IStyle s)
		{
			// Case-insensitive name lookup; throws when the name is not a BorderDrawingStyle
			// member.
			return GetDashArray((BorderDrawingStyle)Enum.Parse(typeof(BorderDrawingStyle), s.DefaultBorderStyle, true));
		}

		/// <summary>
		/// Line or area parts (fill, stroke) come from the plot config's style and symbol parts
		/// from s. Symbol size is 10 unless the config also implements IPlotConfig4.
		/// </summary>
		public static _DataPointStyleOption GetDataPointStyle(IPlotConfig pc, IStyle s, SymbolShape symbolShape, double opacity, double symbolOpacity)
		{
			bool borderStyleIsNotNone = s.DefaultBorderStyle.ToLower() != "none";
			var chartStyle = pc.Style;
			int symbolSize = 10;
			var newPlotConfig = pc as IPlotConfig4;
			if(newPlotConfig != null)
			{
				symbolSize = newPlotConfig.SymbolSize;
			}

			var dataPointStyle = new _DataPointStyleOption()
			{
				opacity = opacity,
				fill = string.IsNullOrEmpty(chartStyle.BackgroundColor) ? null : OptionValueConverter.CreateColorOption(chartStyle.BackgroundColor),
				stroke = string.IsNullOrEmpty(chartStyle.DefaultBorderColor) ? null : OptionValueConverter.CreateColorOption(chartStyle.DefaultBorderColor),
				strokeWidth = GetStrokeWidthOption(chartStyle),
				strokeDasharray = GetDashArray(chartStyle),
				strokeOpacity = opacity,
				symbolOpacity = symbolOpacity,
				symbolShape = CorrectSymbolShape(symbolShape),
				symbolFill = string.IsNullOrEmpty(s.BackgroundColor) ? null : OptionValueConverter.CreateColorOption(s.BackgroundColor),
				symbolStroke = borderStyleIsNotNone && !string.IsNullOrEmpty(s.DefaultBorderColor) ? OptionValueConverter.CreateColorOption(s.DefaultBorderColor) : null,
				symbolStrokeWidth = GetStrokeWidth(s),
				symbolStrokeDasharray = borderStyleIsNotNone ? GetDashArray(s) : null,
				symbolStrokeOpacity = symbolOpacity,
				symbolSize = symbolSize
			};
			// With a "none" border the symbol stroke width becomes null instead of the 0
			// GetStrokeWidth gives, matching the null symbol stroke and dash array.
			if (!borderStyleIsNotNone)
			{
				dataPointStyle.symbolStrokeWidth = null;
			}

			return dataPointStyle;
		}

		/// <summary>
		/// Dotted gives "1, 1", Dashed "4, 4", DashDot "4, 4, 1, 4" and DashDotDot "4, 4, 1, 4, 1,
		/// 4"; any other style falls to "0".
		/// </summary>
		public static string GetDashArray(BorderDrawingStyle border)
		{

			switch (border)
			{
				case BorderDrawingStyle.Dotted:
					return "1, 1";
				case BorderDrawingStyle.Dashed:
					return string.Format("{0}, {1}", 4, 4);
				case BorderDrawingStyle.DashDot:
					return string.Format("{0}, {1}, 1, {2}", 4, 4, 4);
				case BorderDrawingStyle.DashDotDot:
					return string.Format("{0}, {1}, 1, {2}, 1, {3}", 4, 4, 4, 4);
				default:
					return "0";
			}
		}

		public static _TextDecorationOption GetTextDecorationOption(this IStyle s)
		{
			// Each flag is a case-insensitive substring check, so a value naming both underline
			// and linethrough sets both.
			return new _TextDecorationOption
			{
				lineThrough = s.TextDecoration.ToLowerInvariant().Contains("linethrough"),
				underline = s.TextDecoration.ToLowerInvariant().Contains("underline"),
				overline = s.TextDecoration.ToLowerInvariant().Contains("overline"),
			};
		}

		static string CorrectSymbolShape(SymbolShape symbolShape)
		{
			// Default maps to null so no shape is set; other members are sent by name.
			return symbolShape == SymbolShape.Default ? null : symbolShape.ToString();
		}

		/// <summary>
		/// Applies the same pixel width to all four sides.
		/// </summary>
		public static _StrokeWidthOption GetStrokeWidthOption(IStyle style)
		{
			var sw = GetStrokeWidth(style);
			return new _StrokeWidthOption
			{
				left = sw,
				right = sw,
				top = sw,
				bottom = sw
			};
		}
	}
}
