/*
 * Extension methods that turn HTML color strings into Color values, scale alpha by a percentage,
 * and format colors back as a name or a hex string, with ToHtml choosing a name only when the
 * converter's color map holds it.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	public static class ColorExtension
	{
		public static Color ToColor(this string htmlColorName)
		{
			if (!string.IsNullOrEmpty(htmlColorName))
			{
				return HtmlColorConverter.FromHtml(htmlColorName);
			}
			// Null or empty input yields a fully transparent color and the converter is not
			// called.
			return Color.Transparent;
		}

		public static Color ToColor(this string htmlColorName, Color def)
		{
			if (!string.IsNullOrEmpty(htmlColorName))
			{
				return HtmlColorConverter.FromHtml(htmlColorName);
			}
			return def;
		}

		public static Color ApplyTransparency(this Color color, double transparency)
		{
			// Transparency is a percentage; zero, negative or NaN leave the color unchanged.
			// Example: alpha 255 at 40 gives 255 × 0.6 = 153.
			if (!(transparency > 0))
				return color;

			return Color.FromArgb ((byte)(color.A * (1 - (transparency / 100))), color.R, color.G, color.B);
		}

		public static bool IsTransparent(this Color color)
		{
			return color.A == 0;
		}

		public static bool IsKnownColor(this Color color)
		{
			return HtmlColorConverter.ColorMap.ContainsKey(color.Name.ToLower());
		}

		public static string ToRgbString(this Color color)
		{
			// Any alpha below 255 uses the eight-digit ARGB form, so red at alpha 128 gives
			// "#80FF0000".
			if (color.A != 255)
			{
				return $"#{color.ToArgb():X8}";
			}
			return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
		}

		public static string ToHtml(this Color color)
		{
			string htmlColor = "";
			if (color.IsEmpty)
			{
				htmlColor = string.Empty;
			}
			else if (color == Color.LightGray)
			{
				htmlColor = color.ToRgbString();
			}
			else if (color.IsKnownColor())
			{
				htmlColor = color.Name;
			}
			else
			{
				htmlColor = color.ToRgbString();
			}
			return htmlColor;
		}
	}
}
