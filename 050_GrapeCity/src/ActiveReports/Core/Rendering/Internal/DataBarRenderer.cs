/*
 * Draws a horizontal data bar in a cell, filling the span between a zero line and the value.
 * DrawDataBar takes five to eight positional parameters: value, minimum, maximum, zero and color.
 * Six adds a negative color, seven adds an explicit bar width and height, and eight has both with
 * the negative color last. Unparsable numbers become 0 and the color falls back to green. Sizes
 * and bar ends are worked out in 96-dpi pixels, and the fill multiplies by 15 to draw in twips.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using SLength = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class DataBarRenderer
    {
        internal static void DrawDataBar(RectangleF clipBounds, IDrawingCanvas graphics, object[] parameters)
        {
            if (parameters == null)
                return;
            var parametersLength = parameters.Length;
            if (parametersLength < 5 || parametersLength > 8)
                return;

            float value = ParseParamToFloat(parameters[0]);
            float minimum = ParseParamToFloat(parameters[1]);
            float maximum = ParseParamToFloat(parameters[2]);
            float zero = ParseParamToFloat(parameters[3]);

            // An empty or inverted range has no width to map onto, and DefinePoints divides by it.
            if (maximum <= minimum)
                return;

            // level can not be lower then minimum
            zero = Math.Min(zero, maximum);
            zero = Math.Max(zero, minimum);


            Color color = Color.Green;
            if (IsColorParamValid(parameters[4]))
                color = (parameters[4].ToString().ToColor());

            // SizeF.IsEmpty holds only when both dimensions are zero, so a zero width with a
            // nonzero height still passes.
            var size = GetBarSizeParam(clipBounds.Width, clipBounds.Height, parameters);
            if (size.IsEmpty)
                return;

            // A value below the zero line uses the negative color only when one is given and
            // valid; otherwise the main color stays.
            if (value < zero)
            {
                var negativeColor = GetBarNegativeColorParam(parameters);
                if (!negativeColor.IsEmpty)
                    color = negativeColor;
            }

            int width = (int)size.Width;
            int height = (int)size.Height;

            DefinePoints(value, minimum, maximum, zero, width, out float startPoint, out float endPoint);

            using (var brush = graphics.CreateSolidBrush(color))
            {
                // Min and Abs let the bar run left or right of the zero line. Example: a 1440-twip
                // clip width gives 96 px. With range 0 to 100, zero 0 and value 50, the bar spans
                // 0 to 48 px and is drawn 720 twips wide from the clip's left edge.
                graphics.FillRectangle(brush, new RectangleF(clipBounds.Left + Math.Min(startPoint, endPoint) * 15f, clipBounds.Top,
                    Math.Abs(startPoint - endPoint) * 15f, height * 15f));
            }
        }

        /// <summary>
        /// The negative color sits at index 5 for six parameters and at index 7 for eight. Five or
        /// seven parameters have none, which gives Color.Empty.
        /// </summary>
        private static Color GetBarNegativeColorParam(object[] parameters)
        {
            object negativeColorParam;
            switch (parameters.Length)
            {
                case 6:
                    negativeColorParam = parameters[5];
                    break;
                case 8:
                    negativeColorParam = parameters[7];
                    break;
                default:
                    negativeColorParam = null;
                    break;
            }

            bool notNegativeBarColor = IsColorParamValid(negativeColorParam);
            return notNegativeBarColor ?
                negativeColorParam.ToString().ToColor()
                : Color.Empty;
        }

        private static SizeF GetBarSizeParam(float clipBoundsWidth, float clipBoundsHeight, object[] parameters)
        {
            var sizeF = new SizeF(0, 0);
            if (parameters.Length > 6)
            {
                // Width and height are given explicitly
                if (parameters[5] == null || parameters[6] == null)
                    return sizeF;

                SLength bWidth = new SLength(parameters[5].ToString());
                SLength bHeight = new SLength(parameters[6].ToString());
                if (!bWidth.IsValid || !bHeight.IsValid)
                    return sizeF;
                // Lengths are parsed from report length strings and converted to 96-dpi pixels; a
                // null or invalid entry yields the empty size, which stops drawing.
                return new SizeF(bWidth.ToInches() * 96f, bHeight.ToInches() * 96f);
            }

            // Width and height default to the clip bounds
            if (clipBoundsWidth > 0 && clipBoundsHeight > 0)
            {
                // Clip bounds are in twips: dividing by 20 gives points, and inches times 96 gives
                // pixels.
                SLength height = new SLength((double)(clipBoundsHeight / 20f), SLength.Unit.Point);
                SLength width = new SLength((double)(clipBoundsWidth / 20f), SLength.Unit.Point);
                return new SizeF(width.ToInches() * 96f, height.ToInches() * 96f);
            }
            return sizeF;
        }

        public static void DefinePoints(float value, float min, float max, float zero, float width, out float startPoint, out float endPoint)
        {
            float range = max - min;
            // The value is clamped into [min, max] before scaling, so the bar end stays within the
            // width; the caller has already clamped the zero line.
            float valueOffset = Math.Min(value, max) - min;
            if (valueOffset < 0)
                valueOffset = 0;
            float valueRatio = valueOffset / range;
            float zeroRatio = (zero - min) / range;
            startPoint = zeroRatio * width;
            endPoint = valueRatio * width;
        }

        private static bool IsColorParamValid(object colorParam)
        {
            if (colorParam == null)
                return false;
            var parameterString = colorParam.ToString();
            if (string.IsNullOrEmpty(parameterString))
                return false;
            try
            {
                return parameterString.ToColor() != Color.Empty;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 0 for null and for values Convert cannot turn into a float.
        /// </summary>
        private static float ParseParamToFloat(object param)
        {
            if (param == null)
                return 0;
            try
            {
                return Convert.ToSingle(param);
            }
            catch (FormatException)
            {
                return 0;
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }
    }
}
