/*
 * Converts zoom factors between floats and percent strings and keeps them within 0.5 to 4. It also
 * holds a fixed list of preset steps and their labels, such as "50%" and "150%".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ZoomConverter
	{
		public const float MinZoomValue = 0.5f;
		public const float MaxZoomValue = 4;

		private static readonly IList<float> __zoomValues = new List<float>
		{
			0.5f,
			0.75f,
			1f,
			1.5f,
			2,
			2.5f,
			3,
			3.5f,
			4
		}.AsReadOnly();
		private static readonly IList<string> __stringValues = __zoomValues.Select(FloatToPercent).ToList().AsReadOnly();

		public static IList<String> ValueStrings
		{
			get { return __stringValues; }
		}

		public static IList<float> Values
		{
			get { return __zoomValues; }
		}

		public static string FloatToPercent(float factor)
		{
			// The factor is scaled to a percentage and rounded to a whole number, so 0.75 gives
			// "75%".
			return ((int)Math.Round(factor * 100)).ToString() + "%";
		}

		/// <summary>
		/// Strips surrounding spaces and percent signs, parses in the current UI culture and
		/// divides by 100, so " 150% " gives 1.5. Null or unparsable text returns false with factor
		/// 0.
		/// </summary>
		public static bool PercentToFloat(string percent, out float factor)
		{
			percent = percent?.Trim().Trim('%');
			var result = float.TryParse(percent, NumberStyles.Float, CultureInfo.CurrentUICulture, out factor);
			if (result)
				factor = factor / 100F;
			return result;
		}

		/// <summary>
		/// On failure scaleFactor keeps its old value. "800%" parses to 8 and is clamped to 4.
		/// </summary>
		public static bool SetScaleFactor(string percent, ref float scaleFactor)
		{
			float factor;
			bool success = ZoomConverter.PercentToFloat(percent, out factor);
			if (success)
				scaleFactor = Fit(factor);
			return success;
		}

		public static float Fit(float scaleFactor)
		{
			return Math.Min(Math.Max(scaleFactor, MinZoomValue), MaxZoomValue);
		}

		public static void Validate(float value, string propertyName)
		{
			// Throws rather than clamping for values outside the same range.
			if (value < MinZoomValue || value > MaxZoomValue)
				throw new ArgumentException(
					string.Format(
						CommonResources.DesignerZoomValueException, value, propertyName, MaxZoomValue, MinZoomValue));
		}
	}
}
