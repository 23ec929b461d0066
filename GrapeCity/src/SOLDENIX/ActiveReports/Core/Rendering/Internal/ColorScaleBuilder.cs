/*
 * Maps a numeric value onto a two- or three-stop color scale and returns the blended color as an
 * RGB string. The public entry points put their bounds into an array in stop order and resolve
 * their color strings through ResolveColors. For each position, ResolveColors falls back to a gray
 * default when the string is empty, cannot be parsed or parses to an empty color. Interpolate then
 * finds the pair of stops around the value and blends each ARGB channel linearly. Bounds out of
 * order, or a value outside them, give transparent.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using FColor = System.Drawing.Color;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ColorScaleBuilder
	{
		/// <summary>
		/// Defaults are indexed by stop position, minimum first.
		/// </summary>
		private static readonly FColor[] ColorScale2DefaultColors = new FColor[2]
		{
			FColor.Silver,
			FColor.WhiteSmoke
		};

		private static readonly FColor[] ColorScale3DefaultColors = new FColor[3]
		{
			FColor.Silver,
			FColor.Gainsboro,
			FColor.WhiteSmoke
		};

		public static string GetColorScale3(double value, double minimum, double middle, double maximum, string minimumColor, string middleColor, string maximumColor)
		{
			double[] values = new double[3]
			{
				minimum,
				middle,
				maximum
			};
			return Interpolate(value, values, ResolveColors(minimumColor, middleColor, maximumColor));
		}

		public static string GetColorScale2(double value, double minimum, double maximum, string minimumColor, string maximumColor)
		{
			double[] values = new double[2]
			{
				minimum,
				maximum
			};
			return Interpolate(value, values, ResolveColors(minimumColor, maximumColor));
		}

		private static FColor[] ResolveColors(params string[] colors)
		{
			FColor[] array = new FColor[colors.Length];
			// The table is picked by count so that caller color i falls back to the default for
			// the same stop.
			FColor[] referenceColors = ((colors.Length == 3) ? ColorScale3DefaultColors : ColorScale2DefaultColors);
			for (int i = 0; i < colors.Length; i++)
			{
				array[i] = ParseColor(colors[i], referenceColors[i]);
			}
			return array;
		}

		private static FColor ParseColor(string hex, FColor defaultColor)
		{
			try
			{
				if (!string.IsNullOrEmpty(hex))
				{
					FColor fColor = hex.ToColor();
					if (!fColor.IsEmpty)
					{
						return fColor;
					}
				}
				return defaultColor;
			}
			catch (ArgumentException)
			{
				return defaultColor;
			}
		}

		private static string Interpolate(double value, double[] values, FColor[] colors)
		{
			int count = values.Length;
			// Guards the stop arrays, since the searches below index both arrays in parallel.
			if (values.Length == 0 || colors.Length != values.Length)
			{
				return FColor.Transparent.ToRgbString();
			}
			// BinarySearch below needs ascending stops; equal neighbours are allowed.
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] < values[i - 1])
				{
					return FColor.Transparent.ToRgbString();
				}
			}
			if (value < values[0])
			{
				return FColor.Transparent.ToRgbString();
			}
			if (value > values[count - 1])
			{
				return FColor.Transparent.ToRgbString();
			}
			// For stops 0, 50, 100 and value 50, this finds index 1 and returns the middle color
			// unblended.
			int index = Array.BinarySearch(values, value);
			if (index >= 0)
			{
				return colors[index].ToRgbString();
			}
			// The complement is the first stop above value; the range checks above keep it between
			// 1 and count-1, so index-1 is valid.
			index = ~index;
			double upperValue = values[index];
			double lowerValue = values[index - 1];
			FColor upperColor = colors[index];
			FColor lowerColor = colors[index - 1];
			// For stops 0 and 50 with value 25, fraction is 0.5; near-equal stops use 0 to avoid
			// dividing by zero.
			double fraction = ((!(Math.Abs(upperValue - lowerValue) < float.Epsilon)) ? ((value - lowerValue) / (upperValue - lowerValue)) : 0.0);
			// Each channel moves that fraction of the way from lower to upper and is truncated to
			// an int.
			int alpha = (int)((double)(int)lowerColor.A + (double)(upperColor.A - lowerColor.A) * fraction);
			int red = (int)((double)(int)lowerColor.R + (double)(upperColor.R - lowerColor.R) * fraction);
			int green = (int)((double)(int)lowerColor.G + (double)(upperColor.G - lowerColor.G) * fraction);
			int blue = (int)((double)(int)lowerColor.B + (double)(upperColor.B - lowerColor.B) * fraction);
			return FColor.FromArgb(alpha, red, green, blue).ToRgbString();
		}
	}
}
