/*
 * Defines the designer zoom range of 50% to 400%, a fixed list of preset levels with matching
 * percent labels, and conversions between percent text and scale factors. SetScaleFactor parses
 * text and then clamps it with Fit, while Validate throws for out-of-range values instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ZoomLevels
	{
		public const float MinZoomValue = 0.5f;

		public const float MaxZoomValue = 4f;

		private static readonly IList<float> __zoomValues;

		private static readonly IList<string> __stringValues;

		public static IList<string> ValueStrings => __stringValues;

		public static IList<float> Values => __zoomValues;

		public static string FloatToPercent(float zoom)
		{
			// Rounds to a whole percent: 1.5 gives 150% and 0.5 gives 50%.
			return Math.Round(zoom * 100f).ToString("###0") + "%";
		}

		public static bool PercentToFloat(string stringValue, out float value)
		{
			// Trims spaces and then percent signs, and parses in the current UI culture, so " 150%
			// " becomes 1.5. Null input fails the parse.
			stringValue = stringValue?.Trim().Trim('%');
			bool success = float.TryParse(stringValue, NumberStyles.Float, CultureInfo.CurrentUICulture, out value);
			if (success)
			{
				value /= 100f;
			}
			return success;
		}

		public static bool SetScaleFactor(string value, ref float valueDst)
		{
			if (PercentToFloat(value, out var value2))
			{
				valueDst = Fit(value2);
				return true;
			}
			return false;
		}

		public static float Fit(float value)
		{
			// Clamps into range: 5 becomes 4 and 0.1 becomes 0.5.
			return Math.Min(Math.Max(value, 0.5f), 4f);
		}

		public static void Validate(float value, string paramName)
		{
			if (value < 0.5f || value > 4f)
			{
				throw new ArgumentException(string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.DesignerZoomValueException, value, paramName, 4f, 0.5f));
			}
		}

		static ZoomLevels()
		{
			__zoomValues = new List<float>
			{
				0.5f,
				0.75f,
				1f,
				1.5f,
				2f,
				2.5f,
				3f,
				3.5f,
				4f
			}.AsReadOnly();
			// The labels come from the same preset list, so both lists stay index-aligned.
			__stringValues = __zoomValues.Select(FloatToPercent).ToList().AsReadOnly();
		}
	}
}
