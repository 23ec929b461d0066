/*
 * Turns loosely typed report values into numbers, enum members and chart option objects, falling
 * back to defaults instead of throwing; the style and rule builders use its pixel factor and
 * option factories.
 */
using System;
using System.Drawing;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class OptionValueConverter
	{
		/// <summary>
		/// 1440 twips per inch over 96 pixels per inch, so 30 twips divide to 2 px.
		/// </summary>
		public const float TwipsPerPx = 15f;

		/// <summary>
		/// Matches names case-insensitively; any failure, null input included, yields default(T).
		/// </summary>
		public static T ParseEnum<T>(string enumValue)
		{
			try
			{
				return (T)Enum.Parse(typeof(T), enumValue, true);
			}
			catch
			{
			}

			return default(T);
		}

		public static double ConvertToDouble(object value)
		{
			double result = Double.NaN;
			if (value == null || value is string && (string)value == string.Empty)
				return result;
			try
			{
				result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			catch
			{
			}
			return result;
		}

		public static double? ConvertToNullableDouble(this object value)
		{
			double result = Double.NaN;
			// Only null or empty input gives null; input that fails conversion still comes back as
			// NaN.
			if (value == null || value is string && (string)value == string.Empty)
				return null;
			try
			{
				result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			catch
			{
			}
			return result;
		}

		public static IValueOption CreateValueOption(double value, ValueOptionType type)
		{
			return new _ValueOption
			{
				type = type,
				value = value
			};
		}

		public static IColorOption CreateColorOption(string c)
		{
			// Alpha is written in the 0–1 range of CSS rgba.
			Color color = c.ToColor();
			return new _CssColorOption
			{
				color = String.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", color.R, color.G, color.B, color.A / 255.0)
			};
		}
	}
}
