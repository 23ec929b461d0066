/*
 * Holds the designer's zoom presets and converts between zoom factors and percent strings. Factors
 * are kept between 0.5 and 4: Fit clamps into that range, while Validate throws outside it.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ZoomHelper
    {
        public const float MinZoomValue = 0.5f;
        public const float MaxZoomValue = 4f;

        private static readonly IList<float> __zoomValues = new List<float>
        {
            0.50f,
            0.75f,
            1f,
            1.5f,
            2f,
            2.5f,
            3f,
            3.5f,
            4f
        }.AsReadOnly();

        /// <summary>
        /// Preset labels in the same order as Values; for example 0.75 becomes "75%".
        /// </summary>
        public static IList<string> ValueStrings { get; } = __zoomValues.Select(FloatToPercent).ToList().AsReadOnly();

        public static IList<float> Values
        {
            get { return __zoomValues; }
        }

        public static string FloatToPercent(float zoom)
        {
            // Rounds to the nearest whole percent, so 1.5 gives "150%".
            return ((int)System.Math.Round(zoom * 100)) + "%";
        }

        /// <summary>
        /// Converts a percent string to a float value.
        /// </summary>
        /// <param name="str">String to convert.</param>
        /// <param name="value">Float value.</param>
        /// <returns>Return false for wrong inputs.</returns>
        public static bool PercentToFloat(string str, out float value)
        {
            // Surrounding whitespace and percent signs are stripped, so " 75% " parses as 75 and
            // yields 0.75; null makes parsing fail. Numbers follow the current UI culture's
            // format.
            str = str?.Trim().Trim('%');
            var result = float.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentUICulture, out value);
            if (result)
            {
                value /= 100;
            }
            return result;
        }

        /// <summary>
        /// On a parse failure scaleFactor is left unchanged; otherwise it is clamped, so "500%"
        /// sets 4.
        /// </summary>
        public static bool SetScaleFactor(string value, ref float scaleFactor)
        {
            float zoom;
            bool convertResult = PercentToFloat(value, out zoom);
            if (convertResult)
            {
                scaleFactor = Fit(zoom);
            }
            return convertResult;
        }

        public static float Fit(float zoom)
        {
            // For example 0.2 becomes 0.5, 5 becomes 4, and 3 stays 3.
            return System.Math.Min(System.Math.Max(zoom, MinZoomValue), MaxZoomValue);
        }

        public static void Validate(float zoom, string prefix)
        {
            if (zoom < MinZoomValue || zoom > MaxZoomValue)
            {
                throw new System.ArgumentException(
                    string.Format(CommonResources.DesignerZoomValueException, zoom, prefix, MaxZoomValue, MinZoomValue));
            }
        }
    }
}
