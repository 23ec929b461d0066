/*
 * Draws a horizontal bullet-style indicator from a loosely typed item array onto a drawing canvas.
 * DrawIndicator validates the array, chooses the indicator size and reads the actual value and
 * thickness through index helpers that pick between two array layouts. CalculateRange maps values
 * onto pixel positions, giving either a filled bar or, for zero length, a small right-pointing
 * triangle. In detailed mode a second, thinner mark is drawn over the first in its own color.
 * Unparsable numbers become 0 and invalid colors fall back to defaults.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;
using System;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class IndicatorRenderer
    {
        internal static void DrawIndicator(RectangleF rec, IDrawingCanvas ctx, bool isDetailed, object[] items)
        {
            if (items == null) return;
            // Two layouts exist: full (low, high, color, height, width, actual, thickness, detail
            // color, detail thickness) for 9 items or non-detailed 7; short (low, high, color,
            // actual, thickness, detail color, detail thickness) for 5 items or detailed 7.
            if (items.Length != 7 && items.Length != 9 && items.Length != 5) return;
            float low = ToSingle(items[0]);
            float high = ToSingle(items[1]);
            // Guarantees high - low is positive, so CalculateRange never divides by zero or a
            // negative span.
            if (low >= high) return;
            var color = Color.Green;
            if (IsColor(items[2])) color = items[2].ToString().ToColor();
            // Slots 3 and 4 are required in both layouts: height and width in the full one, actual
            // and thickness in the short one.
            if (items[3] == null || items[4] == null) return;
            var size = GetIndicatorSize(isDetailed, items, rec.Width, rec.Height);
            if (size.IsEmpty) return;
            var actual = GetIndexedValue(isDetailed, items, 5, 3);
            actual = Math.Max(low, actual);
            actual = Math.Min(actual, high);
            var thickness = GetIndexedValue(isDetailed, items, 6, 4);
            // Clamps the thickness so the bar's far end stays within low..high; thickness may be
            // negative, extending the bar leftwards from the actual value.
            if (actual + thickness < low) thickness = low - actual;
            if (actual + thickness > high) thickness = high - actual;
            int width = (int)size.Width;
            int height = (int)size.Height;
            // The bar fills the middle half of the height, from a quarter down; the triangle
            // fallback uses the same quarter as its size.
            float standard = height * 0.5F;
            float tip = height * 0.25F;
            float leftCoordinate;
            float targetLength;
            CalculateRange(actual, thickness, low, high, width, out leftCoordinate, out targetLength);
            using (var brush = ctx.CreateSolidBrush(color))
            {
                // A zero length means zero thickness, so a triangle marks the position instead,
                // pointing right with its base on the left coordinate.
                if (targetLength != 0)
                    ctx.FillRectangle(brush, new RectangleF(rec.Left + leftCoordinate, rec.Top + tip, targetLength, standard));
                else
                    ctx.FillPolygon(brush,
                        new[]
                        {
                            new PointF(rec.Left + (leftCoordinate + tip), rec.Top + standard),
                            new PointF(rec.Left + leftCoordinate, rec.Top + tip),
                            new PointF(rec.Left + leftCoordinate, rec.Top + (standard + tip))
                        });
            }
            if (isDetailed)
            {
                var detailColor = Color.Red;
                // The detail mark defaults to red; for a 5-item array both detail slots resolve to
                // null, giving red and a thickness of 0.
                var detailObject = GetDetailItem(true, items, 7, 5);
                if (IsColor(detailObject)) detailColor = detailObject.ToString().ToColor();
                float secondLow = ToSingle(GetDetailItem(true, items, 8, 6));
                if (actual + secondLow > high) secondLow = high - actual;
                if (actual + secondLow < low) secondLow = low - actual;
                // The detail bar is a quarter of the height tall, centred on the midline by
                // starting an eighth above it.
                var detailDelta = height * 0.125F;
                float leftPoint;
                float targetLong;
                CalculateRange(actual, secondLow, low, high, width, out leftPoint, out targetLong);
                using (var brush = ctx.CreateSolidBrush(detailColor))
                    if (targetLong != 0)
                        ctx.FillRectangle(brush, new RectangleF(rec.Left + leftPoint, rec.Top + (standard - detailDelta), targetLong, tip));
                    else
                        ctx.FillPolygon(brush,
                            new[]
                            {
                                new PointF(rec.Left + leftPoint + detailDelta, rec.Top + standard),
                                new PointF(rec.Left + leftPoint, rec.Top + standard - detailDelta),
                                new PointF(rec.Left + leftPoint, rec.Top + standard + detailDelta)
                            });
            }
        }

        private static object GetDetailItem(bool isDetailed, object[] items, int fullIndex, int shortIndex)
        {
            if (items.Length == 9) return items[fullIndex];
            if (items.Length == 7 && isDetailed) return items[shortIndex];
            return null;
        }

        /// <summary>
        /// Reads fullIndex for 9 items or non-detailed 7 items, otherwise shortIndex, and converts
        /// the value with ToSingle.
        /// </summary>
        private static float GetIndexedValue(bool isDetailed, object[] items, int fullIndex, int shortIndex)
        {
            object temp;
            int length = items.Length;
            if (!(length != 9 && (length != 7 || isDetailed))) temp = items[fullIndex];
            else temp = items[shortIndex];
            return ToSingle(temp);
        }
        /// <summary>
        /// In the full layout the size comes from slots 3 and 4 parsed as lengths in twips; an
        /// empty size makes DrawIndicator draw nothing.
        /// </summary>
        private static SizeF GetIndicatorSize(bool isDetailed, object[] items, float recWithData, float recHeightData)
        {
            SizeF size = new SizeF(0f, 0f);
            int length = items.Length;
            if (!(length != 9 && (length != 7 || isDetailed)))
            {
                object heightObject = items[3];
                object widthObject = items[4];
                if (heightObject == null || widthObject == null) return size;
                PageReportModel.Length height = new PageReportModel.Length(heightObject.ToString());
                PageReportModel.Length width = new PageReportModel.Length(widthObject.ToString());
                if (!height.IsValid || !width.IsValid) return size;
                return new SizeF(width.ToTwips(), height.ToTwips());
            }
            // Otherwise the rectangle's dimensions are divided by 20 and taken as points before
            // converting to twips; a non-positive dimension gives an empty size.
            if (recWithData > 0 && recHeightData > 0)
            {
                PageReportModel.Length height = new PageReportModel.Length(recHeightData / 20, PageReportModel.Length.Unit.Points);
                PageReportModel.Length width = new PageReportModel.Length(recWithData / 20, PageReportModel.Length.Unit.Points);
                return new SizeF(width.ToTwips(), height.ToTwips());
            }
            return size;
        }

        /// <summary>
        /// Converts with the invariant culture, so "1.5" always parses with a dot; null, cast and
        /// format failures yield 0.
        /// </summary>
        private static float ToSingle(object value)
        {
            if (value == null) return 0;
            try
            {
                return System.Convert.ToSingle(value, global::System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (InvalidCastException)
            {
                return 0;
            }
            catch (FormatException)
            {
                return 0;
            }
        }

        /// <summary>
        /// A value counts as a color only if its text converts to a non-empty color without an
        /// ArgumentException.
        /// </summary>
        private static bool IsColor(object value)
        {
            if (value == null) return false;
            var colorstring = value.ToString();
            if (string.IsNullOrEmpty(colorstring)) return false;
            try
            {
                var color = colorstring.ToColor();
                return color != Color.Empty;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Normalizes both ends to 0..1 of the range, then scales by the width. Example: low 0,
        /// high 100, actual 40, thickness -10, width 200 gives ends 0.4 and 0.3, so firstPoint 60
        /// and targetLength 20.
        /// </summary>
        private static void CalculateRange(float actualValue, float thickness, float low, float high, int widthX, out float firstPoint, out float targetLength)
        {
            var highLow = high - low;
            var thicknessNormalizedLeft = (actualValue - low) / highLow;
            var thicknessNormalizedRight = thicknessNormalizedLeft;
            if (thickness != 0)
                thicknessNormalizedRight = thicknessNormalizedLeft + thickness / highLow;
            firstPoint = Math.Min(thicknessNormalizedLeft, thicknessNormalizedRight) * widthX;
            targetLength = Math.Abs(thicknessNormalizedLeft - thicknessNormalizedRight) * widthX;
        }
    }
}
