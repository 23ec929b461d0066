/*
 * Holds a two-color linear gradient defined by absolute endpoints, fixed at construction because
 * every setter is private. MapBrush turns it into a GrapeCity Documents brush for a target
 * rectangle by expressing the endpoints relative to that rectangle, and Clone rebuilds it from the
 * same values, sharing the stop list.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.Documents.Drawing;
using GcLinearGradientBrush = GrapeCity.Documents.Drawing.LinearGradientBrush;
using GcBrush = GrapeCity.Documents.Drawing.Brush;
using GcSolidBrush = GrapeCity.Documents.Drawing.SolidBrush;

#nullable enable

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal sealed class LinearGradientBrushEx : BrushSpec
    {
        private PointF _point1;
        private PointF _point2;
        private Color _color1;
        private Color _color2;
        private IList<GradientStop>? _gradientStops;

        public LinearGradientBrushEx(PointF point1, PointF point2, Color color1, Color color2,
            IList<GradientStop>? gradientStops = null)
        {
            Point1 = point1;
            Point2 = point2;
            Color1 = color1;
            Color2 = color2;
            GradientStops = gradientStops;
        }

        public PointF Point1
        {
            get => _point1;
            private set => _point1 = value;
        }

        public PointF Point2
        {
            get => _point2;
            private set => _point2 = value;
        }

        public Color Color1
        {
            get => _color1;
            private set => _color1 = value;
        }

        public Color Color2
        {
            get => _color2;
            private set => _color2 = value;
        }

        public IList<GradientStop>? GradientStops
        {
            get => _gradientStops;
            private set => _gradientStops = value;
        }

        public override object Clone()
        {
            return new LinearGradientBrushEx(Point1, Point2, Color1, Color2, GradientStops);
        }

        public override GcBrush MapBrush(RectangleF rect)
        {
            // Equal end colors with no extra stops paint a flat fill, so a solid brush is
            // returned; when stops exist, a gradient is built even though both end colors match.
            if (Color1 == Color2)
            {
                if (GradientStops == null || GradientStops.Count == 0)
                {
                    return new GcSolidBrush(Color1);
                }
            }

            // Endpoints become fractions of the rectangle, 0 at its left or top edge and 1 at its
            // right or bottom: with X 100, Width 200 and Point1.X 150 the result is 0.25. A zero
            // width or height gives infinity or NaN through float division rather than an
            // exception.
            var np1 = new PointF((Point1.X - rect.X) / rect.Width, (Point1.Y - rect.Y) / rect.Height);
            var np2 = new PointF((Point2.X - rect.X) / rect.Width, (Point2.Y - rect.Y) / rect.Height);
            return new GcLinearGradientBrush(Color1, np1, Color2, np2) { GradientStops = GradientStops };
        }
    }
}
