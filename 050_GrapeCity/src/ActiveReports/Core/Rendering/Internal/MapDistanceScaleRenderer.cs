/*
 * Draws a map distance scale: a framed box holding a metric bar on top and an imperial bar below,
 * each labelled with a rounded distance and unit. Render draws shadow, backdrop, scale and then
 * border, so the border lies on top. RenderScale turns the inner width into kilometres through
 * ScaleFactor and derives miles from that. It picks a readable unit for each, rounds both down to
 * a half-decade value, and shortens each bar by the ratio of rounded to raw distance. GetScalePath
 * builds the bars' outline as one polygon, and PositionText places each label above or below its
 * bar.
 */
using System;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class MapDistanceScaleRenderer : IMapComponent
    {
        /// <summary>
        /// Measure returns this fixed size whatever constraints it gets.
        /// </summary>
        private const float DistanceScaleMinWidth = 60;
        private const float DistanceScaleMinHeight = 60;

        /// <summary>
        /// Inner inset on every side, which is why 180 (2 × 90) is taken off the width and height.
        /// </summary>
        private const float Margin = 90;
        /// <summary>
        /// Horizontal start of the bars from the left edge of the inner area, and the vertical gap
        /// between the labels and the middle.
        /// </summary>
        private const int Shift = 60;
        private readonly IMapDistanceScale _distanceScale;

        public MapDistanceScaleRenderer(IMapDistanceScale distanceScale)
        {
            _distanceScale = distanceScale;
        }

        public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints)
        {
            return new SizeF(DistanceScaleMinWidth, DistanceScaleMinHeight);
        }

        public void Render(IMapRenderDevice device, RectangleF bounds)
        {
            IDrawingCanvas canvas = device.Canvas;
            // The interactive area is registered together with whether the element's action is
            // empty; the drawing happens inside its scope.
            using (device.TrackInteractiveArea(_distanceScale, _distanceScale.ResolveElementAction().IsActionEmpty(), bounds))
            {
                canvas.RenderShadow(_distanceScale.Style, bounds, _distanceScale.ShadowIntensity);
                canvas.RenderBackdrop(_distanceScale.Style, bounds);
                RenderScale(device, bounds);
                canvas.RenderBorder(_distanceScale.Style, bounds);
            }
        }

        private void RenderScale(IMapRenderDevice context, RectangleF orgBounds)
        {
            var canvas = context.Canvas;
            var textMetricsProvider = context.TextMetricsProvider;

            RectangleF bounds = new RectangleF(orgBounds.Left + Margin, orgBounds.Top + Margin,
                orgBounds.Width - 180, orgBounds.Height - 180);

            // With the 180 inset, an outer box narrower or shorter than 240 leaves too little
            // room, so only the frame is drawn.
            if (bounds.Width < DistanceScaleMinWidth || bounds.Height < DistanceScaleMinHeight) return;


            //scale depends on the size of the map element the scale belongs to and map extent (or distance) we manage to fit in
            string actualMetricsDistance = "0";
            string actualImperialDistance = "0";

            // 120 is reserved because GetScalePath starts bars at Shift (60) and puts their end
            // cap another 60 further right.
            var fixedWidth = bounds.Width - 120;
            var metricsDistance = GetMetricsDistance(fixedWidth);

            // The kilometre value is kept because GetMetricsMeasure rescales its argument in
            // place, and the mile conversion needs kilometres.
            var metricsDistanceKm = metricsDistance;
            string metricsMeasure = GetMetricsMeasure(ref metricsDistance);
            // Rounds down to a multiple of half the power of ten. For example, 37.4 gives 10^1 / 2
            // = 5, floor(7.48) = 7, so the label is 35.
            float metricsCaptionWidth = GetReadyDistance((double)metricsDistance);
            // Fraction of the raw distance that the rounded label covers; it is used to shorten
            // the bar to match the label.
            var metricsDistanceCoeff = metricsCaptionWidth / metricsDistance;

            var imperialDistanceMiles = metricsDistanceKm * 0.621f;
            string imperialMeasure = GetImperialMeasure(ref imperialDistanceMiles);


            float imperialCaptionWidth = GetReadyDistance((double)imperialDistanceMiles);
            var imperialDistanceCoeff = imperialCaptionWidth / imperialDistanceMiles;

            float metricsHeight;
            float imperialHeight;
            // GetReadyDistance returns 0 for any value under 1, because the exponent truncates to
            // 0 and the half step is 0.5. In that case the bars take the full width and both
            // labels stay "0".
            if (metricsCaptionWidth >= 1 && imperialCaptionWidth >= 1)
            {
                // Example: fixedWidth 400, a raw 37.4 km rounded to 35 gives a coefficient of
                // about 0.936 and a bar length of about 374.
                metricsHeight = fixedWidth * metricsDistanceCoeff;
                imperialHeight = fixedWidth * imperialDistanceCoeff;

                // A null format gives the general numeric form in the rendering culture.
                actualMetricsDistance = metricsCaptionWidth.ToString((string)null, context.Culture);
                actualImperialDistance = imperialCaptionWidth.ToString((string)null, context.Culture);
            }
            else
            {
                metricsHeight = fixedWidth;
                imperialHeight = fixedWidth;
            }

            // Bar lengths are truncated to whole units for the integer-based path.
            PathEx scalePath = GetScalePath(bounds, (int)metricsHeight, (int)imperialHeight);

            using (var backBrush = canvas.CreateSolidBrush(_distanceScale.ScaleColor))
            using (var penBrush = canvas.CreatePen(_distanceScale.ScaleBorderColor, 15F))
            {
                // A centred 15-unit pen straddles the outline, half inside and half outside the
                // polygon.
                penBrush.Alignment = PenAlignment.Center;
                canvas.DrawAndFillPath(penBrush, backBrush, scalePath);
            }

            FontInfo defaultFont = TextMeasurementExtensions.CreateFontInfo(_distanceScale.Style);

            using (var textBrush = canvas.CreateSolidBrush(_distanceScale.Style.Color.ToColor()))
            {
                StringFormatEx centerSF = new StringFormatEx { WrapMode = WrapMode.NoWrap };

                // The metric label box starts at the bar start in the top half, is as wide as the
                // metric bar, and stops Shift above the middle.
                RectangleF metricsRect = new RectangleF(bounds.Left + Shift, bounds.Top, metricsHeight, bounds.Height / 2 - Shift);
                string strMetrics = actualMetricsDistance + " " + metricsMeasure;
                SizeF sizeMetrics = TextMeasurementExtensions.MeasureString(_distanceScale.Style, textMetricsProvider, strMetrics);
                RectangleF metricsRectPos = PositionText(metricsRect, sizeMetrics);
                canvas.DrawString(strMetrics, defaultFont, textBrush, metricsRectPos, centerSF);

                // The imperial label box mirrors the metric one in the bottom half, starting Shift
                // below the middle.
                RectangleF imperialRect = new RectangleF(bounds.Left + Shift, bounds.Top + bounds.Height / 2 + Shift, imperialHeight, bounds.Height / 2 - Shift);
                string strImperial = actualImperialDistance + " " + imperialMeasure;
                SizeF sizeImperial = TextMeasurementExtensions.MeasureString(_distanceScale.Style, textMetricsProvider, strImperial);
                RectangleF imperialRectPos = PositionText(imperialRect, sizeImperial);
                canvas.DrawString(strImperial, defaultFont, textBrush, imperialRectPos, centerSF);
            }
        }

        /// <summary>
        /// Builds one closed outline. It runs down the left cap, along the metric bar ending in a
        /// tick up to the top, and along the imperial bar ending in a tick down to the bottom. The
        /// two end ticks are joined at the lower line if the metric bar is longer, else at the
        /// upper line.
        /// </summary>
        private static PathEx GetScalePath(RectangleF bounds, int metricsWidth, int imperialWidth)
        {
            PathEx path = new PathEx();

            Rectangle rect = Rectangle.Truncate(bounds);
            // The height shrinks to 180, or to 181 when the excess is odd, because integer
            // division truncates. For example, a height of 201 gives -(21)/2 = -10 and a height of
            // 181.
            rect.Inflate(0, -(rect.Height - 180) / 2);
            bool longMetrics = metricsWidth > imperialWidth;

            int centerY = rect.Y + rect.Height / 2;
            // A 20-unit top inset is added only when the resulting height is even, that is 180.
            int heightOffset = ((rect.Height % 2) == 0) ? 20 : 0;
            int smallY = centerY - 20;
            int bigY = centerY + 40;

            PointF firstMetrics = new PointF(rect.X + Shift + metricsWidth, smallY);
            PointF secondMetrics = new PointF(rect.X + 120 + metricsWidth, longMetrics ? bigY : smallY);

            PointF firstImperial = new PointF(rect.X + Shift + imperialWidth, bigY);
            PointF secondImperial = new PointF(rect.X + 120 + imperialWidth, longMetrics ? bigY : smallY);

            PointF[] points =
            {
        new PointF(rect.Left, rect.Top + heightOffset),
        new PointF(rect.Left + Shift, rect.Top + heightOffset),
        new PointF(rect.Left + Shift, smallY),
        firstMetrics,
        new PointF(firstMetrics.X, rect.Top + heightOffset),
        new PointF(secondMetrics.X, rect.Top + heightOffset),
        secondMetrics,
        secondImperial,
        new PointF(secondImperial.X, rect.Bottom),
        new PointF(firstImperial.X, rect.Bottom),
        firstImperial,
        new PointF(rect.Left + Shift, bigY),
        new PointF(rect.Left + Shift, rect.Bottom),
        new PointF(rect.Left, rect.Bottom)
      };

            path.AddPolygon(points);

            return path;
        }

        /// <summary>
        /// Rescales the kilometre value in place and returns its unit. Values below 0.001 become
        /// centimetres (×100000) and values below 1 become metres (×1000); for example, 0.25 km
        /// becomes 250 m. Otherwise the value stays in km.
        /// </summary>
        private static string GetMetricsMeasure(ref float metricsDistanceKm)
        {
            string mesure = "km";

            if (metricsDistanceKm < 0.001f)
            {
                metricsDistanceKm = metricsDistanceKm * 100000;
                mesure = "cm";
            }
            else if (metricsDistanceKm < 1)
            {
                metricsDistanceKm = metricsDistanceKm * 1000;
                mesure = "m";
            }

            return mesure;
        }

        /// <summary>
        /// Rescales the mile value in place. Values below one foot in miles (1/5280) become inches
        /// (×63360) and values below 1 become feet (×5280); for example, 0.5 mi becomes 2640 ft.
        /// Otherwise the value stays in mi.
        /// </summary>
        private static string GetImperialMeasure(ref float metricsDistanceMiles)
        {
            var mesure = "mi";

            if (metricsDistanceMiles < 0.00018939393f)
            {
                metricsDistanceMiles = metricsDistanceMiles * 63360;
                mesure = "in";
            }
            else if (metricsDistanceMiles < 1)
            {
                metricsDistanceMiles = metricsDistanceMiles * 5280;
                mesure = "ft";
            }
            return mesure;
        }

        /// <summary>
        /// Clamps the text size to the rectangle and centers it vertically within the rectangle.
        /// </summary>
        private static RectangleF PositionText(RectangleF rect, SizeF size)
        {
            // Left alignment is kept, and each dimension is at least 1 even for an empty
            // measurement.
            size.Width = Math.Max(1, Math.Min(size.Width, rect.Width));
            size.Height = Math.Max(1, Math.Min(size.Height, rect.Height));

            return new RectangleF(rect.X, rect.Y + (float)(((double)rect.Height - size.Height) / 2), size.Width, size.Height);
        }

        /// <summary>
        /// Example: 1234 gives Log10 = 3.09, truncated to 3, so the step is 500; floor(2.468) = 2,
        /// which gives 1000.
        /// </summary>
        private static int GetReadyDistance(double distanceToConvert)
        {
            double roundedCoeffToMultiply = Math.Pow(10, (int)Math.Log10(distanceToConvert)) / 2;
            return (int)(Math.Floor(distanceToConvert / roundedCoeffToMultiply) * roundedCoeffToMultiply);
        }

        /// <summary>
        /// RenderScale treats the product as kilometres.
        /// </summary>
        private float GetMetricsDistance(float bounds)
        {
            return bounds * (float)_distanceScale.ScaleFactor;
        }
    }
}
